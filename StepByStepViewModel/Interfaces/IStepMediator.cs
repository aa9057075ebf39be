/*
 * Lets a step report a status, naming itself or another step as the subject.
 */
namespace StepByStepViewModel.Interfaces
{
    public interface IStepMediator
    {
        void NotifyStatus(StepStatus status, IStep theStep);
    }
}

/*
 * Implemented by objects that need a callback when the flow is aborted.
 */
namespace StepByStepViewModel.Steps
{
    public interface IAbortable
    {
        void OnAborted();
    }
}

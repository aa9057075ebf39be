/*
 * Status values that steps report through IStepMediator.NotifyStatus.
 */
namespace StepByStepViewModel.Interfaces
{
    public enum StepStatus
    {
        Completed,
        NeedsAttention,
        ConnectedDeviceChanged,
        Done,
        Aborted,
        Changed
    }
}

/*
 * Supplies the connected device that a step treats as its target.
 */
using Shared.Interfaces.DeviceConnection;

namespace StepByStepViewModel.Steps.Connection
{
    public interface ITargetProvider
    {
        IConnectedDevice GetTarget();
    }
}

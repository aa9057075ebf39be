/*
 * A step factory that also exposes a device connection controller, which can be read and replaced.
 */
using StepByStepViewModel.Steps.Connection;	

namespace StepByStepViewModel.Interfaces
{
    public interface IStepRootFactory : IStepFactory
    {
        DeviceConnectionController Controller { get; set; }
    }
}

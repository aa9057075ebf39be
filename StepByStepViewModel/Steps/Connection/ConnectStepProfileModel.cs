/*
 * Carries a device profile and a preferred cable string, both plain settable values.
 */
using Xry8;

namespace StepByStepViewModel.Steps.Connection
{
    public class ConnectStepProfileModel
    {
        public DeviceProfile DeviceProfile { get; set; }
        public string PreferredCable { get; set; }
    }
}

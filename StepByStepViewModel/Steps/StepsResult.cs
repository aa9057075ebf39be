/*
 * Outcome handed to the navigation service when the wizard ends.
 */
using Shared.Interfaces.DeviceConnection;

namespace StepByStepViewModel.Steps
{
    public class StepsResult
    {
        public enum Result
        {
            Complete = 0,
            ContainsWarnings = 1,
            Canceled = 2,
            SwitchProfile = 3
        }

        public Result TheResult { get; set; }

        /// <summary>
        /// Set only for SwitchProfile results, with the target profile's Guid text.
        /// </summary>
        public string SwitchToProfile { get; set; }
        public string DeviceWithProfile { get; set; }

        public IConnectedDevice TheDevice { get; set; }
    }
}

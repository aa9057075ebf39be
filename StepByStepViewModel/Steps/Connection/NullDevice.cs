/*
 * Placeholder device used where no real device is present, with fixed UniqueId and Name values.
 */
using Shared.Interfaces.DeviceConnection;
using System;
using System.Collections.Generic;
using Xry8;

namespace StepByStepViewModel.Steps.Connection
{
    public class NullDevice : IConnectedDevice
    {
        public string UniqueId { get; set; } = "NullDevice";
        public string Name { get; set; } = "NullDevice";
        public string LocationId { get; }
        public DeviceIdentificationStatus IdentificationStatus { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public DeviceIdentificationResult Result { get; set; }
        public System.Windows.Media.ImageSource Image { get; set; }
        public string Manufacturer { get; set; }
        public string ConnectionTypeText { get; set; }
        public List<DeviceProfile> MatchingProfiles { get; }
        public DateTime ConnectDateTime { get; set; }
        public bool IsUsbDebuggingActive { get; set; }

        /// <summary>
        /// Equality rests only on UniqueId, so any device reporting the same id counts as equal to
        /// this placeholder.
        /// </summary>
        public bool Equals(IConnectedDevice other)
        {
            return UniqueId == other.UniqueId;
        }
    }
}

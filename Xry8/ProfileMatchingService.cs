/*
 * Decides which connected devices fit a profile and picks the single device to use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Interfaces.DeviceConnection;

namespace Xry8
{
    public static class ProfileMatchingService
    {
        public static bool IsMatchForProfile(IConnectedDevice device, Guid profileGuid, bool acceptUnidentified)
        {
            return device.MatchingProfiles.Any(x => x.Guid == profileGuid)
                || (acceptUnidentified && device.MatchingProfiles.Count == 0);
        }

        public static IConnectedDevice GetSingleMatchForProfile(IEnumerable<IConnectedDevice> devices, Guid profileGuid, bool acceptUnidentified, string selectedDevice)
        {
            var matches = devices.Where(x => IsMatchForProfile(x, profileGuid, acceptUnidentified)).ToList();
            // The device with the selected id wins if it matches; otherwise a sole match is taken,
            // and zero or several matches give null. Example: two matching phones and no selection
            // give null.
            return matches.FirstOrDefault(x => x.UniqueId == selectedDevice)
                ?? (matches.Count == 1 ? matches[0] : null);
        }
    }
}

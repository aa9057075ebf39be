/*
 * Picks a portable-device wrapper by id: ids starting with "DISK" get the disk variant, and any
 * other id gets the general one.
 */
using System;

namespace StepByStepViewModel.Steps.Witness
{
    class WitnessDevice
    {
        public static Xry.PortableDevices.IPortableDevice Create(string deviceId)
        {
            Xry.PortableDevices.IPortableDevice result;

            if (deviceId.StartsWith("DISK"))
            {
                result = new Xry.PortableDevices.PortableDiskDevice(deviceId);
            }
            else
            {
                result = new Xry.PortableDevices.PortableDevice(deviceId); 
            }

            return result;
        }
    }
}

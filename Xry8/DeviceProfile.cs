/*
 * A device profile, identified by its Guid, with the operating system it belongs to.
 */
using System;

namespace Xry8
{
    public class DeviceProfile
    {
        public Guid Guid { get; set; }
        public string OperatingSystem { get; set; }
    }
}

/*
 * Declares the contracts for connected devices and their matching profiles, connection events, USB
 * debugging listeners, OK/Cancel message boxes and starting a device extraction, plus the fixed
 * profile Guid for portable devices and the ProfileStatus and AnimationRepeat choices.
 */
using System;
using System.Collections.Generic;
using Xry8;

namespace Shared.Interfaces.DeviceConnection
{
    /// <summary>
    /// A device with no MatchingProfiles counts as unidentified; ProfileMatchingService can accept
    /// such a device for any profile.
    /// </summary>
    public interface IConnectedDevice : IEquatable<IConnectedDevice>
    {
        string UniqueId { get; }
        string LocationId { get; }
        List<DeviceProfile> MatchingProfiles { get; }
        DateTime ConnectDateTime { get; }
        bool IsUsbDebuggingActive { get; }
    }

    public enum DeviceIdentificationStatus
    {
    }

    public enum ConnectionType
    {
    }

    public enum DeviceIdentificationResult
    {
    }

    public interface IDeviceConnectionService
    {
        IEnumerable<IConnectedDevice> ConnectedDevices { get; }
    }

    public interface IDeviceConnectionObserver
    {
        /// <summary>
        /// Several devices can arrive in one call, while disconnection reports one device at a
        /// time.
        /// </summary>
        void OnDevicesConnected(IConnectedDevice[] devices);
        void OnDeviceDisconnected(IConnectedDevice device);
        void OnDeviceIdentificationChanged(IConnectedDevice device);
        void OnDeviceIdentificationComplete(IConnectedDevice device);
    }

    public interface IDeviceConnectionRepo
    {
    }
}

namespace Shared.Interfaces.StepByStep.Connection
{
    public interface IUsbDebuggingListener
    {
        void DeviceDebuggingUpdated(Shared.Interfaces.DeviceConnection.IConnectedDevice device);
        string GetTargetDevice();
        string GetTargetLocationId();
    }

    public enum ProfileStatus
    {
        Matching,
        Unknown,
        NonMatching
    }
}

namespace Shared.Interfaces.Dialogs
{
    public interface IShowMessageBoxService
    {
        bool ShowOkCancelMessage(string message, string header);
        void CloseOpenMessageBoxIfAny();
    }
}

namespace Shared.DeviceExtraction.Interfaces
{
    public interface IExtractionInitializer
    {
        string GetSelectedDeviceModel();
        void InitializeDeviceExtraction(string uniqueId, bool restart);
        void ResetDeviceSelection();
        void SetCurrentDeviceInfo(Guid profileGuid);
    }
}

namespace Shared.Models.Xry.DeviceProfiles
{
    public static class PortableDevice
    {
        /// <summary>
        /// The profile that the USB debugging step sets through
        /// IExtractionInitializer.SetCurrentDeviceInfo when the user continues without USB
        /// debugging, as the tests check.
        /// </summary>
        public static readonly Guid Guid = new Guid("5e2f7a3c-0d4b-4c1e-9a6f-8b3d2c1e0f47");
    }
}

namespace Shared.AttachedProperties
{
    public enum AnimationRepeat
    {
        Once,
        Repeat
    }
}

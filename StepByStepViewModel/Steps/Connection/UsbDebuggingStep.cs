/*
 * Step that waits for the target device to report USB debugging as active, then shows a completion
 * animation and the Next command. SetComplete and SetUsbDebuggingActive drive the flag, the
 * animation and whether Next shows. DoOnCompleted runs the action stored by DoAfterCompletion. The
 * user may instead continue without USB debugging; after confirmation this switches the current
 * device profile to portable device and reports Done. On exit, that switch is undone by restoring
 * the constructor's profile id.
 */
using Soltatec.Translation;
using Shared.Common;
using Shared.Commands;
using Shared.Interfaces.DeviceConnection;
using Shared.Interfaces.Dialogs;
using Shared.Interfaces.StepByStep.Connection;
using Shared.Models.Xry.DeviceProfiles;
using Shared.DeviceExtraction.Interfaces;
using System;
using System.Windows.Input;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using Shared.Interfaces;

namespace StepByStepViewModel.Steps.Connection
{
    public class UsbDebuggingStep : DeviceConnectionStep, INavigationHost, IUsbDebuggingListener
    {
        private bool _foundDeviceWithActiveUsbDebugging;
        /// <summary>
        /// Set only after the user confirms continuing without USB debugging. OnExitted reads it to
        /// decide whether to restore TargetProfileGuid.
        /// </summary>
        private bool _profileChangedToPortableDevice;
        private bool _showCompletedAnimation;
        public TriggerOnceAnimationWithCallback CompletedAnimation { get; set; }

        public NamedCommand NextCommand { get; set; }

        public NamedCommand BackCommand { get; set; }

        public NamedCommand AbortCommand { get; set; }

        public bool ShowNext { get; set; }

        public IConnectedDevice TargetDevice { get; set; }

        public ITargetProvider TargetProvider { get; }
        public IStepMediator StepMediator { get; }
        public IShowMessageBoxService ShowMessageBoxService { get; }
        public IExtractionInitializer ExtractionInitializer { get; }
        public Guid TargetProfileGuid { get; set; }
        public bool ShowWarning { get; set; }

        /// <summary>
        /// Starts visible and not completed, with Next hidden until USB debugging is found.
        /// </summary>
        public UsbDebuggingStep(IStepMediator mediator, ITargetProvider target, IDeviceConnectionRepo connection, IShowMessageBoxService message, IExtractionInitializer extraction, Guid targetProfileGuid, bool showWarning)
        {
            IsStepVisible = true;
            TargetProvider = target;
            StepMediator = mediator;
            ShowMessageBoxService = message;
            ExtractionInitializer = extraction;
            TargetProfileGuid = targetProfileGuid;
            Title = LocalizedStrings.Step_UsbDebugging_Name;
            Name = LocalizedStrings.Step_UsbDebugging_Name;
            ShowNext = false;

            NextCommand = new NamedCommand(LocalizedStrings.Identification_Next, OnNextClicked) { };
            _foundDeviceWithActiveUsbDebugging = false;
            _profileChangedToPortableDevice = false;
            IsIdentified = false;
            FoundDeviceWithActiveUsbDebugging = false;
            ContinueWithoutUsbDebuggingCommand = new NamedCommand(LocalizedStrings.Step_UsbDebugging_ContinueWithoutUsbDebugging, OnContinueWithoutUsbDebugging);
            Connection = connection;
            ShowWarning = showWarning;

            // DoOnCompleted is the callback handed to the animation; it shows Next and runs the
            // stored continuation.
            CompletedAnimation = new TriggerOnceAnimationWithCallback(new RelayCommand(DoOnCompleted), false);

            ShowNext = false;
        }

        /// <summary>
        /// Reports this step Completed to the mediator; moving on is left to the mediator.
        /// </summary>
        private void OnNextClicked(object obj)
        {
            StepMediator.NotifyStatus(StepStatus.Completed, this);
        }

        public bool ShowCompletedAnimation
        {
            get { return _showCompletedAnimation; }
            set
            {
                _showCompletedAnimation = value;
                OnPropertyChanged(nameof(ShowCompletedAnimation));
            }
        }

        /// <summary>
        /// Invokes CompletedContinuation without a null check, so DoAfterCompletion must have
        /// supplied an action before this runs.
        /// </summary>
        private void DoOnCompleted(object obj)
        {
            ShowNext = true;
            CompletedContinuation();
        }

        public ICommand ContinueWithoutUsbDebuggingCommand { get; set; }

        public IDeviceConnectionRepo Connection { get; }
        public string TargetProfile { get; set; }

        public bool IsIdentified { get; private set; }

        public bool FoundDeviceWithActiveUsbDebugging
        {
            get { return _foundDeviceWithActiveUsbDebugging; }
            set
            {
                _foundDeviceWithActiveUsbDebugging = value;
                OnPropertyChanged(nameof(FoundDeviceWithActiveUsbDebugging));
            }
        }

        public bool HasCompletedOnce { get; private set; }

        public Action CompletedContinuation { get; private set; }

        /// <summary>
        /// Completion is just the USB debugging flag, so this stays false until
        /// SetUsbDebuggingActive receives true.
        /// </summary>
        public override bool IsCompleted()
        {
            return FoundDeviceWithActiveUsbDebugging;
        }

        /// <summary>
        /// Only a confirmed OK changes the profile and reports Done. Done is sent with
        /// TargetProvider cast to IStep, so the provider must also be a step or the cast throws.
        /// Cancelling changes nothing.
        /// </summary>
        private void OnContinueWithoutUsbDebugging(object obj)
        {
            var result = ShowMessageBoxService.ShowOkCancelMessage(LocalizedStrings.Step_UsbDebugging_ChangeToPortableDeviceInfo, LocalizedStrings.Step_UsbDebugging_ChangeToPortableDeviceHeader);
            if (result)
            {
                _profileChangedToPortableDevice = true;
                ExtractionInitializer.SetCurrentDeviceInfo(PortableDevice.Guid);
                StepMediator.NotifyStatus(StepStatus.Done, (IStep)TargetProvider);
            }
        }

        public void DeviceDebuggingUpdated(IConnectedDevice device)
        {
            // ignored, we update when we are done
        }

        /// <summary>
        /// True stores the flag, then plays the animation or, if animate is false, jumps it to its
        /// end, and shows it. False resets the animation instead. Next is shown exactly when the
        /// flag is true.
        /// </summary>
        public void SetUsbDebuggingActive(bool val, bool animate)
        {
            FoundDeviceWithActiveUsbDebugging = val;
            if (val)
            {
                if (animate)
                {
                    CompletedAnimation.PlayCompleted();
                }
                else
                {
                    CompletedAnimation.SetCompleted();
                }

                CompletedAnimation.Show = true;
            }
            else
                CompletedAnimation.Reset();

            ShowNext = val;
        }

        /// <summary>
        /// Both helpers read the provider's current target on every call, not the TargetDevice
        /// property.
        /// </summary>
        public string GetTargetDevice()
        {
            return TargetProvider.GetTarget().UniqueId;
        }

        public string GetTargetLocationId()
        {
            return TargetProvider.GetTarget().LocationId;
        }

        public override void SetComplete(bool complete, bool anim)
        {
            SetUsbDebuggingActive(complete, anim);
        }

        public override bool MeetsCondition(IConnectedDevice device)
        {
            return device.IsUsbDebuggingActive;
        }

        /// <summary>
        /// Claims a disconnect only while the step is entered and USB debugging has not been found.
        /// Once completed, it returns false even while active.
        /// </summary>
        public override bool HandlesDisconnect(IConnectedDevice device)
        {
            return Active && !IsCompleted();
        }

        public override void DoAfterCompletion(Action action)
        {
            CompletedContinuation = action;
        }

        /// <summary>
        /// Reports that action is needed for any device, whatever its state.
        /// </summary>
        public override bool NeedsAction(IConnectedDevice device)
        {
            return true;
        }

        public override void OnExitted()
        {
            // close warning popup if exists
            ShowMessageBoxService.CloseOpenMessageBoxIfAny();

            // Undoes the portable-device switch made when continuing without USB debugging, by
            // restoring the profile id given to the constructor.
            if (_profileChangedToPortableDevice)
            {
                ExtractionInitializer.SetCurrentDeviceInfo(TargetProfileGuid);
            }
        }
    }
}

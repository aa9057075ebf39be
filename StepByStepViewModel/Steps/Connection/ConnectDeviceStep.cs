/*
 * Presents the connect step of a step-by-step flow. It looks up a connected device that matches
 * the target profile and maps the result to a three-way profile status. That status drives the
 * step's flags, the Next button and a completion animation. The constructor sets up the first
 * state, and UpdateTargetStatus, OnDisconnect and SetComplete work it out again as devices come
 * and go. All three go through UpdateViewModelState and then choose whether the animation plays,
 * jumps to its end or resets. When the animation reports that it has finished, the action in
 * OnConnectedAnimationCompleteAction runs, so a controller can set it to move the flow on.
 */
using Soltatec.Translation;
using Shared.Commands;
using Shared.DeviceExtraction.Interfaces;
using Shared.Interfaces.DeviceConnection;
using Shared.Interfaces.StepByStep.Connection;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xry8;

namespace StepByStepViewModel.Steps.Connection
{
    public class ConnectDeviceStep : DeviceConnectionStep, Shared.Interfaces.INavigationHost, ITargetProvider
    {
        public TriggerOnceAnimationWithCallback CompletedAnimation { get; set; }
        /// <summary>
        /// Placeholder assigned to CurrentDevice when no matching device is found, so the property
        /// is never left null by the constructor.
        /// </summary>
        private IConnectedDevice NoDevice = new NullDevice();

        private bool _identifying;
        private bool _identified;
        private bool _waitingForConnection;
        private ConnectStepProfileModel _connectProfile;
        private bool _showNext;

        public ConnectDeviceStep(IDeviceConnectionService connectionService, IExtractionInitializer extraction, IStepMediator progress, ConnectStepProfileModel profile)
        {
            IsStepVisible = true;
            Title = LocalizedStrings.Connect;
            Name = LocalizedStrings.Connect;
            TargetProfileModel = profile;
            StepMediator = progress;
            WaitingForConnection = true;
            TargetProfile = TargetProfileModel.DeviceProfile.Guid;
            TargetDeviceProfile = TargetProfileModel.DeviceProfile;
            // Looks up one connected device for the target profile Guid, also passing the device
            // model selected for extraction. A null result means no match and maps to NonMatching
            // below.
            var device = ProfileMatchingService.GetSingleMatchForProfile(connectionService.ConnectedDevices, TargetProfile, true, extraction.GetSelectedDeviceModel());
            ProfileStatus status = MapProfileStatus(device, TargetDeviceProfile);
            CurrentDevice = device ?? NoDevice;
            Children = new List<IStep>();
            // The animation is built in its not-completed state and is only switched to completed
            // once the status is known. Finishing the transition executes DoOnCompleted.
            CompletedAnimation = new TriggerOnceAnimationWithCallback("pack://application:,,,/Xry.UI;component/Resources/Images/xry_connect_a_device_190x228_ANIM_06.gif",
                                                                      "pack://application:,,,/Xry.UI;component/Resources/Images/checkmark_anim_300px_02.gif",
                                                                      "pack://application:,,,/Xry.UI;component/Resources/Images/checkmark_anim_300px_still_02.png",
                                                                      new RelayCommand(DoOnCompleted), false);
            UpdateViewModelState(status);
            UpdateChildSteps(status, device);
            // Same test as the Matching-or-Unknown check in UpdateTargetStatus: Next shows
            // whenever a device was found, even if its profiles lack the target.
            ShowNext = status != ProfileStatus.NonMatching;

            NextCommand = new NamedCommand(LocalizedStrings.Identification_Next, (_) =>
            {
                StepMediator.NotifyStatus(StepStatus.Completed, this);
            });
            // Identified was set by UpdateViewModelState above, so a device that is already
            // present shows the still checkmark without playing the transition.
            if (Identified)
            {
                CompletedAnimation.SetCompleted();
            }
        }


        public Action OnConnectedAnimationCompleteAction { get; set; }


        private void DoOnCompleted(object obj)
        {
            OnConnectedAnimationCompleteAction?.Invoke();
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined, so it only
        /// forces Next on in debug builds.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void DoSetNext()
        {
            ShowNext = true;
        }

        /// <summary>
        /// True for both Matching and Unknown status, because UpdateViewModelState sets Identified
        /// in either case.
        /// </summary>
        public override bool IsCompleted()
        {
            return Identified;
        }

        /// <summary>
        /// Works out the state again for a device. animate chooses between playing the transition
        /// to the checkmark and jumping straight to the still image. Any other status resets the
        /// animation to its waiting loop.
        /// </summary>
        public void UpdateTargetStatus(IConnectedDevice device, bool animate)
        {
            ProfileStatus newStatus = MapProfileStatus(device, TargetDeviceProfile);
            UpdateViewModelState(newStatus);
            ShowNext = (newStatus == ProfileStatus.Unknown || newStatus == ProfileStatus.Matching);
            if (Identified)
            {
                if (animate)
                {
                    CompletedAnimation.PlayCompleted();
                }
                else
                {
                    CompletedAnimation.SetCompleted();
                }
            }
            else
            {
                CompletedAnimation.Reset();
            }
        }

        /// <summary>
        /// The device argument is not inspected; any disconnect routed here returns the step to
        /// waiting with Next hidden.
        /// </summary>
        public void OnDisconnect(IConnectedDevice device)
        {
            UpdateViewModelState(ProfileStatus.NonMatching);
            ShowNext = false;
            CompletedAnimation.Reset();
        }

        /// <summary>
        /// Identifying is cleared in every branch. Unknown is treated like Matching: the device
        /// counts as identified even though its profiles lack the target. Any other status puts the
        /// step back to waiting for a connection.
        /// </summary>
        private void UpdateViewModelState(ProfileStatus status)
        {
            switch(status)
            {
                case ProfileStatus.Matching:
                    WaitingForConnection = false;
                    Identified = true;
                    Identifying = false;

                break;
                case ProfileStatus.Unknown:
                    Identified = true;
                    Identifying = false;
                    WaitingForConnection = false;
                break;
                default:
                    Identified = false;
                    Identifying = false;
                    WaitingForConnection = true;
                break;
            }

        }

        private void UpdateChildSteps(ProfileStatus status, IConnectedDevice device)
        {

        }

        /// <summary>
        /// Example: a device with matching profiles of Guids A and B gives Matching against target
        /// B and Unknown against target C.
        /// </summary>
        static ProfileStatus MapProfileStatus(IConnectedDevice device, DeviceProfile target)
        {
            if (device == null)
            {
                return ProfileStatus.NonMatching;
            }
            
            if (!device.MatchingProfiles.Select(x => x.Guid).Contains(target.Guid))
            {
                return ProfileStatus.Unknown;
            }
            return ProfileStatus.Matching;
        }

    

        public bool Identifying
        {
            get { return _identifying; }
            private set
            {
                _identifying = value; 
                OnPropertyChanged("Identifying");
            }
        }

        public bool Identified
        {
            get { return _identified; }
            private set
            {
                _identified = value; 
                OnPropertyChanged("Identified");
            }
        }
        public IStepMediator StepMediator { get; }

        public bool WaitingForConnection
        {
            get { return _waitingForConnection; }
            private set
            {
                _waitingForConnection = value; 
                OnPropertyChanged("WaitingForConnection");
            }
        }

        public System.Guid TargetProfile { get; }

        public DeviceProfile TargetDeviceProfile { get; set; }

        public IConnectedDevice CurrentDevice
        {
            get;set;
        }

        public bool ShowNext
        {
            get { return _showNext; }
            set { _showNext = value; 
                OnPropertyChanged("ShowNext");
            }
        }

        public NamedCommand NextCommand { get; set; }
        public NamedCommand BackCommand { get; set; }
        public NamedCommand AbortCommand { get; set; }
        public ConnectStepProfileModel TargetProfileModel
        {
            get { return _connectProfile; }
            set
            {
                _connectProfile = value;
                OnPropertyChanged("TargetProfileModel");
            }
        }

        /// <summary>
        /// Returns the device found for this step, which may be the NullDevice placeholder.
        /// </summary>
        public IConnectedDevice GetTarget()
        {
            return CurrentDevice;
        }

        /// <summary>
        /// Always true, so when a device is present the controller always marks this root step
        /// complete.
        /// </summary>
        public override bool MeetsCondition(IConnectedDevice device)
        {
            return true;
        }

        /// <summary>
        /// complete maps to Matching, and false maps to NonMatching. With anim the transition
        /// plays; without it the checkmark shows at once. false resets the animation.
        /// </summary>
        public override void SetComplete(bool complete, bool anim)
        {
            UpdateViewModelState(complete ? ProfileStatus.Matching : ProfileStatus.NonMatching);
            ShowNext = complete;
            if (complete & anim)
            {
                CompletedAnimation.PlayCompleted();
            }
            else if (complete)
            {
                CompletedAnimation.SetCompleted();
            }
            else
            {
                CompletedAnimation.Reset();
            }
        }

        /// <summary>
        /// Returning true lets the controller pick this step when the target device disconnects.
        /// </summary>
        public override bool HandlesDisconnect(IConnectedDevice device)
        {
            return true;
        }

        /// <summary>
        /// Ignores the action; this step's follow-up runs through
        /// OnConnectedAnimationCompleteAction when its animation finishes.
        /// </summary>
        public override void DoAfterCompletion(Action action)
        { }

        public override bool NeedsAction(IConnectedDevice device)
        {
            return true;
        }
        
    }
}

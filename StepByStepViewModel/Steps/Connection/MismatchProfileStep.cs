/*
 * Handles a connected device whose matching profiles do not include the target profile. The step
 * stays hidden until it is needed. On entry it asks its target provider for the device and lists
 * the profiles to choose from, optionally with the target first. Choosing the target makes Next
 * the ContinueCommand, which reports the step Completed. Any other choice makes Next the
 * ReviewProfileCommand, which reports Done.
 */
using Soltatec.Translation;
using Shared.Commands;
using Shared.Interfaces.DeviceConnection;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using System.Collections.Generic;
using System.Linq;
using Xry8;

namespace StepByStepViewModel.Steps.Connection
{
    public class MismatchProfileStep : DeviceConnectionStep, Shared.Interfaces.INavigationHost
    {

        public bool ShowNext { get; set; } = true;
        private IConnectedDevice deviceWithProfiles;
        private bool _includeTargetProfile;
        private string _mismatchProfileInfo;

        public MismatchProfileStep(DeviceProfile target, IStepMediator listener, ITargetProvider provider, bool includeTargetProfile)
        {
            Name = LocalizedStrings.Step_Mismatch_Name;
            Title = LocalizedStrings.Step_Mismatch_Title;

            IsStepVisible = false;
            TargetProvider = provider;
            VisibleOnlyWhenNeeded = true;
            StepMediator = listener;
            ReviewProfileCommand = new NamedCommand(LocalizedStrings.Step_Mismatch_ReviewProfile_Label, (obj) =>
            {
                OnAbort();
            });
            ContinueCommand = new NamedCommand(LocalizedStrings.Identification_Next, (o) =>
            {
                StepMediator.NotifyStatus(StepStatus.Completed, this);
            });

            Profiles = new List<DeviceProfile>();
            TargetProfile = target;
            AbortCommand = NoCommand;
            _includeTargetProfile = includeTargetProfile;
           // The info text depends on whether the target is offered among the choices.
           MismatchProfileInfo = _includeTargetProfile ? LocalizedStrings.MismatchProfilesInfo : LocalizedStrings.MismatchProfilesSelectedNotMatching;
        }

        public override void OnEntered()
        {
            DeviceWithProfiles = TargetProvider.GetTarget();
        }


        /// <summary>
        /// Rebuilds Profiles on every assignment and selects the first entry. Example: with the
        /// target included and a device matching P1 and P2, the list is target, P1, P2 and the
        /// target is selected, so Next continues. Without the target, P1 is selected and Next
        /// reviews, unless P1 has the target's Guid.
        /// </summary>
        public IConnectedDevice DeviceWithProfiles
        {
            get { return deviceWithProfiles; }
            set
            {
                deviceWithProfiles = value;
                Profiles.Clear();
                if (_includeTargetProfile)
                {
                    Profiles.Add(TargetProfile);
                }
                Profiles.AddRange(value.MatchingProfiles);
                
                SelectedProfile = Profiles.FirstOrDefault();
 
                OnPropertyChanged("Profiles");
                OnPropertyChanged("DeviceWithProfiles");
            }
        }

        public ITargetProvider TargetProvider { get; }
        public IStepMediator StepMediator { get; }
        public NamedCommand ReviewProfileCommand { get; set; }
        public NamedCommand ContinueCommand { get; set; }

        public List<DeviceProfile> Profiles { get; set; }
        public DeviceProfile TargetProfile { get; }

        public string MismatchProfileInfo
        {
            get { return _mismatchProfileInfo; }
            set
            {
                _mismatchProfileInfo = value;
                OnPropertyChanged("MismatchProfileInfo");
            }
        }

        public static NamedCommand NoCommand;

        static MismatchProfileStep()
        {
           
        }

        private DeviceProfile selectedProfile;

        /// <summary>
        /// A null value is ignored, so an empty Profiles list leaves the previous selection and
        /// NextCommand unchanged. NextCommand follows the selection by comparing its Guid with the
        /// target's.
        /// </summary>
        public DeviceProfile SelectedProfile
        {
            get { return selectedProfile; }
            set
            {
                if (value == null)
                {
                    return;
                }
                selectedProfile = value;
                NextCommand = TargetProfile.Guid.Equals(selectedProfile.Guid) ? ContinueCommand : ReviewProfileCommand;
                OnPropertyChanged("NextCommand");
                OnPropertyChanged("SelectedProfile");
            }
        }

         
        public NamedCommand NextCommand { get; set; }
        public NamedCommand BackCommand { get; set; }
        public NamedCommand AbortCommand { get; set; }

        protected void OnAbort()
        {
            StepMediator.NotifyStatus(StepStatus.Done, this);
        }

        public override bool MeetsCondition(IConnectedDevice device)
        {
            // connected device has no profiles or matches target
            return device.MatchingProfiles.Count == 0 || ProfileMatchingService.IsMatchForProfile(device, TargetProfile.Guid, false);
        }

        /// <summary>
        /// Has no completion state of its own, so the controller's SetComplete calls do nothing
        /// here.
        /// </summary>
        public override void SetComplete(bool complete, bool anim)
        {
        }

        /// <summary>
        /// Never chosen by the controller to handle a disconnect.
        /// </summary>
        public override bool HandlesDisconnect(IConnectedDevice device)
        {
            return false;
        }


        public override void DoAfterCompletion(System.Action action)
        {
        }

        /// <summary>
        /// Needed exactly when the condition fails. Because the step is VisibleOnlyWhenNeeded, this
        /// is also what makes the controller show it.
        /// </summary>
        public override bool NeedsAction(IConnectedDevice device)
        {
            return !MeetsCondition(device);
        }
        
    }
}

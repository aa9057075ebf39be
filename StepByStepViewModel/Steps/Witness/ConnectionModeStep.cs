/*
 * A connection step that counts as ready once a device name from the supplied function opens as a
 * WitnessDevice listing at least one file. Readiness is tried at construction and, while false,
 * again on each IsCompleted call. SetComplete stores the result, drives the completion animation
 * and shows Next, and Next reports completion to the mediator. The profile's operating system only
 * sets display flags.
 */
using Soltatec.Translation;
using Shared.Commands;
using Shared.Interfaces;
using Shared.Interfaces.DeviceConnection;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using StepByStepViewModel.Steps.Connection;
using System;
using Xry8;

namespace StepByStepViewModel.Steps.Witness
{
    public class ConnectionModeStep : DeviceConnectionStep, INavigationHost
    { 
        private static readonly string IOSOperatingSystem = "iOS";
        private static readonly string AndroidOperatingSystem = "Android";


        public NamedCommand NextCommand { get; set; }
        public NamedCommand BackCommand { get; set; }
        public NamedCommand AbortCommand { get; set; }

        bool _showNext;
        IStepMediator _stepMediator;
        Func<string> GetPortDevNameFunc;

        public TriggerOnceAnimationWithCallback CompletedAnimation { get; set; }

        Action _onCompletion;

        public ConnectionModeStep(IStepMediator stepMediator, Func<string> getPortDevNameFunc, DeviceProfile deviceProfile)
        {
            _stepMediator = stepMediator;
            VisibleOnlyWhenNeeded = false;
            GetPortDevNameFunc = getPortDevNameFunc;

            // The animation's callback runs the action given to DoAfterCompletion, which must be
            // set before the animation finishes.
            CompletedAnimation = new TriggerOnceAnimationWithCallback(new RelayCommand(x => _onCompletion.Invoke()), false);

            IsStepVisible = true;

            IsDeviceIOS = deviceProfile?.OperatingSystem == IOSOperatingSystem;
            IsDeviceAndroid = deviceProfile?.OperatingSystem == AndroidOperatingSystem;
            // A null profile leaves both flags false, so it counts as other.
            IsDeviceOther = (!IsDeviceIOS && !IsDeviceAndroid);

            Name = LocalizedStrings.Step_WitnessConnectionMode_Name;
            Title = LocalizedStrings.Step_WitnessConnectionMode_Title;

            // IsConnectedToDevice is still false here, so Next starts hidden until SetComplete
            // shows it.
            ShowNext = IsConnectedToDevice;
            NextCommand = new NamedCommand(LocalizedStrings.Identification_Next, x => OnNext());
            AbortCommand = null;

            
            
            // The first connection attempt runs synchronously inside the constructor.
            _isPortDevReady = TryConnect();
            _isPolling = true;
        }

        /// <summary>
        /// Once ready, the result is kept and no further attempt is made. Until then, each call
        /// retries and updates the step without animation.
        /// </summary>
        public override bool IsCompleted()
        {
           
            if (!_isPortDevReady)
            {
                _isPortDevReady = TryConnect();
                SetComplete(_isPortDevReady, false);
            }                       
            return _isPortDevReady;
        }

        /// <summary>
        /// Ready means the name is non-empty, the device connects and its content lists at least
        /// one file. Any exception yields false, and the device is disconnected in finally even
        /// when reading content fails.
        /// </summary>
        private bool TryConnect()
        {
            bool isConPortDev = false;
            try
            {
                var devName = GetPortDevNameFunc.Invoke();
                if (!string.IsNullOrEmpty(devName))
                {                    
                    // Stored before connecting, so the last non-empty name is kept even when the
                    // attempt fails.
                    CachedDeviceName = devName;

                    var device = WitnessDevice.Create(devName);
                    device.Connect();
                    try
                    {
                        isConPortDev = device.GetContent().Files.Count > 0;
                    }
                    finally
                    {
                        device.Disconnect();
                    }
                }                
            }
            catch { }

            return isConPortDev;
        }

        private void OnNext()
        {
            // The root advances only if this step is the current one.
            _stepMediator.NotifyStatus(StepStatus.Completed, this);
        }

        bool isConnectedToDevice = false;
        public bool IsConnectedToDevice
        {
            get => isConnectedToDevice;
            private set
            {
                isConnectedToDevice = value;
                OnPropertyChanged(nameof(IsConnectedToDevice));
            }
        }

        public bool ShowNext    
        {
            get => _showNext;
            set { _showNext = value; OnPropertyChanged(nameof(ShowNext)); }
        }


        bool _isDeviceIOS;
        public bool IsDeviceIOS
        {
            get => _isDeviceIOS;
            set
            {
                _isDeviceIOS = value;
                OnPropertyChanged(nameof(IsDeviceIOS));
            }
        }

        bool _isDeviceAndroid;
        public bool IsDeviceAndroid
        {
            get => _isDeviceAndroid;
            set
            {
                _isDeviceAndroid = value;
                OnPropertyChanged(nameof(IsDeviceAndroid));
            }
        }

        bool _isDeviceOther;
        public bool IsDeviceOther
        {
            get => _isDeviceOther;
            set
            {
                _isDeviceOther = value;
                OnPropertyChanged(nameof(IsDeviceOther));
            }
        }

        public string CachedDeviceName
        {
            get;
            private set;
        }

        public bool IsAbleToConnect { get; private set; }

        /// <summary>
        /// Makes a fresh connection attempt each time without changing the stored readiness.
        /// </summary>
        public override bool MeetsCondition(IConnectedDevice device) => TryConnect();

        bool _isPortDevReady;


        /// <summary>
        /// Complete with animation plays it, complete without animation jumps to the finished
        /// state, and incomplete resets it. Readiness and Next visibility follow the same flag.
        /// </summary>
        public override void SetComplete(bool complete, bool anim)
        {
            if (anim && complete)
                CompletedAnimation.PlayCompleted();
            else if (complete)
                CompletedAnimation.SetCompleted();
            else
                CompletedAnimation.Reset();

            _isPortDevReady = complete;
            ShowNext = complete;
        }

        public override bool HandlesDisconnect(IConnectedDevice device) => false;
        public override void DoAfterCompletion(Action action) => _onCompletion = action;
        public override bool NeedsAction(IConnectedDevice device) => true;
     

        
    }
}

/*
 * Coordinates the connection steps for one target profile with device connection events. The
 * constructor finds a connected device that matches the profile and reports it to the root
 * ConnectDeviceStep. It then starts extraction setup for that device and builds ConnectSteps with
 * the root first, marking steps whose condition the device already meets. Later events move
 * TargetDevice between a real device and the NullDevice placeholder, pick the active step and
 * notify the step mediator. Steps that poll are checked once a second while entered, with each
 * check run on the UI dispatcher, until the condition is met or OnExit cancels the loop.
 */
using Shared.DeviceExtraction.Interfaces;
using Shared.Interfaces;
using Shared.Interfaces.DeviceConnection;
using Shared.Interfaces.StepByStep.Connection;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Xry;
using Xry8;

namespace StepByStepViewModel.Steps.Connection
{
    public class DeviceConnectionController : IDeviceConnectionObserver, ITargetProvider
    {
        /// <summary>
        /// Adapts a plain action to IAbortable, running it when OnAborted is called.
        /// </summary>
        public class DeviceProfileAbort : IAbortable
        {
            private Action doOnAbort;

            public DeviceProfileAbort(Action onAbort)
            {
                doOnAbort = onAbort;
            }

            public void OnAborted()
            {
                doOnAbort.Invoke();

            }
        }

        #region fields

        private IDeviceConnectionService _connection;
        private ConnectDeviceStep _stepRoot;
        private IExtractionInitializer _extractionInitializer;
        private IDeviceConnectionStep _activeStep;
        private CancellationTokenSource _cancelSrc;

        public DeviceProfile TargetProfile { get; set; }

        public IConnectedDevice CurrentDevice
        {
            get;
            set;
        }


        /// <summary>
        /// True only when the target profile's operating system string is exactly "Android".
        /// </summary>
        private bool HasUsbDebuggingStep
        {
            get { return TargetProfile.OperatingSystem == "Android"; }
        }
        #endregion

        private IConnectedDevice NoDevice = new NullDevice();

        public DeviceConnectionController(DeviceProfile profile, IExtractionInitializer extraction, ConnectDeviceStep step, IDeviceConnectionService connection, IStepMediator mediator,  List<IDeviceConnectionStep> steps, ILoggerService logger = null)
        {
            TAG = "CC";
            Logger = logger;
            Mediator = mediator;
            _extractionInitializer = extraction;
            TargetProfile = profile;
            _connection = connection;
            // Same lookup that ConnectDeviceStep makes. The raw result, possibly null, goes to
            // UpdateTargetStatus below, while this controller's own properties fall back to the
            // placeholder.
            var device = ProfileMatchingService.GetSingleMatchForProfile(_connection.ConnectedDevices, TargetProfile.Guid, true, extraction.GetSelectedDeviceModel());
            CurrentDevice = device ?? NoDevice;
            TargetDevice = CurrentDevice;
            _stepRoot = step;
            _stepRoot.UpdateTargetStatus(device, false);
            // When the root's checkmark animation finishes, the mediator is told that the flow
            // needs attention.
            _stepRoot.OnConnectedAnimationCompleteAction = ShowNextIncompleteStep;

            // Reference comparison with this controller's own placeholder instance, so it is true
            // only when a real device was found.
            if (CurrentDevice != NoDevice)
            {
                _extractionInitializer.InitializeDeviceExtraction(CurrentDevice.UniqueId, false);
            }
            SetInitializeConditions(steps);
        }

        /// <summary>
        /// The list passed in becomes ConnectSteps and is changed in place. The root is inserted at
        /// index 0 after the original steps were added to the root's Children, so the root is not
        /// its own child.
        /// </summary>
        private void SetInitializeConditions(List<IDeviceConnectionStep> list)
        {
            _stepRoot.Children.AddRange(list);
            ConnectSteps = list;
            ConnectSteps.Insert(0, _stepRoot);
            if (CurrentDevice != NoDevice)
            {
                foreach (var s in ConnectSteps)
                {
                    if (s.MeetsCondition(CurrentDevice))
                    {
                        s.SetComplete(true, false);
                    }
                    else
                    {
                        s.IsStepVisible = s.VisibleOnlyWhenNeeded ? s.NeedsAction(CurrentDevice) : true;
                    }
                    // Moves the active step forward while the previous one meets its condition.
                    // Example: with Root, A, B, C where Root and A meet it and B does not, active
                    // goes Root, A, B and then stays on B. If every step meets it, the last step
                    // ends up active.
                    if (_activeStep == null || _activeStep.MeetsCondition(CurrentDevice))
                    {
                        _activeStep = s;
                    }
                }
            }
            else
            {
                 // Without a device, the first step, which is the root, is active.
                 _activeStep = ConnectSteps.FirstOrDefault();
            }

        }

        private void OnSwitchProfile()
        {
            Mediator.NotifyStatus(StepStatus.Done, _activeStep);
        }

        public IConnectedDevice TargetDevice{ get; private set; }

        private Action<DeviceProfile, IConnectedDevice> SetDevicetoExtractFunc { get; }

        public string TAG { get; private set; }
        public ILoggerService Logger { get; private set; }
        public IStepMediator Mediator { get; private set; }

        public IConnectedDevice GetTarget()
        {
            return TargetDevice;
        }

        /// <summary>
        /// Only the current target's disconnect is handled; other devices are ignored.
        /// </summary>
        public void OnDeviceDisconnected(IConnectedDevice device)
        {
            if (device.Equals(TargetDevice))
            {

                TargetDevice = NoDevice;
                _extractionInitializer.ResetDeviceSelection();
                // The first active step that handles disconnects becomes _activeStep, possibly
                // null. For the reset and the notification, the root is used when no step
                // qualifies.
                var incomplete = ConnectSteps.FirstOrDefault(x => x.IsActive() && x.HandlesDisconnect(device));
                _activeStep = incomplete;
                    incomplete = incomplete ?? _stepRoot;
                incomplete?.SetComplete(false, false);
                Mediator.NotifyStatus(StepStatus.NeedsAttention, incomplete);
            }
        }

        public void OnDeviceIdentificationChanged(IConnectedDevice device)
        {
            Logger?.LogMessage(TAG, "ID changed");
        }

        public List<IDeviceConnectionStep> ConnectSteps { get; private set; }

        private CancellationToken PollCancelToken { get; set; }

        /// <summary>
        /// Marks complete the leading run of steps that meet their condition for the device and
        /// stops at the first that does not. Steps after a failing one are not marked, even if they
        /// meet their condition. Then the first step that both fails and needs action becomes
        /// active and is reset.
        /// </summary>
        private void UpdateChildSteps(IConnectedDevice theDevice)
        {
            var allComplete = ConnectSteps.TakeWhile(x => x.MeetsCondition(theDevice));
            foreach (var stepComplete in allComplete )
            {
                stepComplete.IsStepVisible = stepComplete.VisibleOnlyWhenNeeded ? stepComplete.NeedsAction(theDevice) : true; 
                stepComplete.SetComplete(true, false);
            }

            bool IncompleteNeedsAction(IDeviceConnectionStep step) => !step.MeetsCondition(theDevice) && step.NeedsAction(theDevice);
            var need = ConnectSteps.FirstOrDefault(x => IncompleteNeedsAction(x));
            if (need != null)
            {
                need.IsStepVisible = need.NeedsAction(theDevice);
                need.SetComplete(false, false);
                _activeStep = need;
            }
  
        }
        private void UpdateConnectionSteps(IConnectedDevice device, IDeviceConnectionStep step)
        {
            Logger?.LogMessage(TAG, "ID Complete");
 
                // Events for a device other than the target are ignored.
                if (device.Equals(TargetDevice))
                {
                    UpdateChildSteps(_stepRoot.CurrentDevice);
                    bool met = step.MeetsCondition(device);
                    bool setActive = step.IsActive() && met;
                    // The callback is registered before SetComplete so it is in place if
                    // completing the step triggers it. The completion animates only when the step
                    // is both active and met.
                    step.DoAfterCompletion(ShowNextIncompleteStep);
                    step.SetComplete(met, setActive);
                }
        }
        public void OnDeviceIdentificationComplete(IConnectedDevice device)
        {
            // The first identified device is adopted as target only while no target is set. Later
            // identifications keep the existing target but still refresh the active step.
            if (TargetDevice.Equals(NoDevice))
            {
                TargetDevice = device;
                _stepRoot.CurrentDevice = device;
                _extractionInitializer.InitializeDeviceExtraction(device.UniqueId, false);
                Mediator.NotifyStatus(StepStatus.ConnectedDeviceChanged, _stepRoot);
            }
            _activeStep = ConnectSteps.FirstOrDefault(x => x.IsActive());
            if (_activeStep != null)
            {
                UpdateConnectionSteps(device, _activeStep);
            }
            }

        private void ShowNextIncompleteStep()
        {
            Mediator.NotifyStatus(StepStatus.NeedsAttention, null);
            Logger?.LogMessage(TAG, "Show next incomplete step");
        }

        /// <summary>
        /// Leaving a polling step stops the current polling loop.
        /// </summary>
        internal void OnExit(IStep step)
        {
            if (step is IDeviceConnectionStep cstep)
            {
                if (cstep.IsPolling())
                {
                    StopPollingStep(cstep);
                }
            }
        }

        void StopPollingStep(IDeviceConnectionStep cstep)
        {
              _cancelSrc.Cancel();
        }

        internal void OnEnter(IStep step)
        {
            if (step is IDeviceConnectionStep cstep)
            {
                if (cstep.IsPolling())
                {
                    cstep.DoAfterCompletion(ShowNextIncompleteStep);
                    StartPollingForCompletion(cstep);  
                }
            }
        }

        /// <summary>
        /// Only one polling loop runs at a time: any earlier loop is cancelled before a new source
        /// replaces it. Each loop checks its own captured source, so an old loop that was cancelled
        /// stays stopped after _cancelSrc is replaced. Every second a check is queued on the UI
        /// dispatcher, where step state is read and changed. The first check that finds the step
        /// incomplete but meeting its condition for the root's current device completes it,
        /// animating if the step is active, and ends the loop.
        /// </summary>
        private void StartPollingForCompletion(IDeviceConnectionStep step)
        {
            _cancelSrc?.Cancel();
            var cancelSrc = _cancelSrc = new CancellationTokenSource();

            var task = Task.Run(() =>
            {
                while (!cancelSrc.IsCancellationRequested)
                {
                    System.Threading.Thread.Sleep(1000);
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        if (!step.IsCompleted() && step.MeetsCondition(_stepRoot.CurrentDevice))
                        {
                            step.SetComplete(true, step.IsActive());
                            cancelSrc.Cancel();
                        }
                    }));
                }
            }, cancelSrc.Token);
        }

        /// <summary>
        /// Only logs; connecting alone changes no step here, since steps are updated when
        /// identification completes.
        /// </summary>
        public void OnDevicesConnected(IConnectedDevice[] devices)
        {
            Logger?.LogMessage(TAG, "Connect");
   
        }
    }
}

/*
 * Base for flow steps tied to a connected device. It records whether the step is entered through
 * OnEntered and OnExitted, and it keeps a polling flag. Device checks, completion and the action
 * run after completion are left to subclasses.
 */
using Shared.Interfaces;
using Shared.Interfaces.DeviceConnection;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Steps.Connection;
using System;

namespace StepByStepViewModel.Models
{
    public abstract class DeviceConnectionStep : Step, IDeviceConnectionStep, IStep
    {
        protected bool _isPolling;
        public abstract bool MeetsCondition(IConnectedDevice device);

        public abstract void SetComplete(bool complete, bool anim);

        /// <summary>
        /// Changed only by OnEntered and OnExitted here; IsActive returns the same value.
        /// </summary>
        public bool Active { get; private set; }

        public abstract bool HandlesDisconnect(IConnectedDevice device);

        public bool VisibleOnlyWhenNeeded { get; protected set; }

        public bool IsActive()
        {
            return Active;
        }

        public override void OnEntered() {
            Active = true;
        }

        public override void OnExitted() {
            Active = false;
        }

        public void SetPolling(bool polls)
        {
            _isPolling = polls;
        }

        public bool IsPolling()
        {
            return _isPolling;
        }

        public abstract void DoAfterCompletion(Action action);

        public abstract bool NeedsAction(IConnectedDevice device);
    }
}

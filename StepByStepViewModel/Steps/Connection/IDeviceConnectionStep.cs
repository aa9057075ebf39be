/*
 * Contract for steps that react to a connected device: whether the device meets the step's
 * condition, needs action, or leaves a disconnect to the step. It also covers completion, polling,
 * activity state and an action run after completion.
 */
using System;
using Shared.Interfaces;
using Shared.Interfaces.DeviceConnection;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using StepByStepViewModel.Steps.Connection;

namespace StepByStepViewModel.Steps.Connection
{
    public interface IDeviceConnectionStep : IStep, IXryPage
    {
        bool HandlesDisconnect(IConnectedDevice device);

        bool MeetsCondition(IConnectedDevice device);

        bool NeedsAction(IConnectedDevice device);

        void SetComplete(bool complete, bool anim);
        bool IsActive();
        bool IsPolling();
        void SetPolling(bool polls);

        void DoAfterCompletion(Action action);

        bool VisibleOnlyWhenNeeded { get; }
    }
}

/*
 * xUnit tests of the profile mismatch step, the USB debugging step and ProfileMatchingService.
 * Phone builds a device from an id and its matching profiles; TargetStep holds the device that the
 * later steps work on, and MessageBoxes and ExtractionInitializer record answers and calls for the
 * asserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Interfaces.DeviceConnection;
using StepByStepViewModel.Steps;
using StepByStepViewModel.Steps.Connection;
using Xry8;
using Xunit;

namespace Xry.UI.Tests
{
    public class DeviceConnectionTests
    {
        /// <summary>
        /// Target and Other are both Android profiles and Third is an iOS one; their Guids are new
        /// on each test run.
        /// </summary>
        static readonly DeviceProfile Target = new DeviceProfile { Guid = Guid.NewGuid(), OperatingSystem = "Android" };
        static readonly DeviceProfile Other = new DeviceProfile { Guid = Guid.NewGuid(), OperatingSystem = "Android" };
        static readonly DeviceProfile Third = new DeviceProfile { Guid = Guid.NewGuid(), OperatingSystem = "iOS" };

        static Device Phone(string id, params DeviceProfile[] profiles) =>
            new Device { UniqueId = id, MatchingProfiles = profiles.ToList() };

        /// <summary>
        /// The phone matches Other and Third but not Target; Next moves the wizard from the connect
        /// step to the mismatch step.
        /// </summary>
        static (Wizard wizard, TargetStep connect, MismatchProfileStep mismatch) Mismatch(bool includeTargetProfile)
        {
            var wizard = new Wizard();
            var connect = new TargetStep { Device = Phone("phone", Other, Third) };
            var mismatch = new MismatchProfileStep(Target, wizard.Root, connect, includeTargetProfile) { IsStepVisible = true };
            wizard.Start(connect, mismatch);
            wizard.Next();
            return (wizard, connect, mismatch);
        }

        [Fact]
        public void ChoosingAnotherProfileSwitchesToItForTheDevice()
        {
            var (wizard, _, mismatch) = Mismatch(true);
            // With includeTargetProfile true, the target profile is offered ahead of the device's
            // own profiles, and Next runs ContinueCommand.
            Assert.Equal(new[] { Target, Other, Third }, mismatch.Profiles);
            Assert.Same(mismatch.ContinueCommand, wizard.Root.NavigationHost.NextCommand);

            // Picking a profile other than the target ends the navigation with SwitchProfile,
            // naming the profile by its Guid string and the device by its id.
            mismatch.SelectedProfile = Third;
            wizard.Next();
            Assert.Equal(StepsResult.Result.SwitchProfile, wizard.Navigation.Result.TheResult);
            Assert.Equal(Third.Guid.ToString(), wizard.Navigation.Result.SwitchToProfile);
            Assert.Equal("phone", wizard.Navigation.Result.DeviceWithProfile);
        }

        [Fact]
        public void ChoosingTheTargetProfileContinues()
        {
            var (wizard, _, mismatch) = Mismatch(true);
            // Only the final choice counts: going back to Target after Other completes normally.
            mismatch.SelectedProfile = Other;
            mismatch.SelectedProfile = Target;

            wizard.Next();
            Assert.Equal(StepsResult.Result.Complete, wizard.Navigation.Result.TheResult);
        }

        [Fact]
        public void WithoutTheTargetProfileTheDevicesFirstProfileIsOffered()
        {
            var (wizard, _, mismatch) = Mismatch(false);
            // Without the target profile in the list, Next reviews the profile instead of
            // continuing.
            Assert.Equal(new[] { Other, Third }, mismatch.Profiles);
            Assert.Same(mismatch.ReviewProfileCommand, wizard.Root.NavigationHost.NextCommand);
        }

        [Fact]
        public void TheMismatchConditionHoldsForADeviceWithoutProfilesOrMatchingTheTarget()
        {
            var mismatch = new MismatchProfileStep(Target, new Wizard().Root, null, true);
            // MeetsCondition holds for a device without profiles or one that matches Target, and
            // fails for one with only other profiles, which NeedsAction flags instead.
            Assert.True(mismatch.MeetsCondition(Phone("blank")));
            Assert.True(mismatch.MeetsCondition(Phone("match", Other, Target)));
            Assert.False(mismatch.MeetsCondition(Phone("other", Other)));
            Assert.True(mismatch.NeedsAction(Phone("other", Other)));
        }

        /// <summary>
        /// The phone matches Target and the USB step is built for Target.Guid; Next leaves the
        /// wizard on the USB step.
        /// </summary>
        static (Wizard wizard, TargetStep connect, UsbDebuggingStep usb, MessageBoxes messages, ExtractionInitializer extraction) Usb()
        {
            var wizard = new Wizard();
            var connect = new TargetStep { Device = Phone("phone", Target) };
            var messages = new MessageBoxes();
            var extraction = new ExtractionInitializer();
            var usb = new UsbDebuggingStep(wizard.Root, connect, null, messages, extraction, Target.Guid, false);
            wizard.Start(connect, usb);
            wizard.Next();
            return (wizard, connect, usb, messages, extraction);
        }

        [Fact]
        public void ContinuingWithoutUsbDebuggingExtractsAsAPortableDevice()
        {
            var (wizard, connect, usb, messages, extraction) = Usb();
            Assert.Same(usb, wizard.Root.CurrentStep);
            // Next stays hidden until USB debugging is on.
            Assert.False(usb.ShowNext);

            // When the message is answered OK, the step switches the extraction to the portable
            // device profile and completes with the connected device.
            messages.Answer = true;
            usb.ContinueWithoutUsbDebuggingCommand.Execute(null);
            Assert.Equal(new[] { Shared.Models.Xry.DeviceProfiles.PortableDevice.Guid }, extraction.Profiles);
            Assert.Equal(StepsResult.Result.Complete, wizard.Navigation.Result.TheResult);
            Assert.Same(connect.Device, wizard.Navigation.Result.TheDevice);

            // Going back closes the open message box and restores the target profile, so the
            // recorded profiles are the portable one and then Target.
            wizard.Navigation.Back();
            Assert.Equal(1, messages.Closed);
            Assert.Equal(new[] { Shared.Models.Xry.DeviceProfiles.PortableDevice.Guid, Target.Guid }, extraction.Profiles);
        }

        [Fact]
        public void CancellingTheMessageStaysAndLeavingDoesNotTouchTheProfile()
        {
            var (wizard, _, usb, messages, extraction) = Usb();
            // Without an OK answer the step stays: one message is shown and the navigation has no
            // result.
            usb.ContinueWithoutUsbDebuggingCommand.Execute(null);
            Assert.Equal(1, messages.Shown);
            Assert.Null(wizard.Navigation.Result);

            wizard.Navigation.Back();
            Assert.Equal(1, messages.Closed);
            // Leaving after a cancel still closes the message box but sets no profile.
            Assert.Empty(extraction.Profiles);
        }

        [Fact]
        public void UsbDebuggingCompletesTheStepAndItsAnimation()
        {
            var (_, connect, usb, _, _) = Usb();
            // The condition holds only for a device with USB debugging active, and the target
            // device is the connected phone's id.
            Assert.True(usb.MeetsCondition(new Device { IsUsbDebuggingActive = true }));
            Assert.False(usb.MeetsCondition(connect.Device));
            Assert.Equal("phone", usb.GetTargetDevice());

            // SetComplete(true, true) marks the step done, shows Next and moves the animation to
            // its completion source; SetComplete(false, false) returns it to the starting source.
            usb.SetComplete(true, true);
            Assert.True(usb.IsCompleted());
            Assert.True(usb.ShowNext);
            Assert.True(usb.CompletedAnimation.IsComplete);
            Assert.Equal(usb.CompletedAnimation.TransitionToCompleteAnimationSource, usb.CompletedAnimation.AnimationSource);

            usb.SetComplete(false, false);
            Assert.False(usb.IsCompleted());
            Assert.False(usb.ShowNext);
            Assert.False(usb.CompletedAnimation.IsComplete);
            Assert.Equal(usb.CompletedAnimation.StartingSource, usb.CompletedAnimation.AnimationSource);

            usb.SetPolling(true);
            Assert.True(usb.IsPolling());
        }

        [Fact]
        public void ADeviceMatchesAProfileItHoldsOrNoneWhenUnidentifiedIsAccepted()
        {
            // a holds Target and matches; b has only another profile and fails even though
            // unidentified devices are accepted; c has no profiles and matches only when they are
            // accepted.
            Assert.True(ProfileMatchingService.IsMatchForProfile(Phone("a", Other, Target), Target.Guid, false));
            Assert.False(ProfileMatchingService.IsMatchForProfile(Phone("b", Other), Target.Guid, true));
            Assert.True(ProfileMatchingService.IsMatchForProfile(Phone("c"), Target.Guid, true));
            Assert.False(ProfileMatchingService.IsMatchForProfile(Phone("c"), Target.Guid, false));
        }

        [Fact]
        public void TheTargetIsTheSelectedMatchingDeviceElseTheOnlyMatch()
        {
            var first = Phone("first", Target);
            var second = Phone("second", Target);
            var other = Phone("other", Other);
            var devices = new List<IConnectedDevice> { first, other, second };

            // second is selected and matches; with no selection two Target matches give null;
            // other is selected but doesn't match Target, so the two matches again give null.
            Assert.Same(second, ProfileMatchingService.GetSingleMatchForProfile(devices, Target.Guid, false, "second"));
            Assert.Null(ProfileMatchingService.GetSingleMatchForProfile(devices, Target.Guid, false, null));
            Assert.Null(ProfileMatchingService.GetSingleMatchForProfile(devices, Target.Guid, false, "other"));
            // For Other, the selected first doesn't match, so the single match other is taken;
            // nothing holds Third, and accepting unidentified devices doesn't help because every
            // phone has a profile.
            Assert.Same(other, ProfileMatchingService.GetSingleMatchForProfile(devices, Other.Guid, false, "first"));
            Assert.Null(ProfileMatchingService.GetSingleMatchForProfile(devices, Third.Guid, true, null));
        }
    }
}

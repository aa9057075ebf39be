/*
 * Tests for how StepByStepRootViewModel moves through its steps. Each test drives the root through
 * the Wizard harness or through NotifyStatus. They cover Next walking the visible steps and
 * completing the wizard with the collected choices, Back falling back to a step's own command,
 * stepper clicks, status notifications, and collapsing hidden items. Results are read from the
 * recording Navigation and ExtractionInfo doubles.
 */
using System;
using Shared.Commands;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Steps;
using StepByStepViewModel.Steps.Connection;
using StepByStepViewModel.Steps.iOS;
using StepByStepViewModel.StepSelections.Enums;
using Xunit;

namespace Xry.UI.Tests
{
    public class WizardTests
    {
        [Fact]
        public void NextWalksTheVisibleStepsAndHandsTheChoicesOver()
        {
            var wizard = new Wizard();
            var trust = new TrustThisComputerStep();
            var encryption = new BackupEncryptionStep(true);
            wizard.Start(trust, encryption);
            Assert.Same(trust, wizard.Root.CurrentStep);

            wizard.Next();
            Assert.Same(encryption, wizard.Root.CurrentStep);
            // The wizard is not finished until Next runs on the last step.
            Assert.Null(wizard.Navigation.Result);

            wizard.Next();
            // Completing the wizard resets the extraction info exactly once.
            Assert.Equal(new[] { "reset" }, wizard.Extraction.Calls);
            Assert.True(wizard.Extraction.BackupEncryption);
            Assert.Equal(StepsResult.Result.Complete, wizard.Navigation.Result.TheResult);
        }

        [Fact]
        public void BackupEncryptionIsHandedOverOnlyWhenVisibleAndEnabled()
        {
            var wizard = new Wizard();
            var encryption = new BackupEncryptionStep(false);
            wizard.Start(encryption);

            // The default option hands over false.
            wizard.Next();
            Assert.False(wizard.Extraction.BackupEncryption);

            encryption.Model.EncryptionBackupOption = EncryptionBackupOption.EnableBackupEncryption;
            // Next runs again on the finished wizard and hands over the option's new value.
            wizard.Next();
            Assert.True(wizard.Extraction.BackupEncryption);

            encryption.IsStepVisible = false;
            wizard.Next();
            // A hidden encryption step hands over false whatever its option says.
            Assert.False(wizard.Extraction.BackupEncryption);
        }

        [Fact]
        public void TrustThisComputerIsAVisiblePageThatIsNeverComplete()
        {
            var wizard = new Wizard();
            var trust = new TrustThisComputerStep();
            wizard.Start(trust);

            // Start alone does not finish, because this step never reports itself complete.
            Assert.Null(wizard.Navigation.Result);
            Assert.Same(trust, wizard.Root.CurrentStep);
            Assert.Equal(new[] { trust }, wizard.Navigation.Entered);
            // The visible step's item in the stepper is expanded.
            Assert.False(wizard.Root.StepperViewModel.Steps[0].IsCollapsed);

            wizard.Next();
            Assert.Equal(StepsResult.Result.Complete, wizard.Navigation.Result.TheResult);
        }

        [Fact]
        public void BackGoesToThePreviousVisibleStepOrRunsTheStepsOwnBack()
        {
            var wizard = new Wizard();
            var first = new TrustThisComputerStep();
            var hidden = new BackupEncryptionStep(true) { IsStepVisible = false };
            var stepBackRan = false;
            // The last step is given its own back command, so Back runs that command instead of
            // navigating.
            var last = new AppsDowngradeInfoStep(wizard.Root, null)
            {
                IsStepVisible = true,
                BackCommand = new NamedCommand("", _ => stepBackRan = true)
            };
            wizard.Start(first, hidden, last);

            // Next skips the hidden step and lands on the last one.
            wizard.Next();
            Assert.Same(last, wizard.Root.CurrentStep);
            Assert.True(wizard.Navigation.Back());
            Assert.True(stepBackRan);
            // Running the step's own back command leaves the current step where it was.
            Assert.Same(last, wizard.Root.CurrentStep);

            last.BackCommand = null;
            Assert.True(wizard.Navigation.Back());
            // Without a step command, Back moves to the previous visible step and skips the hidden
            // one.
            Assert.Same(first, wizard.Root.CurrentStep);
            // On the first step, Back has nowhere to go and returns false.
            Assert.False(wizard.Navigation.Back());
            Assert.Same(first, wizard.Root.CurrentStep);
        }

        [Fact]
        public void AStepperClickJumpsOnlyToACompletedItem()
        {
            var wizard = new Wizard();
            var first = new TrustThisComputerStep();
            var second = new TrustThisComputerStep();
            var third = new TrustThisComputerStep();
            wizard.Start(first, second, third);
            wizard.Next();
            var items = wizard.Root.StepperViewModel.Steps;

            // The third item is not completed yet, so clicking it keeps the second step current.
            items[2].SelectedCommand.Execute(items[2]);
            Assert.Same(second, wizard.Root.CurrentStep);

            // The first item is completed, so the click jumps there and moves the selection mark
            // to it.
            items[0].SelectedCommand.Execute(items[0]);
            Assert.Same(first, wizard.Root.CurrentStep);
            Assert.True(items[0].IsSelected);
            Assert.False(items[1].IsSelected);
        }

        [Fact]
        public void NeedsAttentionJumpsToTheStepOrToTheFirstIncompleteOne()
        {
            var wizard = new Wizard();
            var done = new UsbDebuggingStep(wizard.Root, null, null, new MessageBoxes(), null, Guid.Empty, false);
            // Marked complete before Start, so the wizard starts on the first incomplete step
            // instead.
            done.SetComplete(true, false);
            var first = new TrustThisComputerStep();
            var second = new TrustThisComputerStep();
            wizard.Start(done, first, second);
            Assert.Same(first, wizard.Root.CurrentStep);

            // NeedsAttention with a step jumps straight to that step.
            wizard.Root.NotifyStatus(StepStatus.NeedsAttention, second);
            Assert.Same(second, wizard.Root.CurrentStep);

            // With no step given, NeedsAttention goes to the first incomplete step.
            wizard.Root.NotifyStatus(StepStatus.NeedsAttention, null);
            Assert.Same(first, wizard.Root.CurrentStep);
        }

        [Fact]
        public void AWizardWhoseVisibleStepsAreCompleteCompletesAtOnce()
        {
            var wizard = new Wizard();
            var done = new UsbDebuggingStep(wizard.Root, null, null, new MessageBoxes(), null, Guid.Empty, false);
            done.SetComplete(true, false);
            // The only visible step is already complete, so Start finishes the wizard at once.
            wizard.Start(done, new TrustThisComputerStep { IsStepVisible = false });

            Assert.Equal(StepsResult.Result.Complete, wizard.Navigation.Result.TheResult);
        }

        [Fact]
        public void DoneFromATargetProviderCompletesWithItsDevice()
        {
            var wizard = new Wizard();
            var target = new TargetStep { Device = new Device { UniqueId = "phone" } };
            wizard.Start(target);

            // Done from a target provider completes the wizard and carries that provider's device.
            wizard.Root.NotifyStatus(StepStatus.Done, target);
            Assert.Equal(StepsResult.Result.Complete, wizard.Navigation.Result.TheResult);
            Assert.Same(target.Device, wizard.Navigation.Result.TheDevice);
        }

        [Fact]
        public void ChangedCollapsesTheItemOfAStepThatTurnedInvisible()
        {
            var wizard = new Wizard();
            var first = new TrustThisComputerStep();
            var second = new TrustThisComputerStep();
            wizard.Start(first, second);

            second.IsStepVisible = false;
            // Changed on a step that has turned invisible collapses its stepper item.
            wizard.Root.NotifyStatus(StepStatus.Changed, second);
            Assert.True(wizard.Root.StepperViewModel.Steps[1].IsCollapsed);
        }
    }
}

using StepByStepViewModel.Steps;
using StepByStepViewModel.Steps.iOS;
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
            Assert.Null(wizard.Navigation.Result);

            wizard.Next();
            Assert.Equal(new[] { "reset" }, wizard.Extraction.Calls);
            Assert.True(wizard.Extraction.BackupEncryption);
            Assert.Equal(StepsResult.Result.Complete, wizard.Navigation.Result.TheResult);
        }
    }
}

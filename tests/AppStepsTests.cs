/*
 * xUnit tests of the app downgrade and decode steps, driven through a test wizard. Each test
 * builds setup and list steps with an app loader, moves through them with Next or the host's
 * commands, and checks which apps are listed, which steps are visible and what ends up in the
 * extraction choices. The prescan tests change a prescan's apps and flags and then call Change to
 * update the list.
 */
using System.Collections.Generic;
using System.Linq;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Steps;
using StepByStepViewModel.StepSelections.Enums;
using Xry8;
using Xunit;

namespace Xry.UI.Tests
{
    public class AppStepsTests
    {
        /// <summary>
        /// The order in which the tests expect the loader's apps to be listed.
        /// </summary>
        static readonly string[] AllApps = { "Chat", "Maps", "Mail", "Notes" };

        static string[] Shown(AppListSelectionStep step) => step.Multi.SelectableItems.Select(x => x.Name).ToArray();

        /// <summary>
        /// A prescan that is still running, with the given package names as its installed apps;
        /// IsCompleted stays false until a test sets it.
        /// </summary>
        static PreScan Scanning(params string[] installed) =>
            new PreScan { IsActiveOrCompleted = true, Model = new PreScanModel { Apps = installed.ToList() } };

        /// <summary>
        /// Starts the wizard on the downgrade setup step; the tests expect its info step and then
        /// the list to follow.
        /// </summary>
        static (Wizard wizard, AppsDowngradeSelectStep list, AppsDowngradeSetupStep setup) Downgrade(UserSelection selection)
        {
            var wizard = new Wizard();
            var list = new AppsDowngradeSelectStep(wizard.Root, new AppLoader(), null);
            var setup = new AppsDowngradeSetupStep(wizard.Root, list, selection, true);
            wizard.Start(setup);
            return (wizard, list, setup);
        }

        [Fact]
        public void DowngradeSomeWalksTheInfoAndTheListAndHandsOverTheTickedApps()
        {
            var (wizard, list, setup) = Downgrade(UserSelection.Some);

            wizard.Next();
            Assert.Same(setup.DowngradeInfo, wizard.Root.CurrentStep);
            wizard.Next();
            Assert.Same(list, wizard.Root.CurrentStep);
            Assert.Equal(AllApps, Shown(list));

            // Ticking items 0 and 2 hands over Chat and Mail, in list order, and leaving the last
            // step completes the navigation.
            list.Multi.SelectableItems[0].Selected = true;
            list.Multi.SelectableItems[2].Selected = true;
            wizard.Next();
            Assert.Equal(new[] { "Chat", "Mail" }, wizard.Extraction.AppsToDowngrade);
            Assert.Equal(StepsResult.Result.Complete, wizard.Navigation.Result.TheResult);
        }

        [Fact]
        public void DoNotDowngradeGoesBackToTheSetupAndHandsOverNoApps()
        {
            var (wizard, _, setup) = Downgrade(UserSelection.Some);
            wizard.Next();

            // Abort on the info step acts as Do not downgrade: it returns to the setup step,
            // switches the choice to None and hides the info step.
            wizard.Root.NavigationHost.AbortCommand.Execute(null);
            Assert.Same(setup, wizard.Root.CurrentStep);
            Assert.Equal(UserSelection.None, setup.Selection);
            Assert.False(setup.DowngradeInfo.IsStepVisible);

            wizard.Next();
            // The choice None still hands over a list, only an empty one.
            Assert.Empty(wizard.Extraction.AppsToDowngrade);
        }

        [Fact]
        public void TheSetupChoiceDecidesWhichChildStepsShow()
        {
            var wizard = new Wizard();
            var downgradeList = new AppsDowngradeSelectStep(wizard.Root, new AppLoader(), null);
            var downgrade = new AppsDowngradeSetupStep(wizard.Root, downgradeList, UserSelection.Some, true);
            var decodeList = new AppsDecodeSelectionStep(wizard.Root, new AppLoader(), false, null);
            var decode = new AppsDecodeSetupStep(wizard.Root, decodeList, UserSelection.Some, true);
            wizard.Start(downgrade, decode);
            Assert.True(downgrade.DowngradeInfo.IsStepVisible);
            Assert.True(downgradeList.IsStepVisible);
            Assert.True(decodeList.IsStepVisible);

            // All hides both lists because every app is taken, while the downgrade info still
            // shows; None then hides the info step as well.
            downgrade.Selection = UserSelection.All;
            decode.Selection = UserSelection.All;
            Assert.True(downgrade.DowngradeInfo.IsStepVisible);
            Assert.False(downgradeList.IsStepVisible);
            Assert.False(decodeList.IsStepVisible);

            downgrade.Selection = UserSelection.None;
            Assert.False(downgrade.DowngradeInfo.IsStepVisible);
            Assert.False(downgradeList.IsStepVisible);

            // Built with false as its last argument, the setup hides its first child step even
            // with Some.
            var hidden = new AppsDecodeSetupStep(wizard.Root, new AppsDecodeSelectionStep(wizard.Root, new AppLoader(), false, null), UserSelection.Some, false);
            Assert.False(hidden.Children[0].IsStepVisible);
        }

        [Fact]
        public void DecodeListsDeletedSqlDataFirstOnlyWithTheLicence()
        {
            var wizard = new Wizard();
            var licensed = new AppsDecodeSelectionStep(wizard.Root, new AppLoader(), true, null);
            wizard.Start(new AppsDecodeSetupStep(wizard.Root, licensed, UserSelection.Some, true));

            // With the licence flag true, Deleted SQL Data leads the list, so items 0 and 3 give
            // Deleted SQL Data and Mail.
            wizard.Next();
            Assert.Equal(new[] { "Deleted SQL Data" }.Concat(AllApps), Shown(licensed));
            licensed.Multi.SelectableItems[0].Selected = true;
            licensed.Multi.SelectableItems[3].Selected = true;
            wizard.Next();
            Assert.Equal(new[] { "Deleted SQL Data", "Mail" }, wizard.Extraction.AppsToDecode);

            var all = new Wizard();
            all.Start(new AppsDecodeSetupStep(all.Root, new AppsDecodeSelectionStep(all.Root, new AppLoader(), true, null), UserSelection.All, true));
            all.Next();
            // With All, every app including Deleted SQL Data is handed over without the list being
            // shown.
            Assert.Equal(new[] { "Deleted SQL Data" }.Concat(AllApps), all.Extraction.AppsToDecode);
            Assert.Equal(StepsResult.Result.Complete, all.Navigation.Result.TheResult);

            // Without the licence the list holds just the loader's apps.
            var unlicensed = new AppsDecodeSelectionStep(wizard.Root, new AppLoader(), false, null) { IsStepVisible = true };
            new Wizard().Start(unlicensed);
            Assert.Equal(AllApps, Shown(unlicensed));
        }

        [Fact]
        public void ThePreScanShowsTheInstalledAppsAndUninstalledAppsStandsForTheRest()
        {
            var wizard = new Wizard();
            var preScan = Scanning("com.chat", "com.maps.data");
            var list = new AppsDecodeSelectionStep(wizard.Root, new AppLoader(), false, preScan);
            wizard.Start(new AppsDecodeSetupStep(wizard.Root, list, UserSelection.Some, true));
            wizard.Next();
            // Only the installed Chat and Maps show, after an Uninstalled apps item, and Next
            // stays hidden while the prescan runs.
            Assert.Equal(new[] { "Uninstalled apps", "Chat", "Maps" }, Shown(list));
            Assert.True(list.IsPreScanning);
            Assert.False(list.ShowNext);

            preScan.Model.Apps.Add("com.mail");
            preScan.IsCompleted = true;
            // Once Mail is found and the prescan completes, Change adds Mail and turns Next back
            // on.
            preScan.Change();
            Assert.Equal(new[] { "Uninstalled apps", "Chat", "Maps", "Mail" }, Shown(list));
            Assert.False(list.IsPreScanning);
            Assert.True(list.ShowNext);

            list.Multi.SelectableItems[0].Selected = true;
            list.Multi.SelectableItems[1].Selected = true;
            wizard.Next();
            // Ticking Uninstalled apps and Chat hands over Chat plus Notes, the one app the
            // prescan did not find; the item's own name is not handed over.
            Assert.Equal(new[] { "Chat", "Notes" }, wizard.Extraction.AppsToDecode);
        }

        [Fact]
        public void AFinishedPreScanWithoutAModelShowsEveryApp()
        {
            // A completed prescan without a model falls back to listing every app.
            var list = new AppsDecodeSelectionStep(new Wizard().Root, new AppLoader(), false, new PreScan { IsActiveOrCompleted = true, IsCompleted = true });
            list.OnEntered();
            Assert.Equal(AllApps, Shown(list));
            Assert.True(list.ShowNext);
        }

        [Fact]
        public void TheDowngradeListHasNoUninstalledAppsItem()
        {
            var list = new AppsDowngradeSelectStep(new Wizard().Root, new AppLoader(), Scanning("com.mail"));
            list.OnEntered();
            // The downgrade list shows only installed apps and no Uninstalled apps item.
            Assert.Equal(new[] { "Mail" }, Shown(list));
        }

        [Fact]
        public void ThePreScanUpdatesTheListOnlyWhileItsStepIsCurrent()
        {
            var wizard = new Wizard();
            var preScan = Scanning("com.chat");
            var list = new AppsDowngradeSelectStep(wizard.Root, new AppLoader(), preScan) { IsStepVisible = true };
            wizard.Start(list, new TrustThisComputerStep());
            wizard.Next();

            // After Next has moved on to the trust step, a prescan change no longer alters the
            // list.
            preScan.Model.Apps.Add("com.mail");
            preScan.Change();
            Assert.Equal(new[] { "Chat" }, Shown(list));
        }

        [Fact]
        public void SelectAllSelectsWhatIsShownAndWhatShowsLater()
        {
            var preScan = Scanning("com.chat");
            var list = new AppsDowngradeSelectStep(new Wizard().Root, new AppLoader(), preScan);
            list.OnEntered();

            // Select all also ticks items that the prescan adds later, so both Chat and Mail end
            // up selected.
            list.Multi.SelectAll = true;
            preScan.Model.Apps.Add("com.mail");
            preScan.Change();
            Assert.All(list.Multi.SelectableItems, x => Assert.True(x.Selected));
            Assert.Equal(2, list.Multi.SelectableItems.Count);
        }

        [Fact]
        public void AChangedDeviceResetsTheList()
        {
            var wizard = new Wizard();
            var list = new AppsDecodeSelectionStep(wizard.Root, new AppLoader(), false, Scanning("com.chat")) { IsStepVisible = true };
            wizard.Start(list);

            // A ConnectedDeviceChanged status empties the list and disables Select all.
            wizard.Root.NotifyStatus(StepStatus.ConnectedDeviceChanged, null);
            Assert.Empty(list.Multi.SelectableItems);
            Assert.True(list.HasNoApps);
            Assert.False(list.Multi.IsSelectAllEnabled);
        }
    }
}

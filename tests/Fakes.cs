/*
 * Test doubles for the services that StepByStepRootViewModel calls, each recording what the root
 * hands it so tests can assert on it afterwards. Wizard wires Navigation, ExtractionInfo and
 * Factory into a real root view model. Start must run before Next, because the root builds its
 * pages from the factory's step list when InitModels runs. The other classes let tests supply a
 * connected device, a step that provides a target, a message box with a preset answer, a prescan
 * service whose state change is raised by hand, and a fixed list of apps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.DeviceExtraction.Interfaces;
using Shared.Interfaces;
using Shared.Interfaces.DeviceConnection;
using Shared.Interfaces.Dialogs;
using StepByStepViewModel.Models;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Steps;
using StepByStepViewModel.Steps.Connection;

namespace Xry.UI.Tests
{
    class Navigation : StepByStepRootViewModel.IAppNavigationService
    {
        /// <summary>
        /// Back invokes this event without a null check, so it throws NullReferenceException if
        /// nothing has subscribed.
        /// </summary>
        public event StepByStepRootViewModel.BackEvent CurrentStepBack;
        public readonly List<IXryPage> Entered = new List<IXryPage>();
        /// <summary>
        /// Stays null until the root reports completion, so tests use null to mean the wizard has
        /// not finished.
        /// </summary>
        public StepsResult Result;

        /// <summary>
        /// Each page the root enters is appended in order, so repeated entries show up as
        /// duplicates.
        /// </summary>
        public void OnPageEntered(IXryPage page) => Entered.Add(page);
        public void OnStepsCompleted(StepsResult result) => Result = result;
        public bool Back() => CurrentStepBack();
    }

    class ExtractionInfo : IExtractionInfoService
    {
        public readonly List<string> Calls = new List<string>();
        public List<string> AppsToDowngrade;
        public List<string> AppsToDecode;
        public bool? BackupEncryption;
        public List<string>[] PythonScripts;
        public Guid PythonDevice;

        public InfoModel CurrentDeviceProfile { get; } = new InfoModel();
        public void ResetExtractionInfo() => Calls.Add("reset");
        public void SetAppsToDowngrade(List<string> appNames) => AppsToDowngrade = appNames;
        public void SetAppsToDecode(List<string> appNames) => AppsToDecode = appNames;
        public void SetBackupEncryption(bool useEncryption) => BackupEncryption = useEncryption;

        public void SetPythonScripts(List<string> legacyPaths, List<string> paths, Guid deviceGuid, List<string> legacyDescriptions, List<string> descriptions)
        {
            // The array order is not the parameter order: legacy paths, paths, legacy
            // descriptions, then descriptions. Tests read scripts[0] to scripts[3] in this order.
            PythonScripts = new[] { legacyPaths, paths, legacyDescriptions, descriptions };
            PythonDevice = deviceGuid;
        }
    }

    class Factory : IStepRootFactory
    {
        public List<IStep> Steps;
        public DeviceConnectionController Controller { get; set; }
        /// <summary>
        /// Returns the stored list itself, which is null until Wizard.Start sets it.
        /// </summary>
        public List<IStep> CreateSteps() => Steps;
    }

    // The caller's part: the root view model with its services, started on the given steps.
    class Wizard
    {
        public readonly Navigation Navigation = new Navigation();
        public readonly ExtractionInfo Extraction = new ExtractionInfo();
        readonly Factory _factory = new Factory();
        public readonly StepByStepRootViewModel Root;

        public Wizard()
        {
            // The three null arguments are services that the steps used in these tests never need.
            Root = new StepByStepRootViewModel(Navigation, _factory, null, Extraction, null, null);
        }

        public void Start(params IStep[] steps)
        {
            // The steps are stored before InitModels so that the factory's CreateSteps returns
            // them when the root initializes.
            _factory.Steps = steps.ToList();
            Root.InitModels();
        }

        /// <summary>
        /// Runs the navigation host's next command with no parameter, as a click on Next would.
        /// </summary>
        public void Next() => Root.NavigationHost.NextCommand.Execute(null);
    }

    class Device : IConnectedDevice
    {
        public string UniqueId { get; set; }
        public string LocationId { get; set; }
        public List<Xry8.DeviceProfile> MatchingProfiles { get; set; } = new List<Xry8.DeviceProfile>();
        public DateTime ConnectDateTime { get; set; }
        public bool IsUsbDebuggingActive { get; set; }
        /// <summary>
        /// Equality compares UniqueId only, so two devices with the same id but different locations
        /// are equal. A null argument throws.
        /// </summary>
        public bool Equals(IConnectedDevice other) => UniqueId == other.UniqueId;
    }

    // A step that knows the target device, as the connection step does for the wizard.
    class TargetStep : Step, ITargetProvider
    {
        public IConnectedDevice Device;
        /// <summary>
        /// Visible from construction, so the root treats it as a page without further setup.
        /// </summary>
        public TargetStep() { IsStepVisible = true; }
        public IConnectedDevice GetTarget() => Device;
    }

    class MessageBoxes : IShowMessageBoxService
    {
        public bool Answer;
        public int Shown;
        public int Closed;
        /// <summary>
        /// Counts each prompt and returns the preset Answer, which is false unless a test sets it.
        /// </summary>
        public bool ShowOkCancelMessage(string message, string header) { Shown++; return Answer; }
        public void CloseOpenMessageBoxIfAny() => Closed++;
    }

    class ExtractionInitializer : IExtractionInitializer
    {
        public readonly List<Guid> Profiles = new List<Guid>();
        public string GetSelectedDeviceModel() => null;
        public void InitializeDeviceExtraction(string uniqueId, bool restart) { }
        public void ResetDeviceSelection() { }
        /// <summary>
        /// Records every profile guid in call order, including repeats.
        /// </summary>
        public void SetCurrentDeviceInfo(Guid profileGuid) => Profiles.Add(profileGuid);
    }

    class PreScan : Xry8.IPreScanService
    {
        public event EventHandler StateChanged;
        public bool IsActiveOrCompleted { get; set; }
        public bool IsCompleted { get; set; }
        public Xry8.PreScanModel Model { get; set; }
        /// <summary>
        /// Raises StateChanged by hand, and only when something has subscribed.
        /// </summary>
        public void Change() => StateChanged?.Invoke(this, EventArgs.Empty);
    }

    class AppLoader : ISelectableItemLoader<ItemModel>
    {
        /// <summary>
        /// Builds a new list on each call. Maps carries two package names and Notes carries a null
        /// package list, so loaders meet both of those cases.
        /// </summary>
        public List<ItemModel> GetItems() => new List<ItemModel>
        {
            new ItemModel("Chat", new[] { "com.chat" }, null),
            new ItemModel("Maps", new[] { "com.maps", "com.maps.data" }, null),
            new ItemModel("Mail", new[] { "com.mail" }, null),
            new ItemModel("Notes", null, null),
        };
    }
}

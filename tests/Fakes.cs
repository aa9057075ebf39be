using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Interfaces;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Steps;
using StepByStepViewModel.Steps.Connection;

namespace Xry.UI.Tests
{
    class Navigation : StepByStepRootViewModel.IAppNavigationService
    {
        public event StepByStepRootViewModel.BackEvent CurrentStepBack;
        public readonly List<IXryPage> Entered = new List<IXryPage>();
        public StepsResult Result;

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
            PythonScripts = new[] { legacyPaths, paths, legacyDescriptions, descriptions };
            PythonDevice = deviceGuid;
        }
    }

    class Factory : IStepRootFactory
    {
        public List<IStep> Steps;
        public DeviceConnectionController Controller { get; set; }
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
            Root = new StepByStepRootViewModel(Navigation, _factory, null, Extraction, null, null);
        }

        public void Start(params IStep[] steps)
        {
            _factory.Steps = steps.ToList();
            Root.InitModels();
        }

        public void Next() => Root.NavigationHost.NextCommand.Execute(null);
    }
}

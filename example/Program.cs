/*
 * Drives a step-by-step wizard from the console, with this class serving as the root's navigation
 * service, extraction-info service, step factory and app item loader. Run builds the root,
 * initialises it, then presses Next repeatedly until OnStepsCompleted stores a result. The steps
 * come from CreateSteps, and the settings they report arrive through the Set methods, which only
 * print them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Interfaces;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using StepByStepViewModel.Steps;
using StepByStepViewModel.Steps.Connection;
using StepByStepViewModel.Steps.iOS;
using StepByStepViewModel.StepSelections.Enums;

// The caller's part: hands the wizard its services and steps, walks it with Next and prints what reached it.
// Usage: Xry.UI.Example.exe [--encrypt-backups] [app name ...]
class Program : StepByStepRootViewModel.IAppNavigationService, IExtractionInfoService, IStepRootFactory, ISelectableItemLoader<ItemModel>
{
    readonly List<string> _apps;
    readonly bool _encryptBackups;
    StepByStepRootViewModel _root;
    StepsResult _result;

    Program(string[] args)
    {
        _encryptBackups = args.Contains("--encrypt-backups");
        // Any argument starting with "--" is a flag and is left out of the app list; with args
        // "--encrypt-backups Safari" the flag is true and the list holds just "Safari".
        _apps = args.Where(x => !x.StartsWith("--")).ToList();
    }

    static void Main(string[] args)
    {
        new Program(args).Run();
    }

    void Run()
    {
        _root = new StepByStepRootViewModel(this, this, null, this, null, null);
        _root.InitModels();
        // _result is assigned only in OnStepsCompleted, so the loop ends once a Next call makes
        // the root report completion.
        while (_result == null)
        {
            _root.NavigationHost.NextCommand.Execute(null);
        }
        Console.WriteLine("Result: " + _result.TheResult);
    }

    public List<IStep> CreateSteps()
    {
        var decodeList = new AppsDecodeSelectionStep(_root, this, false, null) { Name = "Apps to Decode" };
        // The setup step starts with all apps selected when any app name was given, otherwise with
        // none.
        return new List<IStep>
        {
            new TrustThisComputerStep(),
            new AppsDecodeSetupStep(_root, decodeList, _apps.Count > 0 ? UserSelection.All : UserSelection.None, true) { Name = "App Decoding Setup" },
            new BackupEncryptionStep(_encryptBackups),
        };
    }

    /// <summary>
    /// Each name gets one identifier, so "Safari" becomes an item with "com.safari".
    /// </summary>
    public List<ItemModel> GetItems() => _apps.Select(x => new ItemModel(x, new[] { "com." + x.ToLowerInvariant() }, null)).ToList();

    public DeviceConnectionController Controller { get; set; }
    public event StepByStepRootViewModel.BackEvent CurrentStepBack;
    /// <summary>
    /// Every entered page must be an IStep, or the cast throws.
    /// </summary>
    public void OnPageEntered(IXryPage page) => Console.WriteLine("Step: " + ((IStep)page).Name);
    public void OnStepsCompleted(StepsResult result) => _result = result;

    public InfoModel CurrentDeviceProfile { get; } = new InfoModel();
    public void ResetExtractionInfo() => Console.WriteLine("Extraction settings reset");
    public void SetAppsToDowngrade(List<string> appNames) => Console.WriteLine("Apps to downgrade: " + string.Join(", ", appNames));
    public void SetAppsToDecode(List<string> appNames) => Console.WriteLine("Apps to decode: " + string.Join(", ", appNames));
    public void SetBackupEncryption(bool useEncryption) => Console.WriteLine("Encrypt iOS backups: " + useEncryption);
    public void SetPythonScripts(List<string> legacyPaths, List<string> paths, Guid deviceGuid, List<string> legacyDescriptions, List<string> descriptions)
        => Console.WriteLine("Python scripts: " + string.Join(", ", legacyPaths.Concat(paths)));
}

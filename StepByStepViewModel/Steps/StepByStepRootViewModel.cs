/*
 * Runs a multi-step wizard. InitModels gets a tree of steps from the factory, flattens it
 * depth-first and builds one stepper item per entry, so both lists share indexes. CurrentPageIndex
 * and CurrentStep track the position in that flat list. Moves go through SetActivePage, whose
 * CurrentStep setter runs the exit and enter hooks and informs the navigation service. Steps
 * report back through NotifyStatus, and when no visible step follows, OnNext copies their choices
 * into the extraction service and hands a StepsResult to the navigation service.
 */
using Soltatec.Translation;
using Shared.Commands;
using Shared.Common;
using Shared.Interfaces;
using Shared.Interfaces.DeviceConnection;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Stepper;
using StepByStepViewModel.Stepper.Parts;
using StepByStepViewModel.StepSelections.Enums;
using StepByStepViewModel.Steps.Connection;
using StepByStepViewModel.Steps.iOS;
using StepByStepViewModel.Steps.Python;
using System;
using System.Collections.Generic;
using System.Linq;
using Xry8;

namespace StepByStepViewModel.Steps
{
    public class StepByStepRootViewModel : PropertyNotifier, IStepMediator, INavigationHost
    {

        public interface IAppNavigationService : IPageService
        {
            event BackEvent CurrentStepBack;
            void OnStepsCompleted(StepsResult result);
        }

        /// <summary>
        /// Returns true when this view model handled the back request, and false to leave it to the
        /// caller, as on the first visible step.
        /// </summary>
        public delegate bool BackEvent();

        private readonly IAppNavigationService _appNavigation;

        public IExtractionInfoService ExtractionService { get; }

        public IDeviceConnectionService ConnectionService { get; }

        private readonly IInfoService _infoService;
        private IStep _currentStep;

        /// <summary>
        /// Index into the flattened Steps list, not into Pages, and so also into
        /// StepperViewModel.Steps.
        /// </summary>
        private int _currentPageIndex;


        private IStepRootFactory _factory;

        private INavigationHost _navigationHost;
        /// <summary>
        /// Object whose Next, Back and Abort commands the view shows: the current step when it
        /// implements INavigationHost, otherwise this root.
        /// </summary>
        public INavigationHost NavigationHost
        {
            get => _navigationHost;
            set { _navigationHost = value; OnPropertyChanged(nameof(NavigationHost)); }
        }


        /// <summary>
        /// Read once from the extraction service at construction and never updated afterwards.
        /// </summary>
        public InfoModel SelectedDevice { get; private set; }

        public StepperViewModel StepperViewModel { get; set; }

        public StepByStepRootViewModel(IAppNavigationService navigationService,
            IStepRootFactory factory,
            IInfoService infoService,
            IExtractionInfoService extractionService,
            IDeviceConnectionService connectionService,
            ILoggerService logger)
        {
            _appNavigation = navigationService;
            _infoService = infoService;
            ExtractionService = extractionService;
            ConnectionService = connectionService;
            NextCommand = new NamedCommand(LocalizedStrings.Identification_Next, OnNext);
            AbortCommand = null;

            // From here on, each CurrentStepBack raised by the host is answered by
            // OnNavigationBack.
            navigationService.CurrentStepBack += OnNavigationBack;
            _factory = factory;
            SelectedDevice = ExtractionService.CurrentDeviceProfile;

            NavigationHost = this;
            ShowNext = true;
        }

        /// <summary>
        /// Must run before any navigation. The order matters: Steps must exist before the stepper
        /// is built from it, and the stepper must exist before its first item is marked and
        /// UpdateStepper writes into it.
        /// </summary>
        public void InitModels()
        {
            //gets data to show the pages with 
            Pages = new System.Collections.ObjectModel.ObservableCollection<IStep>(_factory.CreateSteps());
            // May be null; the enter and exit hooks check it before use.
            StepController = _factory.Controller;

            Steps = CreateFlatListOfSteps();
            StepperViewModel = CreateStepperWithSteps(Steps);
            SetCurrentPageToFirstActiveStep();
            UpdateStepper();
            SetActivePage(CurrentPageIndex);
        }

        /// <summary>
        /// Resumes at the first visible step that is not completed. For example, with three visible
        /// steps of which 0 and 1 are complete, it picks index 2. When every visible step is
        /// complete, it falls back to the last visible step and reports it as completed. That runs
        /// OnNext, which finds no visible successor and finishes the wizard at once.
        /// </summary>
        private void SetCurrentPageToFirstActiveStep()
        {
            CurrentPageIndex = Steps.FindIndex(x => x.IsStepVisible && !x.IsCompleted());
            if (CurrentPageIndex == -1)//did not find first incomplete step
            {
                CurrentPageIndex = Steps.IndexOf(Steps.Where(x => x.IsStepVisible).LastOrDefault());
                NotifyStatus(StepStatus.Completed, CurrentStep);
            }

            // Expects at least one visible step, since this index is used directly.
            var firstStepIndex = Steps.FindIndex(x => x.IsStepVisible);
            StepperViewModel.Steps[firstStepIndex].IsFirst = true;
        }

        /// <summary>
        /// Hidden steps collapse, the item at CurrentPageIndex is selected, and items at or before
        /// it count as completed. For example, with CurrentPageIndex 2, items 0 to 2 are completed
        /// and items 3 onward are not, so they can't be clicked until reached again.
        /// </summary>
        private void UpdateStepper()
        {
            if (Steps == null)
            {
                return;
            }

            foreach (var item in Steps.Select((x, i) => new { Val = x, Index = i }))
            {
                var progressBarStepItem = StepperViewModel.Steps[item.Index];
                progressBarStepItem.IsCollapsed = !item.Val.IsStepVisible;
                progressBarStepItem.IsSelected = CurrentPageIndex == item.Index;
                progressBarStepItem.IsCompleted = item.Index <= CurrentPageIndex;
                if (item.Index > CurrentPageIndex)
                {
                    progressBarStepItem.IsCompleted = false;
                }
            }
        }

        private StepperViewModel CreateStepperWithSteps(IList<IStep> steps)
        {
            // One command serves every item. It finds the clicked item by position, so items must
            // stay in the same order as Steps.
            var selectedCommand = new RelayCommand(o =>
            {
                var index = StepperViewModel.Steps.IndexOf(o as StepItemViewModel);
                // Only completed items navigate, which limits clicks to steps already reached.
                if (o is StepItemViewModel progressStep && !progressStep.IsCompleted) { return; }
                if (index >= 0)
                {
                    SetActivePage(index);
                }
            });


            var stepper = new StepperViewModel();
            stepper.Steps.Clear();
            foreach (var step in steps)
            {
                stepper.Steps.Add(new StepItemViewModel(stepper.Steps)
                {
                    Name = step.Name,
                    IsNotCompleted = true,
                    SelectedCommand = selectedCommand,
                });
            }

            return stepper;
        }



        private void CompleteCurrentPage(int index)
        {
            StepperViewModel.Steps[index].IsCompleted = true;
        }

        private void InCompleteCurrentPage(int index)
        {
            StepperViewModel.Steps[index].IsCompleted = false;
        }

        /// <summary>
        /// Pre-order flattening. For example, pages A (with child B, which has child C) and D give
        /// A, B, C, D.
        /// </summary>
        public List<IStep> CreateFlatListOfSteps()
        {
            var steps = new List<IStep>();
            foreach (IStep parentStep in Pages)
            {
                steps.Add(parentStep);
                steps.AddRange(AllSteps(parentStep));
            }
            return steps;
        }

        /// <summary>
        /// Indexes at or past the end are ignored. The entered item is marked completed so it stays
        /// clickable, until UpdateStepper recomputes completion.
        /// </summary>
        public void SetActivePage(int index)
        {
            if (Steps.Count <= index) { return; }

            var selectedStep = StepperViewModel.Steps.FirstOrDefault(x => x.IsSelected);
            if (selectedStep != null)
            {
                selectedStep.IsSelected = false;
            }
            // The index is set first, so it already points at the new step when the CurrentStep
            // setter runs the hooks.
            CurrentPageIndex = index;
            CurrentStep = Steps[CurrentPageIndex];
            StepperViewModel.Steps[index].IsSelected = true;
            StepperViewModel.Steps[index].IsCompleted = true;
        }

        public System.Collections.ObjectModel.ObservableCollection<IStep> Pages { get; set; }
        public DeviceConnectionController StepController { get; private set; }

        /// <summary>
        /// Includes hidden steps; its indexes match StepperViewModel.Steps.
        /// </summary>
        List<IStep> Steps { get; set; }

        public int CurrentPageIndex
        {
            get => _currentPageIndex;
            set { _currentPageIndex = value; OnPropertyChanged(nameof(CurrentPageIndex)); }
        }

        public NamedCommand NextCommand { get; set; }
        public NamedCommand BackCommand { get; set; }
        public NamedCommand AbortCommand { get; set; }

        public IStep CurrentStep
        {
            get { return _currentStep; }
            // _currentStep is replaced before the old step's exit hook runs, so during OnExitStep
            // CurrentStep already returns the new step. The first assignment has no previous step
            // and skips the exit hook.
            set
            {
                var lastStep = _currentStep;
                _currentStep = value;
                if (lastStep != null)
                {
                    OnExitStep(lastStep);
                }

                OnEnterStep(value);
                _appNavigation.OnPageEntered(value);
                OnPropertyChanged(nameof(CurrentStep));
            }
        }
        public bool ShowNext { get; set; }

        #region Lifecycle events

        /// <summary>
        /// A step that hosts its own commands takes over Next and Back while it is shown.
        /// </summary>
        private void OnEnterStep(IStep step)
        {
            if (step is INavigationHost host)
            {
                NavigationHost = host;
            }
            else
            {
                NavigationHost = this;
            }

            step.OnEntered();
            StepController?.OnEnter(step); //to allow device controller to use disconnect based on device requirements
        }

        private void OnExitStep(IStep step)
        {
            step.OnExitted();
            StepController?.OnExit(step); //to allow device controller to use disconnect based on device requirements
        }

        #endregion

        #region Navigation command
        /// <summary>
        /// A step with its own back command handles back itself. Otherwise the view model moves to
        /// the previous visible step, or returns false when there is none.
        /// </summary>
        private bool OnNavigationBack()
        {
            if (CurrentStep is INavigationHost host && host.BackCommand != null)
            {
                host.BackCommand.Execute(null);
                return true;
            }

            var index = PreviousActiveStepIndex();
            if (index < 0) { return false; }

            SetActivePage(index);
            return true;
        }
        #endregion

        #region Calculate Step visibility conditions
        private List<IStep> AllSteps(IStep step)
        {
            var steps = new List<IStep>();
            foreach (var childStep in step.Children)
            {
                steps.Add(childStep);
                steps.AddRange(AllSteps(childStep));
            }

            return steps;
        }
        #endregion

        /// <summary>
        /// With no visible step after the current one, extraction settings are reset and rebuilt
        /// from the steps' selections, and a Complete result goes to the navigation service.
        /// Otherwise the wizard moves on.
        /// </summary>
        private void OnNext(object obj)
        {
            var nextIndex = NextActiveStepIndex();
            var result = new StepsResult();
            if (nextIndex == -1)
            {
                ExtractionService.ResetExtractionInfo();
                // Every step in the flat list is read, hidden ones included; only the encryption
                // case checks visibility.
                foreach (var step in Steps)
                {
                    switch (step)
                    {
                        case AppsDowngradeSelectStep downgradeStep:
                            ExtractionService.SetAppsToDowngrade(downgradeStep.GetSelectedAppNames());
                            break;
                        case AppsDecodeSelectionStep decodeStep:
                            ExtractionService.SetAppsToDecode(decodeStep.GetSelectedAppNames());
                            break;
                        case BackupEncryptionStep b:
                            // A hidden encryption step always yields false.
                            var useEncryption = b.IsStepVisible &&
                                                b.Model.EncryptionBackupOption ==
                                                EncryptionBackupOption.EnableBackupEncryption;
                            ExtractionService.SetBackupEncryption(useEncryption);
                            break;

                        case PythonScriptOrderStep s:
                            // Paths and descriptions are split by IsLegacy into lists that keep
                            // collection order, so entry n of each path list matches entry n of
                            // its description list.
                            var legacyList = s.Model.ScriptCollection.Where(x => x.IsLegacy == true).Select(x => x.Path).ToList();
                            var pathList = s.Model.ScriptCollection.Where(x => x.IsLegacy == false).Select(x => x.Path).ToList();
                            var legacyDescList = s.Model.ScriptCollection.Where(x => x.IsLegacy == true).Select(x => x.Description).ToList();
                            var pathDescList = s.Model.ScriptCollection.Where(x => x.IsLegacy == false).Select(x => x.Description).ToList();
                            ExtractionService.SetPythonScripts(legacyList, pathList, s.SelectedDeviceGuid, legacyDescList, pathDescList);
                            break;
                        
                        case ConnectDeviceStep connectDeviceStep:
                            // If several connection steps exist, the last one in list order
                            // supplies the device.
                            result.TheDevice = connectDeviceStep.CurrentDevice;
                            break;
                    }
                }
                result.TheResult = StepsResult.Result.Complete;
                _appNavigation.OnStepsCompleted(result);

            }
            else
            {
                // Jump to next
                SetActivePage(nextIndex);
            }
        }


        /// <summary>
        /// For example, with visibility [yes, no, no, yes] and CurrentPageIndex 0, it skips index
        /// 0, passes the hidden 1 and 2, and returns 3. Returns -1 when no visible step follows.
        /// </summary>
        private int NextActiveStepIndex()
        {
            var nextStep = Steps.Select((x, i) => new { Val = x, Index = i })
                .Skip(CurrentPageIndex + 1)
                .SkipWhile(x => !x.Val.IsStepVisible)
                .FirstOrDefault();
            if (nextStep == null)
            {
                return -1;
            }

            return nextStep.Index;
        }

        /// <summary>
        /// For example, with visibility [yes, no, yes] and CurrentPageIndex 2, the visible indexes
        /// are [0, 2]. Position 1 minus 1 is 0, so it returns 0. On the first visible step, or when
        /// the current step is hidden, the result is negative.
        /// </summary>
        private int PreviousActiveStepIndex()
        {
            var backSteps = Steps.Select((x, i) => new { Val = x, Index = i })
                .Where(x => x.Val.IsStepVisible).ToList();
            var currentStepPos = backSteps.FindIndex(x => x.Index == CurrentPageIndex) - 1;
            if (currentStepPos < 0)
            {
                return currentStepPos;
            }

            return backSteps[currentStepPos].Index;
        }

        /// <summary>
        /// Completed advances only when the reporting step is current, so reports from other steps
        /// are ignored. NeedsAttention jumps to the given step, or, with null, to the first
        /// incomplete visible one.
        /// </summary>
        public void NotifyStatus(StepStatus status, IStep step)
        {
            switch (status)
            {
                case StepStatus.Aborted:
                    OnNavigationBack();
                    break;
                case StepStatus.Completed:
                    if (step == CurrentStep)
                    {
                        OnNext(null);
                    }
                    break;
                case StepStatus.NeedsAttention:
                    if (step != CurrentStep)
                    {
                        if (step == null)
                        {
                            SetCurrentPageToFirstActiveStep();
                            SetActivePage(CurrentPageIndex);
                        }
                        else
                        {
                            SetActivePage(Steps.IndexOf(step));
                        }
                    }
                    break;
                case StepStatus.Done:
                    // A profile mismatch ends the wizard with a SwitchProfile result. Other Done
                    // reports have no effect unless the step provides a target.
                    if (step is MismatchProfileStep mismatch)
                    {
                        _appNavigation.OnStepsCompleted(new StepsResult()
                        {
                            SwitchToProfile = mismatch.SelectedProfile.Guid.ToString(),
                            DeviceWithProfile = mismatch.DeviceWithProfiles.UniqueId,
                            TheResult = StepsResult.Result.SwitchProfile,
                        });
                    }
                    else if (step is ITargetProvider target)
                    {
                        _appNavigation.OnStepsCompleted(new StepsResult()
                        {
                            TheDevice = target.GetTarget(),
                            TheResult = StepsResult.Result.Complete
                        });
                    }
                    break;
                case StepStatus.ConnectedDeviceChanged:
                    foreach (var obs in Steps.OfType<ISimpleDeviceConnectionObserver>())
                    {
                        obs.OnConnectedDeviceChanged();
                    }
                    break;
            }
            // Runs after every status, so the stepper follows any visibility change the status
            // caused.
            UpdateStepper();

        }
    }
}

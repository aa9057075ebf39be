using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Shared.Common;
using Shared.Interfaces;
using Soltatec.Translation;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Stepper.Parts;

namespace StepByStepViewModel.Stepper
{
    public class StepperViewModel
    {
        public ObservableCollection<StepItemViewModel> Steps { get; set; } = new ObservableCollection<StepItemViewModel>();

        public StepperViewModel()
        {
            // dummy steps for development
            Steps.Add(new StepItemViewModel(Steps) { Name = "Turn on and unlock", IsCompleted = true });
            Steps.Add(new StepItemViewModel(Steps) { Name = "Connect", IsCompleted = true });
            Steps.Add(new StepItemViewModel(Steps) { Name = "Activate USB-debugging", IsSelected = true });
            Steps.Add(new StepItemViewModel(Steps) { Name = "App Downgrade Setup", IsNotCompleted = true });
            Steps.Add(new StepItemViewModel(Steps) { Name = "App Decoding Setup", IsNotCompleted = true });
            Steps.Add(new StepItemViewModel(Steps) { Name = "File Details", IsNotCompleted = true });
        }

        /// <summary>
        /// Rows are matched to steps by index; steps must not be longer than Steps, or the index
        /// lookup throws.
        /// </summary>
        public void UpdateStepperStatus(List<IStep> steps, int currentPageIndex)
        {
            // update list to display currently active step and success/fail for previously finished steps
            foreach ((IStep step, int i) in steps.Select((x, i) => (x, i)))
            {
                var observableStep = Steps[i];
                observableStep.IsCollapsed = !step.IsStepVisible;
                // Exactly one row is selected while currentPageIndex is within range, and none
                // otherwise.
                observableStep.IsSelected = currentPageIndex == i;
                observableStep.IsCompleted = step.IsCompleted();

                // If we go back in properties, all steps become completed, so steps after
                // the current one are marked as not completed
                if (i > currentPageIndex)
                {
                    // With currentPageIndex 2, rows 3 onward show as not completed even when their
                    // steps report completed.
                    observableStep.IsCompleted = false;
                }
            }
        }
    }
}

/*
 * Shows the loaded script entries as a selectable list and registers the given order step as its
 * child step.
 */
using Shared.Common;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;

namespace StepByStepViewModel.Steps.Python
{
    public class PythonScriptSelectStep : ListSelectionStep<PythonScriptModel>
    {
        private PythonScriptOrderStep _pythonScriptOrderStep;

        public PythonScriptSelectStep(IStepMediator progress, ISelectableItemLoader<PythonScriptModel> loader, PythonScriptOrderStep pythonScriptOrder) : base(progress, loader)
        {
            _pythonScriptOrderStep = pythonScriptOrder;

            Children.Add(_pythonScriptOrderStep);
        }
    }
}

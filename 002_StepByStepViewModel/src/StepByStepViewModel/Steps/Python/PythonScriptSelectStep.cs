using Shared.Common;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using StepByStepViewModel.Steps.AdvancedExtraction;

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

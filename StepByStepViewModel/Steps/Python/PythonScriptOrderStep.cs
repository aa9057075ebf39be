/*
 * Keeps the ordered list of selected scripts for a step that stays hidden until it is needed.
 * Entries call AddPythonScript or RemovePythonScript when their selection changes. Each call
 * rebuilds the list with legacy scripts first, then the others, and orders each group by saved
 * position when a saved order exists and by name otherwise. The rebuild then renumbers the
 * entries, sets their flags and notifies the mediator. Move calls swap an entry with its neighbour
 * and exchange their position-bound flags and numbers.
 */
using System;
using StepByStepViewModel.Interfaces;
using StepByStepViewModel.Models;
using Soltatec.Translation;
using Shared.Common;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using Shared.Commands;

namespace StepByStepViewModel.Steps.Python
{
    public class PythonScriptOrderStep : Step
    {
        public IStepMediator StepMediator { get; }

        public InformationModel Model { get; set; }

        /// <summary>
        /// This flag and the next one are set by the loader when a saved order exists; they switch
        /// the rebuild from name order to saved order for non-legacy and legacy scripts
        /// respectively.
        /// </summary>
        public bool SavedPythonScriptOrderExist { get; set; }

        public bool SavedLegacyPythonScriptOrderExist { get; set; }

        public Guid SelectedDeviceGuid { get; set; }

        public PythonScriptOrderStep(Guid selectedDeviceGuid, IStepMediator mediator)
        {
            IsUserEditable = true;
            Name = LocalizedStrings.Step_PythonOrder_Title;
            // Stays hidden until a rebuild finds at least two scripts.
            IsStepVisible = false;

            StepMediator = mediator;

            Model = new InformationModel
            {
                InformationHeader = LocalizedStrings.Step_PythonOrder_Title,
                InformationContent = LocalizedStrings.Step_PythonOrder_Info,
                ScriptCollection = new ObservableCollection<PythonScriptModel>()
            };

            SelectedDeviceGuid = selectedDeviceGuid;
        }

        public void MoveScriptUpInList(PythonScriptModel pythonScriptModel)
        {
            int modelIndex = Model.ScriptCollection.IndexOf(pythonScriptModel);

            if (modelIndex < 0)
                return;

            // Clamped at 0, so moving the first entry becomes a move onto itself and its state is
            // swapped with itself, leaving it unchanged.
            int upIndex = System.Math.Max(modelIndex - 1, 0);

            // The neighbour's flags and number are saved before the move because they describe the
            // position the moved entry is about to take.
            bool savedUpButtonEnabled = Model.ScriptCollection[upIndex].UpButtonEnabled;
            bool savedDownButtonEnabled = Model.ScriptCollection[upIndex].DownButtonEnabled;
            uint savedScriptOrderNumber = Model.ScriptCollection[upIndex].ScriptOrderNumber;
            bool savedSeparatorLineEnabled = Model.ScriptCollection[upIndex].SeparatorLineEnabled;

            // Moves do not change SavedOrderIndex, so the next Add or Remove rebuilds from saved
            // index and name and does not keep positions set by moves.
            Model.ScriptCollection.Move(modelIndex, upIndex);

            // After Move the neighbour sits at modelIndex and takes over the moved entry's old
            // flags and number. For A numbered 1 and B numbered 2, moving B up leaves B numbered 1
            // with Up disabled and A numbered 2 with Down disabled.
            Model.ScriptCollection[modelIndex].UpButtonEnabled = pythonScriptModel.UpButtonEnabled;
            Model.ScriptCollection[modelIndex].DownButtonEnabled = pythonScriptModel.DownButtonEnabled;
            Model.ScriptCollection[modelIndex].ScriptOrderNumber = pythonScriptModel.ScriptOrderNumber;
            Model.ScriptCollection[modelIndex].SeparatorLineEnabled = pythonScriptModel.SeparatorLineEnabled;

            pythonScriptModel.UpButtonEnabled = savedUpButtonEnabled;
            pythonScriptModel.DownButtonEnabled = savedDownButtonEnabled;
            pythonScriptModel.ScriptOrderNumber = savedScriptOrderNumber;
            pythonScriptModel.SeparatorLineEnabled = savedSeparatorLineEnabled;

        }

        public void MoveScriptDownInList(PythonScriptModel pythonScriptModel)
        {
            int modelIndex = Model.ScriptCollection.IndexOf(pythonScriptModel);

            if (modelIndex < 0)
                return;

            // Clamped at the last index, so the last entry swaps with itself and stays put.
            int downIndex = System.Math.Min(modelIndex + 1, Model.ScriptCollection.Count - 1);

            bool savedUpButtonEnabled = Model.ScriptCollection[downIndex].UpButtonEnabled;
            bool savedDownButtonEnabled = Model.ScriptCollection[downIndex].DownButtonEnabled;
            uint savedScriptOrderNumber = Model.ScriptCollection[downIndex].ScriptOrderNumber;
            bool savedSeparatorLineEnabled = Model.ScriptCollection[downIndex].SeparatorLineEnabled;

            // Same exchange as in the upward move: the neighbour now at modelIndex gets the moved
            // entry's old state.
            Model.ScriptCollection.Move(modelIndex, downIndex);

            Model.ScriptCollection[modelIndex].UpButtonEnabled = pythonScriptModel.UpButtonEnabled;
            Model.ScriptCollection[modelIndex].DownButtonEnabled = pythonScriptModel.DownButtonEnabled;
            Model.ScriptCollection[modelIndex].ScriptOrderNumber = pythonScriptModel.ScriptOrderNumber;
            Model.ScriptCollection[modelIndex].SeparatorLineEnabled = pythonScriptModel.SeparatorLineEnabled;

            pythonScriptModel.UpButtonEnabled = savedUpButtonEnabled;
            pythonScriptModel.DownButtonEnabled = savedDownButtonEnabled;
            pythonScriptModel.ScriptOrderNumber = savedScriptOrderNumber;
            pythonScriptModel.SeparatorLineEnabled = savedSeparatorLineEnabled;
        }

        public void AddPythonScript(PythonScriptModel pythonScriptModel)
        {
            // An entry that is already listed is ignored, so a repeated add neither duplicates it
            // nor triggers a rebuild.
            if (!Model.ScriptCollection.Contains(pythonScriptModel))
            {
                Model.ScriptCollection.Add(pythonScriptModel);
                UpdateListInfo();
            }
        }

        public void RemovePythonScript(PythonScriptModel pythonScriptModel)
        {
            if (Model.ScriptCollection.Contains(pythonScriptModel))
            {
                Model.ScriptCollection.Remove(pythonScriptModel);
                UpdateListInfo();
            }
        }

        private void UpdateListInfo()
        {
            List<PythonScriptModel> pythonScripts = new List<PythonScriptModel>();
            List<PythonScriptModel> legacyPythonScripts = new List<PythonScriptModel>();

            if (!SavedPythonScriptOrderExist)
            {
                pythonScripts = Model.ScriptCollection.Where(x => x.IsLegacy == false).OrderBy(x => x.Name).ToList();
            }
            else
            {
                // Entries with a saved position come first in saved order, and entries with -1
                // follow sorted by name.
                var savedPythonScripts = Model.ScriptCollection.Where(x => x.IsLegacy == false && x.SavedOrderIndex > -1).OrderBy(x => x.SavedOrderIndex).ToList();

                var notSavedPythonScripts = Model.ScriptCollection.Where(x => x.IsLegacy == false && x.SavedOrderIndex == -1).OrderBy(x => x.Name).ToList();

                pythonScripts = savedPythonScripts.Concat(notSavedPythonScripts).ToList();
            }

            if (!SavedLegacyPythonScriptOrderExist)
            {
                legacyPythonScripts = Model.ScriptCollection.Where(x => x.IsLegacy == true).OrderBy(x => x.Name).ToList();
            }
            else
            {
                var savedPythonScripts = Model.ScriptCollection.Where(x => x.IsLegacy == true && x.SavedOrderIndex > -1).OrderBy(x => x.SavedOrderIndex).ToList();

                var notSavedPythonScripts = Model.ScriptCollection.Where(x => x.IsLegacy == true && x.SavedOrderIndex == -1).OrderBy(x => x.Name).ToList();

                legacyPythonScripts = savedPythonScripts.Concat(notSavedPythonScripts).ToList();
            }

            uint index = 1;

            Model.ScriptCollection.Clear();

            if (legacyPythonScripts.Count > 0)
            {
                foreach (var x in legacyPythonScripts)
                {
                    x.UpButtonEnabled = true;
                    x.DownButtonEnabled = true;
                    x.SeparatorLineEnabled = false;
                }

                // Each group's first entry has Up disabled and its last entry Down disabled; a
                // group of one has both disabled.
                legacyPythonScripts.First().UpButtonEnabled = false;
                legacyPythonScripts.Last().DownButtonEnabled = false;

                if (pythonScripts.Count > 0)
                {
                    // The separator marks the end of the legacy group only when non-legacy scripts
                    // follow it.
                    legacyPythonScripts.Last().SeparatorLineEnabled = true;
                }
            }

            if (pythonScripts.Count > 0)
            {
                foreach (var x in pythonScripts)
                {
                    x.UpButtonEnabled = true;
                    x.DownButtonEnabled = true;
                }

                pythonScripts.First().UpButtonEnabled = false;
                pythonScripts.Last().DownButtonEnabled = false;
            }

            foreach (var pyModel in legacyPythonScripts)
            {
                // Numbering runs 1-based across both groups: two legacy scripts and one other get
                // 1, 2 and 3.
                pyModel.ScriptOrderNumber = index++;
                Model.ScriptCollection.Add(pyModel);
            }

            foreach (var pyModel in pythonScripts)
            {
                pyModel.ScriptOrderNumber = index++;
                Model.ScriptCollection.Add(pyModel);
            }

            // True whenever two or more scripts are listed in total, including one of each kind; a
            // single script keeps the step hidden.
            IsStepVisible = pythonScripts.Count > 1 || legacyPythonScripts.Count > 1 || (pythonScripts.Count == 1 && legacyPythonScripts.Count == 1);
            StepMediator.NotifyStatus(StepStatus.Changed, this);
        }
    }
}

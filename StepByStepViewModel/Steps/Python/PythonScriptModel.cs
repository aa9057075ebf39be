/*
 * One entry in the script list. Selecting or deselecting it adds it to or removes it from the
 * shared order step, which then renumbers the listed entries and sets their up, down and separator
 * flags. The up and down commands ask that step to swap the entry with a neighbour.
 */
using Shared.Commands;
using Shared.Common;
using StepByStepViewModel.Interfaces;
using System;
using System.Windows.Input;

namespace StepByStepViewModel.Steps.Python
{
    public class PythonScriptModel : PropertyNotifier, ISelectable
    {
        private PythonScriptOrderStep _pythonOrderStep;
        private bool _selected;
        private uint _internalIndex;
        private uint _scriptOrderNumber;
        private bool _upButtonEnabled;
        private bool _downButtonEnabled;
        private bool _separatorLineEnabled;

        public PythonScriptModel(string name, string description, string path, bool isLegacy, int savedIndex, bool selected, PythonScriptOrderStep pythonScriptOrderStep)
        {
            // Must be assigned before Selected below, since a true selection immediately calls
            // AddPythonScript on this step.
            _pythonOrderStep = pythonScriptOrderStep;
            Name = name;
            // A fresh Guid per instance, so two entries built from the same file still get
            // different ids.
            Id = Guid.NewGuid();
            Description = description;
            Path = path;
            IsLegacy = isLegacy;
            SavedOrderIndex = savedIndex;
            // Passing true registers the entry with the order step during construction; passing
            // false changes nothing because the field already defaults to false.
            Selected = selected;

            SelectedCommand = new RelayCommand(x => Selected = !Selected);
            UpInListCommand = new RelayCommand((x) => OnUpInList());
            DownInListCommand = new RelayCommand((x) => OnDownInList());
        }

        public ICommand SelectedCommand { get; set; }
        public ICommand UpInListCommand { get; }
        public ICommand DownInListCommand { get; }

        public Guid Id { get; private set; }

        private void OnUpInList()
        {
            _pythonOrderStep.MoveScriptUpInList(this);
        }

        private void OnDownInList()
        {
            _pythonOrderStep.MoveScriptDownInList(this);
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                // Setting the same value again returns early, so the order step is never asked to
                // add or remove the entry twice.
                if (Equals(value, _selected)) return;

                _selected = value;

                if(_selected)
                {
                    _pythonOrderStep.AddPythonScript(this);
                }else
                {
                    _pythonOrderStep.RemovePythonScript(this);
                }

                OnPropertyChanged("Selected");
            }
        }

        public uint InternalIndex {
            get { return _internalIndex; }
            set
            {
                if (Equals(value, _internalIndex)) return;

                _internalIndex = value;
                OnPropertyChanged("InternalIndex");
            }
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
        public bool IsLegacy { get; set; }
        /// <summary>
        /// Position in the saved order as found by the loader, or -1 when the script had no saved
        /// position.
        /// </summary>
        public int SavedOrderIndex { get; set; }

        /// <summary>
        /// 1-based position across the whole ordered list, assigned by the order step on each
        /// rebuild.
        /// </summary>
        public uint ScriptOrderNumber
        {
            get { return _scriptOrderNumber; }
            set
            {
                if (Equals(value, _scriptOrderNumber)) return;

                _scriptOrderNumber = value;
                OnPropertyChanged("ScriptOrderNumber");
            }
        }

        /// <summary>
        /// This flag and the next two are set and swapped by the order step according to the
        /// entry's position, not by the entry itself.
        /// </summary>
        public bool UpButtonEnabled
        {
            get { return _upButtonEnabled; }
            set
            {
                if (Equals(value, _upButtonEnabled)) return;

                _upButtonEnabled = value;
                OnPropertyChanged("UpButtonEnabled");
            }
        }

        public bool DownButtonEnabled
        {
            get { return _downButtonEnabled; }
            set
            {
                if (Equals(value, _downButtonEnabled)) return;

                _downButtonEnabled = value;
                OnPropertyChanged("DownButtonEnabled");
            }
        }

        public bool SeparatorLineEnabled
        {
            get { return _separatorLineEnabled; }
            set
            {
                if (Equals(value, _separatorLineEnabled)) return;

                _separatorLineEnabled = value;
                OnPropertyChanged("SeparatorLineEnabled");
            }
        }
    }
}

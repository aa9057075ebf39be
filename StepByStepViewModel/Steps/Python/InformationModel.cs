/*
 * Bindable state for the script-order view: header and content text, the ordered script list and
 * the selected script, with each change raised through OnPropertyChanged.
 */
using Shared.Common;
using System.Collections.ObjectModel;
using System.Linq;

namespace StepByStepViewModel.Steps.Python
{
    public class InformationModel : PropertyNotifier
    {
        private ObservableCollection<PythonScriptModel> _scriptCollection;
        private PythonScriptModel _selectedScript;
        private string _informationHeader;
        private string _informationContent;

        public string InformationHeader
        {
            get { return _informationHeader; }
            // Header and content setters notify on every assignment, even when the value is
            // unchanged.
            set
            {
                _informationHeader = value;
                OnPropertyChanged("InformationHeader");
            }
        }

        public string InformationContent
        {
            get { return _informationContent; }
            set
            {
                _informationContent = value;
                OnPropertyChanged("InformationContent");
            }
        }

        public ObservableCollection<PythonScriptModel> ScriptCollection
        {
            get { return _scriptCollection; }
            set
            {
                // Replacing the list with one holding the same items in the same order, compared
                // with each item's Equals, keeps the old instance and raises nothing; the first
                // assignment always passes through.
                if (_scriptCollection != null)
                    if (value.SequenceEqual(_scriptCollection))
                        return;

                _scriptCollection = value;
                OnPropertyChanged("ScriptCollection");
            }
        }

        public PythonScriptModel SelectedScript
        {
            get { return _selectedScript; }
            set
            {
                if (Equals(value, _selectedScript)) return;

                _selectedScript = value;
                OnPropertyChanged("SelectedScript");
            }
        }
    }
}

/*
 * Holds a bindable list of selectable items with single-select and multi-select flags, and lets a
 * select-all toggle push its value onto every item in the list. SelectableItems must be assigned
 * before SelectAll is set, because the setter writes straight into the list.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Shared.Common;
using StepByStepViewModel.Interfaces;

namespace StepByStepViewModel.Controls
{
    public class MultipleChoiceListViewModel<TSelectable> : PropertyNotifier where TSelectable : ISelectable
    {
        private bool _isSingleSelect;
        private bool _isSelectAll;

        public bool IsSingleSelect
        {
            get
            {
                return _isSingleSelect;
            }
            set
            {
                _isSingleSelect = value;
                OnPropertyChanged(nameof(IsSingleSelect));
            }
        }

        public bool SelectAll
        {
            get
            {
                return _isSelectAll;
            }
            set
            {
                _isSelectAll = value;
                // Writes the new value onto each item, so clearing SelectAll also deselects items
                // that were picked one by one. The getter returns the last value set, not whether
                // every item is currently selected.
                UpdateCollection();
                OnPropertyChanged(nameof(SelectAll));
            }
        }

        private bool _isSelectAllEnabled = true;

        public bool IsSelectAllEnabled
        {
            get
            {
                return _isSelectAllEnabled;
            }
            set
            {
                if (_isSelectAllEnabled != value)
                {
                    _isSelectAllEnabled = value;
                    OnPropertyChanged(nameof(IsSelectAllEnabled));
                }
            }
        }

        public ObservableCollection<TSelectable> SelectableItems { get; set; }

        /// <summary>
        /// IsMultiSelect raises no change notification and is not linked to IsSingleSelect; the two
        /// flags can disagree.
        /// </summary>
        public bool IsMultiSelect { get; set; }

        private void UpdateCollection()
        {
            SelectableItems.ToList().ForEach(x => x.Selected = _isSelectAll);
        }
    }
}

/*
 * Bindable state for one entry of a stepper display. It has selected, completed, not-completed,
 * collapsed and first flags, and each one announces its change. It keeps a reference to the list
 * of sibling entries it was created with.
 */
using Shared.Common;
using System.Collections.Generic;

namespace StepByStepViewModel.Stepper.Parts
{
    public class StepItemViewModel : PropertyNotifier
    {
        private IList<StepItemViewModel> _steps;
        private bool _isSelected;
        private bool _isCompleted;
        private bool _isNotCompleted;
        private bool _isCollapsed;
        private bool _isFirst;

        public string Name { get; set; }

        /// <summary>
        /// IsNotCompleted is stored apart from IsCompleted, and setting one does not change the
        /// other, so callers have to keep the two consistent.
        /// </summary>
        public bool IsNotCompleted
        {
            get { return _isNotCompleted; }
            set
            {
                _isNotCompleted = value;
                OnPropertyChanged(nameof(IsNotCompleted));
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
            set
            {
                _isCompleted = value;
                OnPropertyChanged(nameof(IsCompleted));
            }
        }

        public bool IsCollapsed
        {
            get { return _isCollapsed; }
            set
            {
                _isCollapsed = value;
                OnPropertyChanged(nameof(IsCollapsed));
            }
        }

        /// <summary>
        /// Unlike the other flags, IsFailing raises no change notification, so a binding sees only
        /// the value present when it first reads.
        /// </summary>
        public bool IsFailing { get; set; }

        public bool IsFirst
        {
            get { return _isFirst; }
            set
            {
                _isFirst = value;
                OnPropertyChanged(nameof(IsFirst));
            }
        }

        public StepItemViewModel(IList<StepItemViewModel> steps)
        {
            _steps = steps;
        }

        public System.Windows.Input.ICommand SelectedCommand { get; set; }
    }
}

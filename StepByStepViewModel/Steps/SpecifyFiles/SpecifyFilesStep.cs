using StepByStepViewModel.Controls.RangeSelection;
using StepByStepViewModel.Models;

namespace StepByStepViewModel.Steps.SpecifyFiles
{
    public partial class SpecifyFilesStep : Step
    {
        private Xry8.IPreScanService _preScanService;
        private bool _isPhotosSelected;
        private bool _isVideosSelected;
        private bool _isAudioSelected;
        private bool _isDocumentsSelected;
        private bool _isWebDataSelected;
        private bool _isOtherFilesSelected;

        public RangeSelectionViewModel RangeSelection { get; }

        public bool IsPhotosSelected
        {
            get { return _isPhotosSelected; }
            set
            {
                // There is no equality check here, so every assignment notifies and calls Update,
                // even when the value is unchanged. The field is stored first so that Update sees
                // the new selection. The other category setters follow the same order.
                _isPhotosSelected = value;
                OnPropertyChanged("IsPhotosSelected");
                Update();
            }
        }

        public bool IsVideosSelected
        {
            get { return _isVideosSelected; }
            set
            {
                _isVideosSelected = value;
                OnPropertyChanged("IsVideosSelected");
                Update();
            }
        }

        public bool IsAudioSelected
        {
            get { return _isAudioSelected; }
            set
            {
                _isAudioSelected = value;
                OnPropertyChanged("IsAudioSelected");
                Update();
            }
        }

        public bool IsDocumentsSelected
        {
            get { return _isDocumentsSelected; }
            set
            {
                _isDocumentsSelected = value;
                OnPropertyChanged("IsDocumentsSelected");
                Update();
            }
        }

        public bool IsWebDataSelected
        {
            get { return _isWebDataSelected; }
            set
            {
                _isWebDataSelected = value;
                OnPropertyChanged("IsWebDataSelected");
                Update();
            }
        }

        public bool IsOtherFilesSelected
        {
            get { return _isOtherFilesSelected; }
            set
            {
                _isOtherFilesSelected = value;
                OnPropertyChanged("IsOtherFilesSelected");
                Update();
            }
        }

        public void StartListen()
        {
            // Range listening starts before the one-off Update. Later changes to a category then
            // trigger Update again through its setter.
            RangeSelection.StartListen();
            Update();
        }

        public void StopListen()
        {
            // Unlike StartListen, stopping does not call Update.
            RangeSelection.StopListen();
        }
    }
}

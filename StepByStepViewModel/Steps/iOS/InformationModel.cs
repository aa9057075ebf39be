/*
 * Bindable header, content and encryption choice for the backup encryption step, with each change
 * raised through OnPropertyChanged.
 */
using StepByStepViewModel.StepSelections.Enums;
using Shared.Common;

namespace StepByStepViewModel.Steps.iOS
{
    public class InformationModel : PropertyNotifier
    {
        private string _informationHeader;
        private string _informationContent;
        private EncryptionBackupOption _encryptionBackupOption;

        public string InformationHeader
        {
            get { return _informationHeader; }
            // Header and content notify on every assignment, even when the value is unchanged.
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

        public EncryptionBackupOption EncryptionBackupOption
        {
            get { return _encryptionBackupOption; }
            set
            {
                // Assigning the current option returns early, so bindings see no event; before the
                // first assignment the option holds the enum's default value.
                if (value.Equals(_encryptionBackupOption)) return;

                _encryptionBackupOption = value;
                OnPropertyChanged("EncryptionBackupOption");
            }
        }
    }
}

/*
 * Choices for how much a user selects, and whether backup encryption is enabled.
 */
namespace StepByStepViewModel.StepSelections
{
    namespace Enums
    {
        public enum UserSelection
        {
            Some,
            All,
            None,
        }

        public enum EncryptionBackupOption
        {
            EnableBackupEncryption,
            DoNotEnableBackupEncryption
        }


    }
}

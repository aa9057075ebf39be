namespace StepByStepViewModel.StepSelections
{
    public static class Enums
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

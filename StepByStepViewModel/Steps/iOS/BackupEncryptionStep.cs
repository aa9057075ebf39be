/*
 * A visible information step for backup encryption setup. The constructor flag chooses which
 * option its model carries: encryption is enabled when the flag is true and not enabled when it is
 * false.
 */
using Xry8;
using StepByStepViewModel.Models;
using Soltatec.Translation;
using StepByStepViewModel.StepSelections.Enums;

namespace StepByStepViewModel.Steps.iOS
{
    public class BackupEncryptionStep : Step
    {
        public InformationModel Model { get; set; }

        public BackupEncryptionStep(bool enableBackEncryption)
        {
            Name = LocalizedStrings.Step_ITunesBackupEncryptionSetup_Name;
            Title = LocalizedStrings.Step_ITunesBackupEncryptionSetup_Title;
            IsStepVisible = true;

            // InformationModel here is the one in this step's own namespace, which carries the
            // encryption option.
            Model = new InformationModel
            {
                InformationHeader = LocalizedStrings.Step_ITunesBackupEncryptionSetup_Name,
                InformationContent = LocalizedStrings.Step_ITunesBackupEncryptionSetup_Info,
                EncryptionBackupOption = enableBackEncryption ? EncryptionBackupOption.EnableBackupEncryption : EncryptionBackupOption.DoNotEnableBackupEncryption
            };
        }
    }
}

/*
 * Supplies the English texts of the step-by-step wizard as read-only static properties, so each
 * step reads its name, title, info text and button labels from one place.
 */
namespace Soltatec.Translation
{
    public static class LocalizedStrings
    {
        /// <summary>
        /// Each expression-bodied property returns the same interned literal on every read; there
        /// is no culture lookup, so the texts are English whatever the UI culture is.
        /// </summary>
        public static string AppDecodeSelectionInfo => "Select the apps to decode.";
        public static string AppDecodeSelectionInfoWithPrescanning => "Select the apps to decode. Only apps found on the device are listed.";
        public static string AppDowngradeSelectionInfo => "Select the apps to downgrade.";
        public static string AppDowngradeSelectionInfoWithPrescanning => "Select the apps to downgrade. Only apps found on the device are listed.";
        public static string Connect => "Connect";
        public static string DowngradeInfoStepName => "App Downgrade Information";
        public static string Identification_Next => "Next";
        public static string LabelDoNotDowngrade => "Do not downgrade";
        public static string Media_Drive => "Drive";
        public static string Media_Folder => "Folder";
        public static string MismatchProfilesInfo => "The connected device matches other profiles. Continue with the selected profile or choose another one.";
        public static string MismatchProfilesSelectedNotMatching => "The connected device does not match the selected profile. Choose one of the matching profiles.";
        public static string PreExtractionSetup => "Pre-Extraction Setup";
        public static string Step_ITunesBackupEncryptionSetup_Info => "Encrypted iTunes backups contain more data, such as saved passwords and health data.";
        public static string Step_ITunesBackupEncryptionSetup_Name => "Backup Encryption";
        public static string Step_ITunesBackupEncryptionSetup_Title => "iTunes Backup Encryption Setup";
        /// <summary>
        /// The backslash-escaped quotes put Trust in quotation marks in the shown text.
        /// </summary>
        public static string Step_IosImportantMessage_Info => "Unlock the device and tap \"Trust\" when it asks whether to trust this computer.";
        public static string Step_IosImportantMessage_Name => "Trust This Computer";
        public static string Step_IosImportantMessage_Title => "Important Message";
        public static string Step_Mismatch_Name => "Profile Mismatch";
        public static string Step_Mismatch_ReviewProfile_Label => "Review profile";
        public static string Step_Mismatch_Title => "The device does not match the profile";
        public static string Step_PleaseWait => "Please wait...";
        public static string Step_PythonOrder_Info => "Set the order in which the selected scripts run.";
        public static string Step_PythonOrder_Title => "Python Script Order";
        /// <summary>
        /// SpecifyFilesStep uses the _Name text as its step Name and the _Title text as its Title.
        /// </summary>
        public static string Step_SpecifyFiles_Name => "Specify Files";
        public static string Step_SpecifyFiles_Title => "Specify Files to Extract";
        /// <summary>
        /// This header text and the ContinueWithoutUsbDebugging label read the same but are
        /// separate keys, so either can be reworded alone.
        /// </summary>
        public static string Step_UsbDebugging_ChangeToPortableDeviceHeader => "Continue without USB debugging";
        public static string Step_UsbDebugging_ChangeToPortableDeviceInfo => "Without USB debugging the device is extracted as a portable device, which gives less data. Continue?";
        public static string Step_UsbDebugging_ContinueWithoutUsbDebugging => "Continue without USB debugging";
        public static string Step_UsbDebugging_Name => "Activate USB Debugging";
        public static string Step_WitnessConnectionMode_Name => "Connection Mode";
        public static string Step_WitnessConnectionMode_Title => "Connect the Device";
        public static string Step_WitnessFileSelection_CopyFailed => "Some files could not be copied from the device. Go back and try again.";
        public static string Step_WitnessFileSelection_Name => "File Selection";
    }
}

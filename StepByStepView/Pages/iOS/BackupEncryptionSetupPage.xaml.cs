/*
 * Code-behind whose constructor just builds the control's XAML-defined visual tree, with no other
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace StepByStepView.Pages.iOS
{
    public partial class BackupEncryptionSetupPage : UserControl
    {
        public BackupEncryptionSetupPage()
        {
            InitializeComponent();
        }
    }
}

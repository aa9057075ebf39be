/*
 * Code-behind whose constructor only calls InitializeComponent to build the control's
 * XAML-declared content.
 */
using System.Windows.Controls;

namespace StepByStepView.Pages
{
    public partial class AppsToDecodeSetupPage : UserControl
    {
        public AppsToDecodeSetupPage()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind holding no logic beyond building this user control from its XAML.
 */
using System.Windows.Controls;

namespace StepByStepView.Pages.Python
{
    public partial class PythonScriptSelectionPage : UserControl
    {
        public PythonScriptSelectionPage()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind with no logic beyond calling InitializeComponent for the XAML layout.
 */
using System.Windows.Controls;

namespace StepByStepView.Pages.iOS
{
    public partial class TrustThisComputerStepView : UserControl
    {
        public TrustThisComputerStepView()
        {
            InitializeComponent();
        }
    }
}

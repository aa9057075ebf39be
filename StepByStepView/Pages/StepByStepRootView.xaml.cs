/*
 * Code-behind that only initializes the user control's components defined in XAML.
 */
using System.Windows.Controls;

namespace StepByStepView.Pages
{
    public partial class StepByStepRootView : UserControl
    {
        public StepByStepRootView()
        {
            InitializeComponent();
        }
    }
}

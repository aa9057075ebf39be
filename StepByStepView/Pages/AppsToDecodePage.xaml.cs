/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace StepByStepView.Pages
{
    public partial class AppsToDecodePage : UserControl
    {
        public AppsToDecodePage()
        {
            InitializeComponent();
        }
    }
}

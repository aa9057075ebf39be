/*
 * Code-behind that only loads this user control's XAML-declared parts.
 */
using System.Windows.Controls;

namespace StepByStepView.Pages.Witness.Parts
{
    public partial class CopyFilesView : UserControl
    {
        public CopyFilesView()
        {
            InitializeComponent();
        }
    }
}

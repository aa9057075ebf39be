/*
 * Code-behind with no behaviour of its own; the constructor only builds the XAML content.
 */
using System.Windows.Controls;

namespace StepByStepView.Pages.Witness
{
    public partial class ConnectionModeStepView : UserControl
    {
        public ConnectionModeStepView()
        {
            InitializeComponent();
        }
    }
}

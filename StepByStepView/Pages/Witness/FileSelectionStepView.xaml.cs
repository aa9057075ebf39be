/*
 * Forwards this control's Loaded and Unloaded events to the FileSelectionStep held in DataContext,
 * calling that step's Loaded and Unloaded methods.
 */
using System.Windows;
using System.Windows.Controls;
using StepByStepViewModel.Steps.Witness;

namespace StepByStepView.Pages.Witness
{
    public partial class FileSelectionStepView : UserControl
    {
        FileSelectionStep _fileSelectionStep;
        public FileSelectionStepView()
        {
            InitializeComponent();
            Loaded += FileSelectionStepView_Loaded;
            Unloaded += FileSelectionStepView_Unloaded;
        }

        private void FileSelectionStepView_Loaded(object sender, RoutedEventArgs e)
        {
            _fileSelectionStep = DataContext as FileSelectionStep;
            _fileSelectionStep?.Loaded();
        }

        private void FileSelectionStepView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Uses the step kept at load time, so a later DataContext change does not redirect
            // this call.
            _fileSelectionStep?.Unloaded();
        }
    }
}

/*
 * Starts the SpecifyFilesStep view model listening when the control loads and stops it when the
 * control unloads, using the step taken from DataContext at load time.
 */
using System.Windows;
using System.Windows.Controls;
using StepByStepViewModel.Steps.SpecifyFiles;

namespace StepByStepView.Pages.SpecifyFiles
{
    public partial class SpecifyFilesView : UserControl
    {
        SpecifyFilesStep _specifyFilesStep;
        public SpecifyFilesView()
        {
            InitializeComponent();
            Loaded += SpecifyFilesView_Loaded;
            Unloaded += SpecifyFilesView_Unloaded;
        }

        private void SpecifyFilesView_Loaded(object sender, RoutedEventArgs e)
        {
            // A DataContext of another type gives null, and both ?. calls then do nothing.
            _specifyFilesStep = DataContext as SpecifyFilesStep;
            _specifyFilesStep?.StartListen();
        }

        private void SpecifyFilesView_Unloaded(object sender, RoutedEventArgs e)
        {
            _specifyFilesStep?.StopListen();
        }
    }
}

/*
 * Base class for view models: subclasses call OnPropertyChanged with a property name to tell bound
 * views to read that property again.
 */
using System.ComponentModel;

namespace Shared.Common
{
    public class PropertyNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

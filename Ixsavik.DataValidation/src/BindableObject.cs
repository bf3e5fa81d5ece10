using System;
using System.ComponentModel;
using Ixsavik.Threading;

namespace Ixsavik.DataValidation {
    /// <summary>
    /// A class that supports to be bound using INotifyPropertyChanged on the UI thread. Implements the INotifyPropertyChanged interface and offers a protected method to
    /// raise the PropertyChanged event for a given property name.
    /// </summary>
    public class BindableObject : INotifyPropertyChanged {
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            // Snapshot the handlers so the null check and later call see the same list; handlers
            // added afterwards miss this notice.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null) {
                // Handlers run on the main thread, possibly after this method returns.
                MainThreadHelper.Dispatcher.BeginInvoke(
                    new Action(() => {
                        propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                    })
                );
            }
        }
    }
}

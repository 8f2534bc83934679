/*
 * Base view model that tells bound WPF views when a named property changes.
 */
using System.ComponentModel;

// Belvenex Namespaces
using BelveNex.Constructs.v11;
using static BelveNex.SMC.GUI.Utilities.Check;

namespace BelveNex.SMC.GUI
{
    #region VMBase

    public class GenericViewModel : INotifyPropertyChanged
    {
        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Callers pass the exact property name; nothing happens when no handler is subscribed.
        /// </summary>
        protected void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
    #endregion
}

/*
 * Holds a label and a checked flag for data binding, and raises PropertyChanged with the
 * property's name whenever either setter runs.
 */
using System.ComponentModel;

namespace BelveNex.SMC.GUI
{
    public class BooleanGUIConstruct : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _label;
        private bool _isChecked;

        public string Label
        {
            get { return _label; }
            set { _label = value; OnPropertyChanged("Label"); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; OnPropertyChanged("IsChecked"); }
        }

        /// <summary>
        /// Writes the fields directly, so construction raises no change notification.
        /// </summary>
        public BooleanGUIConstruct(string label, bool isChecked)
        {
            _label = label;
            _isChecked = isChecked;
        }

        /// <summary>
        /// When no handler is attached the event field is null and the call does nothing.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}

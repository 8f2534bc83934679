/*
 * Bindable item that pairs a display label, an optional second text and an arbitrary tag object;
 * each setter raises PropertyChanged with the property name.
 */
using System.ComponentModel;

namespace BelveNex.SMC.GUI
{
    public class TagGUIConstruct : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _label;
        private string _other;
        private object _tag;

        public string Label
        {
            get { return _label; }
            set { _label = value; OnPropertyChanged("Label"); }
        }

        public string Other
        {
            get { return _other; }
            set { _other = value; OnPropertyChanged("Other"); }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; OnPropertyChanged("Tag"); }
        }

        /// <summary>
        /// The two-argument form sets Other to an empty string rather than null, so bindings on
        /// Other start blank.
        /// </summary>
        public TagGUIConstruct(string label, object tag)
        {
            _label = label;
            _other = string.Empty;
            _tag = tag;
        }

        /// <summary>
        /// Both constructors write the fields directly, so neither one raises notifications.
        /// </summary>
        public TagGUIConstruct(string label, string other, object tag)
        {
            _label = label;
            _other = other;
            _tag = tag;
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}

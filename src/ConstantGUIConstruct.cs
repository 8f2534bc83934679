/*
 * Bindable row for a named constant that holds a value, a comment, enabled, encrypted and
 * server-value flags, and an arbitrary tag object. Each setter stores its value and raises
 * PropertyChanged with the property name. The constructor assigns through the setters, so
 * notifications fire during construction, but nothing can have subscribed yet to receive them.
 */
using System.ComponentModel;

namespace BelveNex.SMC.GUI
{
    public class ConstantGUIConstruct : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _name;
        private string _value;
        private string _comment;
        private bool _isEnabled;
        private bool _isEncrypted;
        private bool _isServerValue;
        /// <summary>
        /// Opaque payload kept for the caller; this class never reads it.
        /// </summary>
        private object _tag;

        public ConstantGUIConstruct(string name, string value, string comment, bool isEnabled, bool isEncrypted, bool isServerValue, object tag)
        {
            Name = name;
            Value = value;
            // A null or empty comment is replaced by a run of spaces, so Comment is never null or
            // empty right after construction, though a later set can still clear it.
            if (string.IsNullOrEmpty(comment))
            {
                Comment = "                ";
            }
            else
            {
                Comment = comment;
            }
            IsEnabled = isEnabled;
            IsEncrypted = isEncrypted;
            IsServerValue = isServerValue;
            Tag = tag;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; OnPropertyChanged("Comment"); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; OnPropertyChanged("IsEnabled"); }
        }

        public bool IsEncrypted
        {
            get { return _isEncrypted; }
            set { _isEncrypted = value; OnPropertyChanged("IsEncrypted"); }
        }

        public bool IsServerValue
        {
            get { return _isServerValue; }
            set { _isServerValue = value; OnPropertyChanged("IsServerValue"); }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; OnPropertyChanged("Tag"); }
        }
    }
}

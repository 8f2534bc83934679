/*
 * Bindable record that describes one window control by type, name, value, class, position and ID,
 * all as strings. Each setter stores its value and raises PropertyChanged with the property name,
 * so bound views refresh when a value is edited.
 */
using System.ComponentModel;

namespace BelveNex.SMC.GUI
{
    public class WindowControlGUIConstruct : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached; otherwise it sends this instance as the
        /// sender.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Variables
        private string _type;
        private string _name;
        private string _value;
        private string _class;
        private string _position;
        private string _id;
        #endregion

        #region Properties
        public string Type
        {
            get { return _type; }
            set { _type = value; OnPropertyChanged("Type"); }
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

        public string Class
        {
            get { return _class; }
            set { _class = value; OnPropertyChanged("Class"); }
        }

        public string Position
        {
            get { return _position; }
            set { _position = value; OnPropertyChanged("Position"); }
        }

        /// <summary>
        /// ID is settable and notifies like the other properties.
        /// </summary>
        public string ID
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("ID"); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Writes the backing fields directly, so construction raises no notifications; the
        /// windowClass argument becomes Class.
        /// </summary>
        public WindowControlGUIConstruct(string type, string name, string value, string windowClass, string position, string id)
        {
            _type = type;
            _name = name;
            _value = value;
            _class = windowClass;
            _position = position;
            _id = id;
        }
        #endregion
    }
}

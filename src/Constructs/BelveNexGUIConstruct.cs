/*
 * Holds a name, type and ID as strings for data binding, and raises PropertyChanged each time one
 * of them is set so that bound views refresh. The constructor writes the fields directly, so no
 * change events fire while the object is built.
 */
namespace BelveNex.SMC.GUI.Constructs
{
    using System.ComponentModel;

    internal class BelveNexGUIConstruct : INotifyPropertyChanged
    {
        private string _type;
        private string _name;
        private string _id;

        public BelveNexGUIConstruct(string name, string type, string id)
        {
            _type = type;
            _name = name;
            _id = id;
        }

        public string Type
        {
            get { return _type; }
            // Raises the event even when the new value equals the old one. The Name and ID setters
            // behave the same way.
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public string ID
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("ID");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

/*
 * Bindable row that pairs a name and an untyped permission with an AutomationConstruct, plus a
 * read-only Type label derived from that construct.
 */
using BelveNex.Constructs.v11;
using System.ComponentModel;

namespace BelveNex.SMC.GUI
{
    public class SecurityGUIConstruct : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private string _name;
        private object _permission;
        private AutomationConstruct _construct;
        /// <summary>
        /// Stays "Unknown" until Construct is first assigned.
        /// </summary>
        private string _type = "Unknown";

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public object Permission
        {
            get { return _permission; }
            set { _permission = value; OnPropertyChanged("Permission"); }
        }

        public AutomationConstruct Construct
        {
            get
            {
                return _construct;
            }
            set
            {
                _construct = value;
                // Reads the new construct's Type at once, so assigning null throws
                // NullReferenceException after the field has already been replaced.
                switch (_construct.Type)
                {
                    case ConstructType.User:
                        _type = "User";
                        break;
                    case ConstructType.RoleGroup:
                    // Every construct type other than User, including unlisted ones, is labelled
                    // "Group".
                    default:
                        _type = "Group";
                        break;
                }
                // Type has no notification of its own; only "Construct" is announced when the
                // label changes.
                OnPropertyChanged("Construct");
            }
        }

        public string Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Writes the field directly and raises no notification; Permission and Construct start as
        /// null.
        /// </summary>
        public SecurityGUIConstruct(string name)
        {
            _name = name;
        }
    }
}

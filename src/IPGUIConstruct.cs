/*
 * Bindable pair of an IP address and a subnet, kept as plain strings with no format check; both
 * setters raise PropertyChanged with the property name.
 */
using System.ComponentModel;

namespace BelveNex.SMC.GUI
{
    public class IPGUIConstruct : INotifyPropertyChanged
    {
        #region Events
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
        #endregion

        #region Variables
        private string _ip;
        private string _subnet;
        #endregion

        #region Properties
        public string IPAddress
        {
            get { return _ip; }
            set { _ip = value; OnPropertyChanged("IPAddress"); }
        }
        public string Subnet
        {
            get { return _subnet; }
            set { _subnet = value; OnPropertyChanged("Subnet"); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Assigns through the setters, so notifications fire during construction, before anything
        /// can have subscribed.
        /// </summary>
        public IPGUIConstruct(string ip, string subnet)
        {
            IPAddress = ip;
            Subnet = subnet;
        }
        #endregion
    }
}

/*
 * Edits a vault connection record for display. Common fields such as name, comment, enabled state,
 * allowed users and vault type map directly to the construct. The connection settings are stored
 * in the construct as one AuthorizationInformation string. LoadVaultConnectionConstruct decrypts
 * that string if it is encrypted, deserializes it into a CyberArkConnectionConstruct and spreads
 * its values into the model's properties. SyncVaultConnectionConstruct does the reverse: it builds
 * a new CyberArkConnectionConstruct from the current properties and serializes it back. Most
 * setters raise PropertyChanged, which also sets IsDirty while a listener is attached. Access
 * shows the allowed user and group names, resolved against the lists passed to the constructor.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using BelveNex.Constructs.v11.Constructs.CredentialsConnections;
using BelveNex.Resources.SMC.GUI;
using StoreLocation = System.Security.Cryptography.X509Certificates.StoreLocation;
using VaultConnectionConstruct = BelveNex.Constructs.v11.VaultConnectionConstruct;
using VaultType = BelveNex.Constructs.v11.VaultType;

namespace BelveNex.SMC.GUI
{
    public class VaultConnectionsViewModel : INotifyPropertyChanged
    {
        #region Properties

        private string _name;
        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }
        private string _comment;
        /// <summary>
        /// Gets the comment.
        /// </summary>
        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Used as the vault type until the construct's own value is loaded over it.
        /// </summary>
        private VaultType _VaultType = VaultType.CustomCredentialCyberArk;

        public VaultType VaultType
        {
            get { return _VaultType; }
            set
            {
                _VaultType = value; 
                OnPropertyChanged("VaultType");
            }
        }

        private string _AuthorizationInformation;
        public string AuthorizationInformation
        {
            get { return _AuthorizationInformation; }
            set
            {
                _AuthorizationInformation = value;
                OnPropertyChanged("AuthorizationInformation");
            }
        }

        private string _EndPoint;
        public string EndPoint
        {
            get { return _EndPoint; }
            set
            {
                _EndPoint = value;
                OnPropertyChanged("EndPoint");
            }
        }

        private string _Port;
        public string Port
        {
            get { return _Port; }
            set
            {
                _Port = value;
                OnPropertyChanged("Port");
            }
        }

        private string _UserName;
        public string UserName
        {
            get { return _UserName; }
            set
            {
                _UserName = value;
                OnPropertyChanged("UserName");
            }
        }

        private string _Password;
        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                OnPropertyChanged("Password");
            }
        }
        
        private string _APPID;
        public string APPID
        {
            get { return _APPID; }
            set
            {
                _APPID = value;
                OnPropertyChanged("APPID");
            }
        }
        
        /// <summary>
        /// Default service name, kept when the stored settings cannot be read.
        /// </summary>
        private string _RestService = "AIMWebService";
        public string RestService
        {
            get { return _RestService; }
            set
            {
                _RestService = value;
                OnPropertyChanged("RestService");
            }
        }
        
        private string _SafeName;
        public string SafeName
        {
            get { return _SafeName; }
            set
            {
                _SafeName = value;
                OnPropertyChanged("SafeName");
            }
        }

        private string _FolderPath;
        public string FolderPath
        {
            get { return _FolderPath; }
            set
            {
                _FolderPath = value;
                OnPropertyChanged("FolderPath");
            }
        }
        private bool _UseCertificate;
        public bool UseCertificate
        {
            get { return _UseCertificate; }
            set
            {
                _UseCertificate = value;
                OnPropertyChanged("UseCertificate");
            }
        }

        /// <summary>
        /// An auto-property, so changes raise no notification and do not set IsDirty.
        /// </summary>
        public StoreLocation CertStoreLocation { get; set; }

        /// <summary>
        /// Default store and search type stay in place when the stored settings are missing or
        /// unreadable.
        /// </summary>
        private StoreName _CertStoreName = StoreName.My;
        public StoreName CertStoreName
        {
            get { return _CertStoreName; }
            set
            {
                _CertStoreName = value;
                OnPropertyChanged("CertStoreName");
            }
        }

        private X509FindType _CertSearchType = X509FindType.FindBySerialNumber;
        public X509FindType CertSearchType
        {
            get { return _CertSearchType; }
            set
            {
                _CertSearchType = value;
                OnPropertyChanged("CertSearchType");
            }
        }
        /// <summary>
        /// Like CertStoreLocation, this raises no change notification.
        /// </summary>
        public string CertSearchValue { get; set; }

        /// <summary>
        /// Default timeout text, kept as a string and passed through unchanged to the serialized
        /// settings.
        /// </summary>
        private string _TimeOut = "30";
        public string TimeOut
        {
            get { return _TimeOut; }
            set
            {
                _TimeOut = value;
                OnPropertyChanged("TimeOut");
            }
        }

        private bool _isEnabled;
        /// <summary>
        /// Gets a value indicating whether this <see cref="VaultConnectionsViewModel"/> is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        private string _id;
        /// <summary>
        /// Gets the ID.
        /// </summary>
        public string ID { get { return _id; } }
        private string _allowedUsers;
        public string AllowedUsers
        {
            get { return _allowedUsers; }
            set
            {
                _allowedUsers = value;
                OnPropertyChanged("AllowedUsers");
                // Access depends on AllowedUsers, so both notifications are raised together.
                OnPropertyChanged("Access");
            }
        }
        /// <summary>
        /// Recomputed on every read; no backing field exists.
        /// </summary>
        public string Access { get { return GetUserNames(); } }
        private readonly List<BelveNex.Constructs.v11.UserConstruct> _users = new List<BelveNex.Constructs.v11.UserConstruct>();
        private readonly List<BelveNex.Constructs.v11.UserGroupConstruct> _usergroups = new List<BelveNex.Constructs.v11.UserGroupConstruct>();

        private VaultConnectionConstruct _vaultConnectionConstruct;
        /// <summary>
        /// Gets the vault connection construct.
        /// </summary>
        public VaultConnectionConstruct VaultConnectionConstruct { get { return _vaultConnectionConstruct; } }
        #endregion

        #region Ctors

        /// <summary>
        /// Copies the given users and groups into private lists, then loads the fields from the
        /// construct.
        /// </summary>
        public VaultConnectionsViewModel(VaultConnectionConstruct vaultConnectionConstruct, List<BelveNex.Constructs.v11.UserConstruct> users, List<BelveNex.Constructs.v11.UserGroupConstruct> usergroups)
        {
            _users.AddRange(users);
            _usergroups.AddRange(usergroups);
            _id = vaultConnectionConstruct.ID;

            _vaultConnectionConstruct = vaultConnectionConstruct;
            LoadVaultConnectionConstruct();
        }

        /// <summary>
        /// With no user or group lists, Access can only show the all-users text or an empty string.
        /// </summary>
        public VaultConnectionsViewModel(VaultConnectionConstruct vaultConnectionConstruct)
        {
            _id = vaultConnectionConstruct.ID;

            _vaultConnectionConstruct = vaultConnectionConstruct;
            LoadVaultConnectionConstruct();
        }

        #endregion

        /// <summary>
        /// Syncs the vault connection construct.
        /// </summary>
        public void SyncVaultConnectionConstruct()
        {
            // The common fields are written through the backing fields, so no notifications fire
            // during a sync.
            _vaultConnectionConstruct.Name = _name;
            _vaultConnectionConstruct.Comment = _comment;
            _vaultConnectionConstruct.Enabled = _isEnabled;
            _vaultConnectionConstruct.AllowedUsers = _allowedUsers;
            _vaultConnectionConstruct.VaultType = _VaultType;

            // The connection settings are rebuilt from the individual properties; the
            // AuthorizationInformation property is not what gets written back.
            CyberArkConnectionConstruct cyberArkConstruct = new CyberArkConnectionConstruct
            {
                EndPoint = EndPoint,
                Port = Port,
                UserName = UserName,
                Password = Password,
                APPID = APPID,
                RestService = RestService,
                SafeName = SafeName,
                FolderPath = FolderPath,
                UseCertificate = UseCertificate,
                CertStoreLocation = CertStoreLocation,
                CertStoreName = CertStoreName,
                CertSearchType = CertSearchType,
                CertSearchValue = CertSearchValue,
                TimeOut = TimeOut
            };

            // Replaces the stored settings string with whatever SerializeObject returns for the
            // new object.
            _vaultConnectionConstruct.AuthorizationInformation = CyberArkConnectionConstruct.SerializeObject(cyberArkConstruct);
        }

        /// <summary>
        /// Loads the vault connection construct.
        /// </summary>
        public void LoadVaultConnectionConstruct()
        {
            // Loaded through the setters, so bound views update; during construction no handler
            // exists, so IsDirty stays false.
            Name = _vaultConnectionConstruct.Name;
            Comment = _vaultConnectionConstruct.Comment;
            IsEnabled = _vaultConnectionConstruct.Enabled;
            AllowedUsers = _vaultConnectionConstruct.AllowedUsers;
            VaultType = _vaultConnectionConstruct.VaultType;

            // A null or empty settings string skips parsing, and every connection field keeps its
            // current or default value.
            if (!string.IsNullOrEmpty(_vaultConnectionConstruct.AuthorizationInformation))
            {
                // Encrypted text is decrypted first so that DeserializeObject receives the plain
                // serialized form; otherwise the stored text is used as is.
                if (BelveNex.Utilities.v11.StringManager.IsStringEncryptedWithMostAdvanced(_vaultConnectionConstruct.AuthorizationInformation))
                    AuthorizationInformation = BelveNex.Utilities.v11.StringManager.DecryptWithMostAdvanced(_vaultConnectionConstruct.AuthorizationInformation);
                else AuthorizationInformation = _vaultConnectionConstruct.AuthorizationInformation;

                try
                {
                    // Any exception from parsing is swallowed by the catch below, which leaves the
                    // connection fields unchanged.
                    CyberArkConnectionConstruct cyberArkConstruct = CyberArkConnectionConstruct.DeserializeObject(AuthorizationInformation);
                    // A null result is skipped the same way as a failure.
                    if (cyberArkConstruct != null)
                    {
                        EndPoint = cyberArkConstruct.EndPoint;
                        Port = cyberArkConstruct.Port;
                        UserName = cyberArkConstruct.UserName;
                        Password = cyberArkConstruct.Password;
                        APPID = cyberArkConstruct.APPID;
                        RestService = cyberArkConstruct.RestService;
                        SafeName = cyberArkConstruct.SafeName;
                        FolderPath = cyberArkConstruct.FolderPath;
                        UseCertificate = cyberArkConstruct.UseCertificate;
                        // This assignment and CertSearchValue go through notification-free
                        // properties, so they do not raise PropertyChanged.
                        CertStoreLocation = cyberArkConstruct.CertStoreLocation;
                        CertStoreName = cyberArkConstruct.CertStoreName;
                        CertSearchType = cyberArkConstruct.CertSearchType;
                        CertSearchValue = cyberArkConstruct.CertSearchValue;
                        TimeOut = cyberArkConstruct.TimeOut;
                    }
                }
                catch (System.Exception)
                {
                    //no worries, just don't read it
                }
            }
        }

        #region User And Groups

        /// <summary>
        /// Builds the Access text: a fixed token in AllowedUsers short-circuits to the all-users
        /// resource text; otherwise it returns the names of matching users and groups, sorted and
        /// joined with ", ".
        /// </summary>
        private string GetUserNames()
        {
            List<string> names = new List<string>();
            List<string> allowedUsers = new List<string>();

            if (!string.IsNullOrEmpty(AllowedUsers))
            {
                // Entries are not trimmed, so an ID matches only if the text between commas equals
                // it exactly.
                allowedUsers = AllowedUsers.Split(',').ToList();
            }
            //This is the Select * condition, just show ALL USERS
            if (allowedUsers.Contains("{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}"))
            {
                // The all-users text is returned whatever other IDs appear next to the token.
                return R.PropertyUCsEditCredentialsUCAllUsers;
            }

            foreach (BelveNex.Constructs.v11.UserConstruct user in _users)
            {
                // IDs with no matching user or group are skipped silently, so an unknown ID adds
                // nothing to the result.
                if (allowedUsers.Contains(user.ID)) { names.Add(user.Name); }
            }
            foreach (BelveNex.Constructs.v11.UserGroupConstruct usergroup in _usergroups)
            {
                if (allowedUsers.Contains(usergroup.ID)) { names.Add(usergroup.Name); }
            }
            
            // No matches gives an empty string; for example, groups Ops and Admin give "Admin,
            // Ops".
            return string.Join(", ", names.OrderBy(n => n));
        }

        #endregion

        #region Property Changed Event
        public bool IsDirty
        {
            get;
            set;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                // The flag is only set after a handler is notified, so it tracks edits made while
                // a view is attached; nothing shown here clears it.
                this.IsDirty = true;
            }

        }
        #endregion
    }
}

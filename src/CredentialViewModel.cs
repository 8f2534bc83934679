/*
 * Holds a credential record for editing and display. Name, Value, Comment, IsEnabled and
 * AllowedUsers are loaded from the construct through their setters. Each setter raises
 * PropertyChanged, and while a listener is attached it also marks the model dirty.
 * SyncCredentialConstruct writes the edited fields back into the same construct object. Access
 * turns the comma-separated AllowedUsers IDs into a sorted list of user and group names, using the
 * lists given to the constructor.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI
{
    public class CredentialViewModel : INotifyPropertyChanged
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
        private string _value;
        /// <summary>
        /// Gets the value.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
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
        private bool _isEnabled;
        /// <summary>
        /// Gets a value indicating whether this <see cref="CredentialViewModel"/> is enabled.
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
                // Access is derived from AllowedUsers, so its change is raised too to make bound
                // views re-read the name list.
                OnPropertyChanged("Access");
            }
        }
        /// <summary>
        /// Computed on every read by GetUserNames; it has no backing field.
        /// </summary>
        public string Access { get { return GetUserNames(); } }
        private readonly List<BelveNex.Constructs.v11.UserConstruct> _users = new List<BelveNex.Constructs.v11.UserConstruct>();
        private readonly List<BelveNex.Constructs.v11.UserGroupConstruct> _usergroups = new List<BelveNex.Constructs.v11.UserGroupConstruct>();
        
        private BelveNex.Constructs.v11.CredentialConstruct _credentialConstruct;
        /// <summary>
        /// Gets the credential construct.
        /// </summary>
        public BelveNex.Constructs.v11.CredentialConstruct CredentialConstruct { get { return _credentialConstruct; } }
        #endregion

        #region Ctors

        /// <summary>
        /// The users and groups are copied into the model's own lists, so later changes to the
        /// caller's lists do not affect Access.
        /// </summary>
        public CredentialViewModel(BelveNex.Constructs.v11.CredentialConstruct credentialConstruct, List<BelveNex.Constructs.v11.UserConstruct> users, List<BelveNex.Constructs.v11.UserGroupConstruct> usergroups)
        {
            _users.AddRange(users);
            _usergroups.AddRange(usergroups);
            _id = credentialConstruct.ID;

            _credentialConstruct = credentialConstruct;
            LoadCredentialConstruct();
        }

        /// <summary>
        /// With this overload the user and group lists stay empty, so Access yields either the
        /// all-users text or an empty string.
        /// </summary>
        public CredentialViewModel(BelveNex.Constructs.v11.CredentialConstruct credentialConstruct)
        {
            _id = credentialConstruct.ID;

            _credentialConstruct = credentialConstruct;
            LoadCredentialConstruct();
        }

        #endregion

        /// <summary>
        /// Syncs the credential construct.
        /// </summary>
        public void SyncCredentialConstruct()
        {
            // Writes Name, Comment, Enabled and AllowedUsers back through the backing fields, so
            // no change notifications are raised and IsDirty is unchanged.
            _credentialConstruct.Name = _name;
            _credentialConstruct.Comment = _comment;
            _credentialConstruct.Enabled = _isEnabled;
            _credentialConstruct.AllowedUsers = _allowedUsers;
        }

        /// <summary>
        /// Loads the credential construct.
        /// </summary>
        public void LoadCredentialConstruct()
        {
            // Assigns through the setters so notifications fire; during construction no handler is
            // attached yet, so IsDirty stays false.
            Value = _credentialConstruct.Value;
            Name = _credentialConstruct.Name;
            Comment = _credentialConstruct.Comment;
            IsEnabled = _credentialConstruct.Enabled;
            AllowedUsers = _credentialConstruct.AllowedUsers;
        }

        #region User And Groups

        private string GetUserNames()
        {
            List<string> names = new List<string>();
            List<string> allowedUsers = new List<string>();

            // Null or empty AllowedUsers leaves the list empty, which gives an empty result unless
            // a name matches.
            if (!string.IsNullOrEmpty(AllowedUsers))
            {
                // Entries are compared exactly as split. For "a,b" the entries are "a" and "b",
                // but for "a, b" the second entry is " b" with its leading space.
                allowedUsers = AllowedUsers.Split(',').ToList();
            }
            //This is the Select * condition, just show ALL USERS
            if (allowedUsers.Contains("{CF0A8EFD-08A7-47b1-9A2A-335B743D284A}"))
            {
                return R.PropertyUCsEditCredentialsUCAllUsers;
            }

            foreach (BelveNex.Constructs.v11.UserConstruct user in _users)
            {
                // Users are matched before groups, but the final OrderBy mixes both into one
                // alphabetical list.
                if (allowedUsers.Contains(user.ID)) { names.Add(user.Name); }
            }
            foreach (BelveNex.Constructs.v11.UserGroupConstruct usergroup in _usergroups)
            {
                if (allowedUsers.Contains(usergroup.ID)) { names.Add(usergroup.Name); }
            }
            
            // For example, names Zed and Ann give "Ann, Zed".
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
        /// <summary>
        /// IsDirty is set only when a handler is attached, so changes made before any view
        /// subscribes do not mark the model dirty.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                this.IsDirty = true;
            }

        }
        #endregion
    }
}

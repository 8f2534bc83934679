/*
 * Wraps a ConstantConstruct for two-way binding. LoadConstantConstruct copies the construct's
 * fields into notifying properties, the user edits those properties, and SyncConstantConstruct
 * writes the edited values back into the same construct object. Edits stay in the view model's
 * fields until a sync. ID is fixed at construction, and IsServerValue takes part in neither the
 * load nor the sync.
 */
using BelveNex.Constructs.v11;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace BelveNex.SMC.GUI
{
    public class ConstantViewModel : INotifyPropertyChanged
    {
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Variables
        private string _name;
        private string _value;
        private string _comment;
        private bool _isEnabled;
        private string _id;
        private bool _isHidden;
        private bool _isEncrypted;
        private string _clearTextValue;
        private bool _isServerValue;
        private ConstantConstruct _constantConstruct;
        #endregion

        #region Properties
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
        public string ID
        {
            get { return _id; }
        }
        public bool IsHidden
        {
            get { return _isHidden; }
            set { _isHidden = value; OnPropertyChanged("IsHidden"); }
        }
        public bool IsEncrypted
        {
            get { return _isEncrypted; }
            set { _isEncrypted = value; OnPropertyChanged("IsEncrypted"); }
        }
        /// <summary>
        /// Setting the clear text also overwrites Value and raises Value's notification before
        /// ClearTextValue's, so the shown value follows the clear text.
        /// </summary>
        public string ClearTextValue
        {
            get { return _clearTextValue; }
            set
            {
                _clearTextValue = value;
                Value = value;
                OnPropertyChanged("ClearTextValue");
            }
        }
        public bool IsServerValue
        {
            get { return _isServerValue; }
            set { _isServerValue = value; OnPropertyChanged("IsServerValue"); }
        }
        public ConstantConstruct ConstantConstruct
        {
            get { return _constantConstruct; }
        }
        #endregion

        #region Constructors
        public ConstantViewModel(ConstantConstruct constantConstruct, bool isServerValue)
        {
            // Dereferences the construct at once, so a null argument throws NullReferenceException
            // before any field is set.
            _id = constantConstruct.ID;
            _constantConstruct = constantConstruct;
            _isServerValue = isServerValue;
            // Fills the properties immediately, so a new view model already mirrors the construct.
            LoadConstantConstruct();
}
        #endregion

        #region Exposed Methods
        /// <summary>
        /// Syncronizes the ConstantConstruct provided in the constructor with any user changes
        /// </summary>
        public void SyncConstantConstruct()
        {
            //update ConstantConstruct with any changes made
            _constantConstruct.Value = _value;
            // Value and ClearTextValue are written from separate fields, so the construct receives
            // whatever each one holds, even when a later Value edit has made them differ.
            _constantConstruct.Name = _name;
            _constantConstruct.Comment = _comment;
            _constantConstruct.Enabled = _isEnabled;
            _constantConstruct.Hidden = _isHidden;
            _constantConstruct.Encrypted = _isEncrypted;
            _constantConstruct.ClearTextValue = _clearTextValue;
        }
        /// <summary>
        /// Reassigns every property except ID and IsServerValue from the construct and notifies the
        /// view, so calling it again discards unsynced edits.
        /// </summary>
        public void LoadConstantConstruct()
        {
            Value = _constantConstruct.Value;
            Name = _constantConstruct.Name;
            Comment = _constantConstruct.Comment;
            IsEnabled = _constantConstruct.Enabled;
            IsHidden = _constantConstruct.Hidden;
            IsEncrypted = _constantConstruct.Encrypted;
            // Runs last, so it replaces the Value just loaded with the construct's clear text; for
            // example, Value "x1" and ClearTextValue "abc" leave Value as "abc".
            ClearTextValue = _constantConstruct.ClearTextValue;
        }
        #endregion
    }
}

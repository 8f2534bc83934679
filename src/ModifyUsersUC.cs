/*
 * Adds or edits a single user: its name, and whether its password is checked locally or through
 * the directory option. BindData loads the current user from the operation manager and fills the
 * form, and ValidateData checks the input. UnbindData copies the form back onto that user before
 * btnApply_Click saves it. m_CachedPassword and m_passwordChanged let an edit keep the stored
 * cipher when the password boxes are left untouched.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;
using System.Timers;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for ModifyUsersUC.xaml.
    /// </summary>
    public partial class ModifyUsersUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Class variables.
        /// </summary>
        private String m_CachedPassword;
        /// <summary>
        /// Whether the password boxes hold a new password that must be checked and stored; any
        /// change to mskPassword sets it.
        /// </summary>
        private bool m_passwordChanged;
        private ActionType m_Action;
        /// <summary>
        /// Single-use timer that delays focusing the name box for a new user.
        /// </summary>
        private Timer focusTimer;

        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="action"></param>
        public ModifyUsersUC(ActionType action)
        {
            InitializeComponent();
            m_Action = action;
            if (action == ActionType.Modify)
            {
                lblAction.Text = R.ModifyUsersUCModify;
            }
            else
            {
                // A new user has no stored password, so the password counts as changed and must be
                // entered.
                m_passwordChanged = true;
            }
            m_HelpTopic = HelpTopics.ModifyUser;
        }
        /// <summary>
        /// Bind data to UI.
        /// </summary>
        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();
            // The handler removes itself on its first call, so focus is set once, after the
            // controls have been laid out.
            txtUsername.LayoutUpdated += new EventHandler(Username_LayoutUpdated);

            if (m_Action == ActionType.Modify)
            {
                //bind operation manager current construct.
                m_OperationManager.CurrentConstruct = null;
                m_OperationManager.FetchConstruct(m_OperationManager.CurrentConstructInfo);

            }

            UserConstruct user = m_OperationManager.CurrentConstruct as UserConstruct;

            if (m_Action == ActionType.Modify)
            {
                txtUsername.Text = user.Username;

                // The user with this fixed ID cannot be switched to the directory option.
                if (user.ID == "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
                {
                    radADPassword.IsEnabled = false;
                    txtUsername.IsEnabled = false;//defautlUser can not modify its name.
                }
                else
                {
                    radADPassword.IsEnabled = true;
                    txtUsername.IsEnabled = true;
                }

                // Setting the password boxes raises PasswordChanged, which sets m_passwordChanged
                // to true. Each branch therefore assigns the flag after setting the boxes, so its
                // own value is the one that stays.
                if (user.ShouldValidateByAD())
                {
                    radADPassword.IsChecked = true;
                    mskPassword.Password = string.Empty;
                    mskReenter.Password = string.Empty;
                    // No cipher is stored for this user, so a local password must be typed.
                    m_CachedPassword = null;
                    m_passwordChanged = true;
                }
                else
                {
                    m_CachedPassword = user.CipherPassword;
                    // Six spaces stand in for the stored password. They trim to empty, so
                    // ValidateData's match check passes while the boxes are untouched, and
                    // UnbindData then restores the cached cipher.
                    mskPassword.Password = "      ";//set dummy.
                    mskReenter.Password = "      ";//set dummy.
                    m_passwordChanged = false;
                }
            }
        }

        /// <summary>
        /// Bind UI to user access object.
        /// </summary>
        public override void UnbindData()
        {
            UserConstruct user = (UserConstruct)m_OperationManager.CurrentConstruct;

            //combine ObjectConstruct with AutomationConstruct.
            AutomationConstruct construct = m_OperationManager.CurrentConstructInfo;
            construct.Name = txtUsername.Text.Trim();
            user.Username = txtUsername.Text.Trim();

            // With the local option, a typed password is stored trimmed; otherwise the cipher read
            // in BindData is put back unchanged. With the directory option, the fixed marker
            // string is written as the password.
            if (radBPAPassword.IsChecked.Value)
            {
                if (m_passwordChanged)
                {
                    user.Password = mskPassword.Password.Trim();
                }
                else
                {
                    user.CipherPassword = m_CachedPassword;
                }
            }
            else
            {
                user.Password = "<!*!>";
            }
        }

        /// <summary>
        /// validate data.
        /// true: ValidationData success.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateData()
        {
            String title = R.ModifyUsersUCValidationTitle;
            // The username must be non-empty after trimming.
            if (String.IsNullOrEmpty(txtUsername.Text.Trim()))
            {
                MessageBox.Show(R.ModifyUsersUCValidationUser, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtUsername.Focus();
                return false;
            }

            if (radBPAPassword.IsChecked.Value)
            {
                // Emptiness is checked only for a changed password. An untouched dummy passes the
                // match check because both boxes trim to empty.
                if (m_passwordChanged)
                {
                    if (String.IsNullOrEmpty(mskPassword.Password.Trim()) ||
                        String.IsNullOrEmpty(mskReenter.Password.Trim()))
                    {
                        MessageBox.Show(R.ModifyUsersUCValidationPassword, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                        mskPassword.Focus();
                        return false;
                    }
                }

                if (mskPassword.Password.Trim() != mskReenter.Password.Trim())
                {
                    MessageBox.Show(R.ModifyUsersUCValidationPasswordMatch, title, MessageBoxButton.OK, MessageBoxImage.Hand);
                    mskPassword.Focus();
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs once per BindData. For a new user it starts a 200 ms timer that focuses the name
        /// box. For an edit it focuses and selects the password when the local option is checked,
        /// else it focuses the directory radio button.
        /// </summary>
        private void Username_LayoutUpdated(object sender, EventArgs e)
        {
            txtUsername.LayoutUpdated -= new EventHandler(Username_LayoutUpdated);
            if (m_Action == ActionType.AddNew)
            {
                //create a timer
                focusTimer = new System.Timers.Timer(200);// set Interval to 200ms
                focusTimer.Elapsed += new ElapsedEventHandler(focusTimer_Elapsed);
                focusTimer.Start();
            }
            else
            {
                if (radBPAPassword.IsChecked.Value)
                {
                    mskPassword.SelectAll();
                    mskPassword.Focus();
                }
                else
                {
                    radADPassword.Focus();
                }
            }

        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, so the focus call is marshalled to
        /// the UI thread. Disposing the timer makes this its only tick.
        /// </summary>
        private void focusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //stop timer
            focusTimer.Dispose();

            this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                txtUsername.Focus();
            });
        }

        #region Event Handlers

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RaiseBackNavigationRequested();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        /// <summary>
        /// Validation runs first and stops everything on failure. UnbindData must run before the
        /// save so the saved user holds the form's values, and navigation back happens only after
        /// the save returns. Exceptions go to the shared handler.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (!ValidateData())
                {
                    //validate data error.
                    return;
                }

                UnbindData();
                m_OperationManager.SaveModifiedUsersInfo(m_Action, (UserConstruct)m_OperationManager.CurrentConstruct);
                RaiseBackNavigationRequested();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        /// <summary>
        /// Any edit marks the password as changed, including the ones BindData makes in code.
        /// </summary>
        private void mskPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            m_passwordChanged = true;
        }
        #endregion

    }
}

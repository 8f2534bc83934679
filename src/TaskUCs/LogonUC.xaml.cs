/*
 * Shows and edits the logon settings of the task that the operation manager has selected: which
 * account the task runs as when a user is logged on, logged off or locked, whether a default or a
 * given user is used, and whether it runs elevated. BindData fetches the task's properties and
 * copies them into the controls, and UnbindData copies the controls back into the same construct,
 * so BindData must run first. The inherit and override links fetch the properties again and switch
 * which panel is shown. ValidateData and the username and password event handlers show and clear
 * the inline error markers.
 */
using System;

using System.Windows;
using System.Windows.Controls;

using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.TaskUCs
{
    /// <summary>
    /// Interaction logic for LogonUC.xaml
    /// </summary>
    /// 
    public partial class LogonUC : PropertyDetailUCBase
    {
        public LogonUC()
        {
            InitializeComponent();
            // Sets the help topic for this page, one of the fields the base class keeps alongside
            // the server, workflow, agent and task IDs used for fetching.
            m_HelpTopic = HelpTopics.SMC_Properties_Task_Logon;
        }

        #region RegularMethods

        /// <summary>
        /// Sets up the page for use inside a wizard: it hides the header, footer and inheritance
        /// controls and enables the credential fields. Because HideInheritanceLinks enables
        /// pnlMain, a later UnbindData stores the logon properties as specified.
        /// </summary>
        public void WizardMode()
        {
            spHeader.Visibility = System.Windows.Visibility.Hidden;
            wpFooter.Visibility = Visibility.Hidden;

            HideInheritanceLinks();

            inheritedPanel.Visibility = System.Windows.Visibility.Hidden;

            spCredentials.IsEnabled = true;
        }

        #endregion

        #region Bindings

        public override void BindData()
        {
            // Only the task ID comes from the current construct info; the server, workflow and
            // agent IDs are the ones already held by the base class.
            m_TaskID = m_OperationManager.CurrentConstructInfo.ID;

            BindDataPart1(null);
        }

        /// <summary>
        /// Fetches the task properties again and rebinds the controls. A null prototype is used for
        /// a plain fetch, and InheritProperties passes the current construct instead.
        /// </summary>
        private void BindDataPart1(TaskPropertiesConstruct theTaskPrototype)
        {
            // Clears the current construct so that BindDataPart2 reads only what this fetch
            // produces, not a construct left over from an earlier bind.
            m_OperationManager.CurrentConstruct = null;

            m_OperationManager.FetchConstructProperties(ConstructType.Task_Properties, m_ServerID,
                                                        m_WorkflowID, m_AgentID, m_TaskID, theTaskPrototype);

            BindDataPart2();
        }

        /// <summary>
        /// Copies the construct that was just fetched into every control on the page.
        /// </summary>
        private void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();

            TaskPropertiesConstruct privateConstruct = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;

            m_InheritancePath = privateConstruct.LogonPropertiesInheritancePath;

            // Passes false so the panel only switches visibility. Passing true would call
            // BindDataPart1 again, which calls this method, and the calls would never end.
            if (privateConstruct.LogonPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

            // A value with no case leaves the combo at its previous selection.
            switch (privateConstruct.OnLogged)
            {
                case RunAsUser.System:
                    {
                        // The combo order is LogonAccount = 0, Interactive = 1, System = 2, and
                        // UnbindData must use the same order.
                        cboWhenLoggedOn.SelectedIndex = 2;
                        break;
                    }
                case RunAsUser.LogonAccount:
                    {
                        cboWhenLoggedOn.SelectedIndex = 0;
                        break;
                    }
                case RunAsUser.Interactive:
                    {
                        cboWhenLoggedOn.SelectedIndex = 1;
                        break;
                    }
            }

            switch (privateConstruct.OnLogoff)
            {
                case RunAsUser.None:
                    {
                        // The logged-off combo lists None, Interactive and System, so an OnLogoff
                        // of System selects index 2.
                        cboWhenLoggedOff.SelectedIndex = 0;
                        break;
                    }
                case RunAsUser.Interactive:
                    {
                        cboWhenLoggedOff.SelectedIndex = 1;
                        break;
                    }
                case RunAsUser.System:
                    {
                        cboWhenLoggedOff.SelectedIndex = 2;
                        break;
                    }
            }

            switch (privateConstruct.OnLocked)
            {
                case RunAsUser.None:
                    {
                        // The locked combo has four entries in the order None, Unlocked,
                        // Interactive, System.
                        cboWhenLocked.SelectedIndex = 0;
                        break;
                    }
                case RunAsUser.Unlocked:
                    {
                        cboWhenLocked.SelectedIndex = 1;
                        break;
                    }
                case RunAsUser.Interactive:
                    {
                        cboWhenLocked.SelectedIndex = 2;
                        break;
                    }
                case RunAsUser.System:
                    {
                        cboWhenLocked.SelectedIndex = 3;
                        break;
                    }
            }

            if (privateConstruct.UseLogonDefault)
            {
                radUseDefaultUser.IsChecked = true;
                radUseSpecifiedUser.IsChecked = false;

                // When the default user is used, the credential fields are blanked so that no
                // earlier values are shown.
                txtUsername.Text = string.Empty;
                mskPassword.Password = string.Empty;
                txtDomain.Text = string.Empty;
            }
            else
            {
                radUseDefaultUser.IsChecked = false;
                radUseSpecifiedUser.IsChecked = true;

                txtUsername.Text = privateConstruct.LogonUsername;
                mskPassword.Password = privateConstruct.LogonPassword;
                txtDomain.Text = privateConstruct.LogonDomain;
            }

            chkRunAsElevated.IsChecked = privateConstruct.RunAsElevated;
        }

        /// <summary>
        /// Writes the controls back into the construct that BindData fetched. Any combo with no
        /// selection, meaning an index of -1, leaves its property unchanged.
        /// </summary>
        public override void UnbindData()
        {
            TaskPropertiesConstruct privateConstruct = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // The enabled state of the main panel is stored as whether this task specifies its own
            // logon properties.
            privateConstruct.LogonPropertiesSpecified = pnlMain.IsEnabled;

            // When the parent ID equals this fixed GUID string, the construct gets a new ID, and
            // the current construct's ID becomes its parent.
            if (privateConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                privateConstruct.ID = Guid.NewGuid().ToString();
                privateConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }

            // This switch is the reverse of the OnLogged mapping in BindDataPart2: index 0 gives
            // LogonAccount, 1 gives Interactive and 2 gives System.
            switch (cboWhenLoggedOn.SelectedIndex)
            {
                case 0:
                    {
                        privateConstruct.OnLogged = RunAsUser.LogonAccount;
                        break;
                    }
                case 1:
                    {
                        privateConstruct.OnLogged = RunAsUser.Interactive;
                        break;
                    }
                case 2:
                    {
                        privateConstruct.OnLogged = RunAsUser.System;
                        break;
                    }
            }

            switch (cboWhenLoggedOff.SelectedIndex)
            {
                case 0:
                    {
                        privateConstruct.OnLogoff = RunAsUser.None;
                        break;
                    }
                case 1:
                    {
                        privateConstruct.OnLogoff = RunAsUser.Interactive;
                        break;
                    }
                case 2:
                    {
                        privateConstruct.OnLogoff = RunAsUser.System;
                        break;
                    }
            }

            switch (cboWhenLocked.SelectedIndex)
            {
                case 0:
                    {
                        privateConstruct.OnLocked = RunAsUser.None;
                        break;
                    }
                case 1:
                    {
                        privateConstruct.OnLocked = RunAsUser.Unlocked;
                        break;
                    }
                case 2:
                    {
                        privateConstruct.OnLocked = RunAsUser.Interactive;
                        break;
                    }
                case 3:
                    {
                        privateConstruct.OnLocked = RunAsUser.System;
                        break;
                    }
            }

            // If neither radio button is checked, UseLogonDefault and the stored credentials stay
            // as they were.
            if (radUseDefaultUser.IsChecked == true)
            {
                privateConstruct.UseLogonDefault = true;

                privateConstruct.LogonUsername = string.Empty;
                privateConstruct.LogonPassword = string.Empty;
                privateConstruct.LogonDomain = string.Empty;

            }

            if (radUseSpecifiedUser.IsChecked == true)
            {
                privateConstruct.UseLogonDefault = false;

                privateConstruct.LogonUsername = txtUsername.Text;
                privateConstruct.LogonPassword = mskPassword.Password;
                // The domain is read even when its field is disabled because the username contains
                // "@", so any text it still holds is saved.
                privateConstruct.LogonDomain = txtDomain.Text;
            }

            privateConstruct.RunAsElevated = (bool)chkRunAsElevated.IsChecked;
        }

        #endregion

        #region Validations

        private void ShowPasswordInvalid()
        {
            // The error border becomes 2 thick and the password box's own border drops to 0, so
            // only the highlighted border shows. ClearPasswordInvalid swaps these back to 0 and 1.
            pwdErrorBorder.BorderThickness = new Thickness(2);

            mskPassword.BorderThickness = new Thickness(0);

            passwordError.IsOpen = true;
        }

        private void ClearPasswordInvalid()
        {
            pwdErrorBorder.BorderThickness = new Thickness(0);

            mskPassword.BorderThickness = new Thickness(1);

            passwordError.IsOpen = false;
        }

        private void ShowUsernameInvalid()
        {
            userErrorBorder.BorderThickness = new Thickness(2);

            txtUsername.BorderThickness = new Thickness(0);

            usernameError.IsOpen = true;
        }

        private void ClearUsernameInvalid()
        {
            userErrorBorder.BorderThickness = new Thickness(0);

            txtUsername.BorderThickness = new Thickness(1);

            usernameError.IsOpen = false;
        }

        /// <summary>
        /// Returns false at the first failure, so at most one field is marked and focused at a
        /// time. For example, a username of "   " trims to empty, and the username error is shown
        /// before the password is checked.
        /// </summary>
        public override bool ValidateData()
        {
            //Only validate if the user is setting the username and password

            if (radUseSpecifiedUser.IsChecked.HasValue && radUseSpecifiedUser.IsChecked.Value)
            {
                if (string.IsNullOrEmpty(txtUsername.Text.Trim()))
                {
                    txtUsername.Focus();

                    ShowUsernameInvalid();

                    return false;
                }

                if (string.IsNullOrEmpty(mskPassword.Password.Trim()))
                {
                    mskPassword.Focus();

                    ShowPasswordInvalid();

                    return false;
                }
            }

            return true;
        }

        #endregion

        #region InheritAndOverriden Links

        /// <summary>
        /// Collapses the two rows that hold the inheritance links and leaves the main panel
        /// enabled.
        /// </summary>
        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;

            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }

        /// <summary>
        /// When called from the link, it marks the logon properties as not specified and fetches
        /// again with the current construct as the prototype. When called from BindDataPart2, it
        /// only shows the inherited panel.
        /// </summary>
        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                TaskPropertiesConstruct privateConstruct = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;

                privateConstruct.LogonPropertiesSpecified = false;

                BindDataPart1(privateConstruct);
            }

            //Change the link
            inheritedPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// When called from the link, it fetches again with no prototype. Either way, it hides the
        /// inherited panel.
        /// </summary>
        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                BindDataPart1(null);
            }

            //Change the link
            inheritedPanel.Visibility = Visibility.Hidden;
        }

        private void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

        private void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }

        #endregion

        /// <summary>
        /// A username that contains "@", such as "name@corp", disables the domain field. Any edit
        /// also removes the username error marker.
        /// </summary>
        private void txtUsername_TextChanged(object sender, RoutedEventArgs e)
        {
            if (txtUsername.Text.Contains("@"))
            {
                txtDomain.IsEnabled = false;
            }
            else
            {
                txtDomain.IsEnabled = true;
            }
            ClearUsernameInvalid();
        }

        private void mskPassword_PasswordChanged_1(object sender, RoutedEventArgs e)
        {
            ClearPasswordInvalid();
        }

        /// <summary>
        /// Leaving the field removes the error marker even if the password is still empty.
        /// </summary>
        private void mskPassword_LostFocus_1(object sender, RoutedEventArgs e)
        {
            ClearPasswordInvalid();
        }

        private void txtUsername_LostFocus_1(object sender, RoutedEventArgs e)
        {
            ClearUsernameInvalid();
        }
    }
}

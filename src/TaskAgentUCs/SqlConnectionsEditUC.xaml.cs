/*
 * Edits one SQL connection constant of an agent, either typed by hand or built with the OLE DB
 * Data Link dialog. BindData reloads the agent properties and decides whether the bound
 * ConstantViewModel is new or an existing entry. ValidateData checks the form and reloads the
 * agent again, and UnbindData writes the form into the view model and into that reloaded agent.
 * btnApply_Click runs these three in that order and sends the change. It then waits for the server
 * signal before navigating back and raising UpdateClicked. The text box shows MASKED_STRING in
 * place of any value that is not displayed in clear.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using MSDASC;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
    /// <summary>
    /// Interaction logic for SqlConnectionsEditUC.xaml
    /// </summary>
    public partial class SqlConnectionsEditUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Placeholder shown instead of a hidden value; UnbindData ignores the text box while it
        /// still holds exactly this string, and the key and checkbox handlers clear it.
        /// </summary>
        const string MASKED_STRING = @"●●●●●●";
        const string NULL_CONSTRUCT_ID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";

        /// <summary>
        /// Used only to give the Data Link dialog an owner window handle in btnBuild_Click.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// True when the bound view model has no matching entry in the agent's list; decides
        /// whether UnbindData appends or replaces.
        /// </summary>
        bool m_IsNew = true;

        #region Construction
        public SqlConnectionsEditUC()
        {
            InitializeComponent();
        }
        #endregion

        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();
            // Starts masked; only a manual, plain-text value replaces the mask below.
            txtValue.Text = MASKED_STRING;

            m_IsNew = true;
            txtTitle.Text = BelveNex.Resources.SMC.GUI.R.PropertyUCsEditSQLConnectionsUCAddTitle;

            m_AgentID = m_OperationManager.CurrentConstructInfo.ID;
            // CurrentConstruct is cleared before the fetch, so the cast two lines down reads the
            // agent properties just fetched and the match below runs against current data.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.AgentProperties, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, null);
            AgentPropertiesConstruct agentProperties = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // Populate values
            var viewModel = DataContext as ConstantViewModel;
            foreach (ConstantConstruct sqlConst in agentProperties.SqlConnectionConstants)
            {
                // Entries whose ParentID is NULL_CONSTRUCT_ID are skipped, so a view model
                // matching only such an entry stays new and is appended on save.
                if (sqlConst.ParentID != NULL_CONSTRUCT_ID)
                {
                    if (sqlConst.ID == viewModel.ID)
                    {
                        m_IsNew = false;
                        txtTitle.Text = BelveNex.Resources.SMC.GUI.R.PropertyUCsEditSQLConnectionsUCModifyTitle;
                        btnBuild.Content = BelveNex.Resources.SMC.GUI.R.PropertyUCsEditSQLConnectionsUCEditConnection;
                        break;
                    }
                }
            }

            // IsHidden selects data-link mode, otherwise manual mode; the plain-text box is the
            // inverse of IsEncrypted.
            rdoManual.IsChecked = !viewModel.IsHidden;
            rdoDataLink.IsChecked = viewModel.IsHidden;
            chkPlainText.IsChecked = !viewModel.IsEncrypted;

            // Example: manual with plain text shows the stored value, manual with encryption keeps
            // the mask, and data-link mode leaves the box empty.
            if (rdoManual.IsChecked.Value)
            {
                if (chkPlainText.IsChecked.Value)
                    txtValue.Text = viewModel.Value;
            }
            else
            {
                txtValue.Clear();
            }
        }
		
        public override void UnbindData()
        {
            // Relies on CurrentConstruct holding the agent fetched at the end of ValidateData,
            // which btnApply_Click runs first.
            AgentPropertiesConstruct agent = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
            // An agent whose ParentID is NULL_CONSTRUCT_ID gets a fresh ID and the current
            // construct as its parent before the change is saved.
            if (agent.ParentID == NULL_CONSTRUCT_ID)
            {
                agent.ID = Guid.NewGuid().ToString();
                agent.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }
            
            var viewModel = DataContext as ConstantViewModel;
            viewModel.IsHidden = rdoDataLink.IsChecked.Value;
            // In data link mode the value set by the Build dialog is kept. Only manual mode takes
            // the value from the text box, and only when the box no longer holds the mask.
            if (rdoManual.IsChecked.Value && txtValue.Text != MASKED_STRING)
            {
                viewModel.ClearTextValue = txtValue.Text;
            }
            viewModel.IsEncrypted = !chkPlainText.IsChecked.Value;
            // Pushes the edited view-model fields into viewModel.ConstantConstruct, which is the
            // object stored in the agent below.
            viewModel.SyncConstantConstruct();

            if (m_IsNew)
            {
                agent.SqlConnectionConstants.Add(viewModel.ConstantConstruct);
            }
            else
            {
                // Replaces the entry with the same ID in place, keeping its position; if none
                // matches, the list is left as it was.
                for (int i = 0; i < agent.SqlConnectionConstants.Count; i++)
                {
                    ConstantConstruct cons = (ConstantConstruct)agent.SqlConnectionConstants[i];
                    if (cons.ID == viewModel.ID)
                    {
                        agent.SqlConnectionConstants[i] = viewModel.ConstantConstruct;
                        break;
                    }
                }
            }
        }
		
        public override bool ValidateData()
        {
            var viewModel = this.DataContext as ConstantViewModel;
            // Checks run in order and stop at the first failure, focusing the control that needs
            // fixing.
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                MessageBox.Show(BelveNex.Resources.SMC.GUI.R.CommonValidationNoName, BelveNex.Resources.SMC.GUI.R.CommonValidationRenameError, MessageBoxButton.OK, MessageBoxImage.Stop);
                txtName.Focus();
                return false;
            }

            else if (rdoDataLink.IsChecked.Value && string.IsNullOrWhiteSpace(viewModel.ClearTextValue))
            {
                // Data-link mode needs a value set by the Build dialog; the text box is not
                // consulted here.
                MessageBox.Show(BelveNex.Resources.SMC.GUI.R.CommonValidationNoValue, BelveNex.Resources.SMC.GUI.R.CommonValidationNoValueTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                btnBuild.Focus();
                return false;
            }

            else if (rdoManual.IsChecked.Value && string.IsNullOrWhiteSpace(txtValue.Text))
            {
                // In manual mode the mask itself counts as a value, so an unchanged hidden entry
                // passes this check.
                MessageBox.Show(BelveNex.Resources.SMC.GUI.R.CommonValidationNoValue, BelveNex.Resources.SMC.GUI.R.CommonValidationNoValueTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
                txtValue.Focus();
                return false;
            }

            if (!StringManager.IsValidVariableName(txtName.Text, false))
            {
                MessageBox.Show(BelveNex.Resources.SMC.GUI.R.PropertiesDetailValidationNameInvalid, BelveNex.Resources.SMC.GUI.R.PropertyUCsServerUCsSQLConnectionsUC, MessageBoxButton.OK, MessageBoxImage.Stop);
                txtName.Focus();
                return false;
            }

            // Reloads the agent so the duplicate-name check sees the saved list; this fetched
            // agent is also the one UnbindData then changes.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.AgentProperties, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, null);
            AgentPropertiesConstruct agent = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
            foreach (ConstantConstruct cons in agent.SqlConnectionConstants)
            {
                // Names compare case-insensitively and the entry being edited is skipped: a new
                // "Main" conflicts with an existing "main", but renaming that same entry from
                // "main" to "Main" passes.
                if (cons.ID != viewModel.ID && cons.Name.ToLower() == txtName.Text.ToLower())
                {
                    MessageBox.Show(BelveNex.Resources.SMC.GUI.R.CommonValidationNameConflict, BelveNex.Resources.SMC.GUI.R.CommonValidationRenameError, MessageBoxButton.OK, MessageBoxImage.Stop);
                    txtName.Focus();
                    return false;
                }
            }
			
            return true;
        }

        private void btnBuild_Click(object sender, RoutedEventArgs e)
        {
            string connstr = string.Empty;

            ConstantViewModel viewModel = this.DataContext as ConstantViewModel;
            // Pressing Build switches the model to a hidden, unencrypted value even if the dialog
            // is then cancelled.
            viewModel.IsEncrypted = false;
            viewModel.IsHidden = true;
            connstr = viewModel.ClearTextValue;

            try
            {
                MSDASC.DataLinks DataLinks = new MSDASC.DataLinksClass();
                DataLinks.hWnd = (int)GetForegroundWindow();

                ADODB.Connection Connection = null;

                // With no stored string the dialog starts blank; otherwise it opens on the current
                // string.
                if (string.IsNullOrEmpty(connstr))
                {
                    // Prompt
                    ADODB.Connection tempConn = DataLinks.PromptNew() as ADODB.Connection;
                    if (tempConn != null) connstr = tempConn.ConnectionString;
                }
                else
                {
                    Connection = new ADODB.Connection();
                    Connection.ConnectionString = connstr;
                    object obj = Connection;
                    try
                    {
                        // PromptEdit returns false on cancel, leaving connstr unchanged; if it
                        // throws, a blank dialog is shown instead.
                        bool status = DataLinks.PromptEdit(ref obj);
                        if (status)
                            connstr = Connection.ConnectionString;
                    }
                    catch
                    {
                        ADODB.Connection tempConn = DataLinks.PromptNew() as ADODB.Connection;
                        if (tempConn != null) connstr = tempConn.ConnectionString;
                    }
                }

                // After a cancel this writes back the value read at the start (or an empty
                // string), so the stored value is not lost.
                viewModel.ClearTextValue = connstr;
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Task Administrator 2022", ex);
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ConstantViewModel viewModel = this.DataContext as ConstantViewModel;
                // Clears both the stored value and the text box; any error here is ignored.
                viewModel.ClearTextValue = string.Empty;
                this.txtValue.Clear();
            }
            catch
            {
            }
        }

        private void txtValue_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The first key press in a masked box empties it, so typing replaces the mask instead
            // of adding to it.
            if (txtValue.Text.Contains("●"))
                txtValue.Clear();
        }

        private void chkPlainText_Unchecked(object sender, RoutedEventArgs e)
        {
            // For an existing entry, unticking plain text removes the mask; a new entry's box is
            // left as it is.
            if (m_IsNew == false && txtValue.Text.Contains("●"))
                txtValue.Clear();
        }

        protected override void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ValidateData())
                {
                    UnbindData();
                    m_OperationManager.AcceptChangesToCurrentConstruct();
                    // Subscribes before sending, so a response signalled during the send is still
                    // handled.
                    m_OperationManager.SignalResponseReceived += new EventHandler(OperationManager_SignalResponseReceived);
                    m_OperationManager.SendCurrentConstructsChanges();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        void OperationManager_SignalResponseReceived(object sender, EventArgs e)
        {
            // Removing a new delegate for the same method and target detaches the handler, so each
            // Apply handles one response.
            m_OperationManager.SignalResponseReceived -= new EventHandler(OperationManager_SignalResponseReceived);
            // Navigates back first, then UpdateClicked lets the list page rebind.
            RaiseBackNavigationRequested();
            RaiseUpdateClicked();
        }
    }
}

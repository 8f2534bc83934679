/*
 * Lets the user add or modify one constant in a server's property set, working on the
 * ConstantViewModel held in DataContext. BindData refetches the server properties and compares the
 * model's ID with the existing constants to choose add or modify mode, then fills the value box.
 * On Apply, ValidateData checks the name and value, UnbindData writes the model into the server's
 * constant list, and the changes are accepted and sent. When the operation manager signals a
 * response, the control navigates back and raises its update event.
 */
using System;
using System.Windows;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.ServerUCs
{
    public partial class ConstantsEditUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Set by BindData and read by UnbindData, so UnbindData must follow a BindData on the same
        /// model; left at its default of true, UnbindData would append rather than replace.
        /// </summary>
        private bool m_IsNew = true;

        public ConstantsEditUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.ServerConstants;
        }

        public override void BindData()
        {
            UCScrollViewer.ScrollToHome();
            m_IsNew = true;
            txtTitle.Text = R.PropertyUCsEditConstantsUCAddTitle;

            // Cleared before the fetch so that CurrentConstruct holds only what FetchConstruct
            // loads for this ID, which the cast below expects to be a ServerPropertiesConstruct.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(ConstructType.ServerProperties, ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID);
            ServerPropertiesConstruct server = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;
            ConstantViewModel model = this.DataContext as ConstantViewModel;

            // A constant sharing the model's ID switches to modify mode; no match, including an
            // empty list, leaves add mode.
            foreach (ConstantConstruct constant in server.Constants)
            {
                if (constant.ID == model.ID)
                {
                    m_IsNew = false;
                    txtTitle.Text = R.PropertyUCsEditConstantsUCModifyTitle;
                    break;
                }
            }

            txtValue.Text = model.Value;
        }

        public override void UnbindData()
        {
            ServerPropertiesConstruct server = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;
            ConstantViewModel model = this.DataContext as ConstantViewModel;
            // Copied into the model before SyncConstantConstruct so that the synced construct
            // carries the typed value.
            model.ClearTextValue = txtValue.Text;
            model.SyncConstantConstruct();
            // The same literal ParentID string is compared in TaskIsolationUC.UnbindData.
            model.ConstantConstruct.ParentID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";

            if (m_IsNew)
            {
                server.Constants.Add(model.ConstantConstruct);
            }
            else
            {
                // Replaces the matching entry in place so the constant keeps its position; if no
                // ID matches, the list is left unchanged.
                for (int i = 0; i < server.Constants.Count; i++)
                {
                    ConstantConstruct existing = (ConstantConstruct)server.Constants[i];
                    if (existing.ID == model.ID)
                    {
                        server.Constants[i] = model.ConstantConstruct;
                        break;
                    }
                }
            }
        }

        public override bool ValidateData()
        {
            ConstantViewModel model = this.DataContext as ConstantViewModel;

            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                MessageBox.Show(R.CommonValidationNoName, R.CommonValidationRenameError, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtName.Focus();
                return false;
            }

            // Uses IsNullOrEmpty, so a value of only spaces passes, while a name of only spaces
            // fails the check above.
            if (string.IsNullOrEmpty(txtValue.Text))
            {
                MessageBox.Show(R.CommonValidationNoValue, R.CommonValidationNoValueTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtValue.Focus();
                return false;
            }

            if (!StringManager.IsValidVariableName(txtName.Text, false))
            {
                MessageBox.Show(R.PropertiesDetailValidationNameInvalid, R.PropertyUCsServerUCsSQLConnectionsUC, MessageBoxButton.OK, MessageBoxImage.Hand);
                txtName.Focus();
                return false;
            }

            ServerPropertiesConstruct server = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;
            foreach (ConstantConstruct constant in server.Constants)
            {
                // Compares names after ToLower and skips the model's own entry by ID. For example,
                // renaming its own "Port" to "port" passes, but another constant named "PORT"
                // conflicts.
                if (constant.ID != model.ID && constant.Name.ToLower() == model.Name.ToLower())
                {
                    MessageBox.Show(R.CommonValidationNameConflict, R.CommonValidationRenameError, MessageBoxButton.OK, MessageBoxImage.Hand);
                    txtName.Focus();
                    return false;
                }
            }

            return true;
        }

        protected override void btnApply_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ValidateData())
                {
                    UnbindData();
                    m_OperationManager.AcceptChangesToCurrentConstruct();
                    // Subscribed only after the changes are accepted and just before sending, so
                    // the handler catches the response to this send.
                    m_OperationManager.SignalResponseReceived += OperationManager_SignalResponseReceived;
                    m_OperationManager.SendCurrentConstructsChanges();
                }
            }
            catch (Exception ex)
            {
                // Any exception from validating, unbinding or sending is handed to
                // ExceptionManager instead of leaving the click handler.
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void OperationManager_SignalResponseReceived(object sender, EventArgs e)
        {
            // Unsubscribes on the first signal so that later signals from the shared operation
            // manager do not navigate again.
            m_OperationManager.SignalResponseReceived -= OperationManager_SignalResponseReceived;
            RaiseBackNavigationRequested();
            RaiseUpdateClicked();
        }
    }
}

/*
 * Code-behind for a WPF panel that edits a task's error-notification email settings. BindData
 * takes the task ID from the operation manager, then BindDataPart1 fetches the task's properties
 * and BindDataPart2 copies them into the controls. UnbindData writes the controls back to the same
 * CurrentConstruct, so it relies on BindData having run first. The inherit and override links
 * refetch the task, and each updates which panel is shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;


namespace BelveNex.SMC.GUI.TaskUCs
{
    /// ------------------------------------------------------------
    /// <summary>
    /// This UserControl is the codebehind class for the
    /// ErrorNotificationsUC user control.
    /// </summary>
    /// ------------------------------------------------------------
    public partial class ErrorNotificationUC : PropertyDetailUCBase
    {
		/// ---------------------------------------------------------------
		/// <summary>Constructor</summary>
		/// ---------------------------------------------------------------
		public ErrorNotificationUC() : base()
		{
			InitializeComponent();
			m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.MA_SVR_1_0_L_Error_Tab;
			txtNoteStart.Text = string.Format(BelveNex.Resources.SMC.GUI.R.PropertyUCsErrorNotificationUCNoteStart, BelveNex.Resources.SMC.GUI.R.PropertyUCsServerUCsNotificationsUC);
		}


        /// ---------------------------------------------------------
        /// <summary>
        /// This method will set the properties of the user controls
        /// using the m_OperationManager
        /// </summary>
        /// ---------------------------------------------------------
        public override void BindData()
        {
            // The task ID is captured once here and reused by every later refetch that the inherit
            // and override handlers trigger.
            m_TaskID = m_OperationManager.CurrentConstructInfo.ID;
            BindDataPart1(null);
        }

        private void BindDataPart1(TaskPropertiesConstruct theTaskPrototype)
        {
            // CurrentConstruct is cleared before the fetch because BindDataPart2 casts whatever
            // CurrentConstruct holds once the fetch returns.
            m_OperationManager.CurrentConstruct = null;
            // The task ID fills three ID positions. The prototype is null on a normal load, or the
            // edited construct when the user chooses to inherit.
            m_OperationManager.FetchConstructProperties(ConstructType.TaskObject, m_ServerID, m_TaskID, m_TaskID, m_TaskID, theTaskPrototype);
            BindDataPart2();
        }

        public void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();
            TaskPropertiesConstruct objPC = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;

            m_InheritancePath = objPC.ErrorNotificationPropertiesInheritancePath;
            // Both calls pass false, so they only switch the inherited panel's visibility and do
            // not start another fetch inside this bind.
            if (objPC.ErrorNotificationPropertiesSpecified) OverrideProperties(false);
            else InheritProperties(false);

            // Only an exact empty string clears the checkbox. A null address would still leave it
            // checked.
            if (objPC.ErrorNotifyEmailToAddress == "")
                chkEmail.IsChecked = false;
            else
                chkEmail.IsChecked = true;
            txtTo.Text = objPC.ErrorNotifyEmailToAddress;
            txtFrom.Text = objPC.ErrorNotifyEmailFromAddress;
        }

        /// -----------------------------------------------------
        /// <summary>
        /// Takes the properties from the controls and assigns them
        /// to the current construct
        /// </summary>
        /// <seealso cref="BindData()"/>
        /// -----------------------------------------------------
        public override void UnbindData()
        {
            TaskPropertiesConstruct objPC = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;
            // The main panel's enabled state records whether these settings override the inherited
            // ones. HideInheritanceLinks forces it on, so the settings are then always saved as
            // specified.
            objPC.ErrorNotificationPropertiesSpecified = pnlMain.IsEnabled;

            // When the parent ID equals this fixed GUID string, the construct gets a new random ID
            // and is re-parented under the current construct's ID.
            if (objPC.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                objPC.ID = Guid.NewGuid().ToString();
                objPC.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }


            // IsChecked is nullable, and a null value is treated like unchecked.
            if (chkEmail.IsChecked.HasValue && chkEmail.IsChecked.Value)
            {
                objPC.ErrorNotifyEmailToAddress = txtTo.Text;
                objPC.ErrorNotifyEmailFromAddress = txtFrom.Text;
            }
            else
            {
                // Both addresses are cleared whenever email is off, so text typed while the box
                // was unchecked is discarded.
                objPC.ErrorNotifyEmailToAddress = string.Empty;
                objPC.ErrorNotifyEmailFromAddress = string.Empty;
            }
        }

        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;
            // Setting both top grid rows to zero height hides the inherit and override links
            // without removing them.
            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                TaskPropertiesConstruct taskProperties = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;
                // The construct is marked as not specified before being passed back as the fetch
                // prototype.
                taskProperties.ErrorNotificationPropertiesSpecified = false;
                BindDataPart1(taskProperties);
            }

            inheritedPanel.Visibility = Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            //Only do a DB call if this is spefically called from the user's click event.
            //Otherwise, this method is called during the BindData event, and we don't
            //need to do double DB calls.
            if (CalledFromEventHandler)
            {
                // A null prototype makes the refetch load the task's own stored properties.
                BindDataPart1(null);
            }

            inheritedPanel.Visibility = Visibility.Collapsed;
        }

        private void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

        private void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }

    }
}

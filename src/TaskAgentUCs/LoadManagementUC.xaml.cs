/*
 * Property panel for an agent's load-management settings. BindData records the current agent ID
 * and fetches that agent's properties through the operation manager. It then shows or hides the
 * inherited notice depending on whether load-management properties are specified, and loads the
 * running-task limit into the numeric control. UnbindData writes the panel's enabled state and the
 * limit back onto the same current construct. The inherit and override links fetch the properties
 * again through the same path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using ADODB;

using BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
    /// <summary>
    /// Interaction logic for LoadManagementUC.xaml
    /// </summary>
    public partial class LoadManagementUC : PropertyDetailUCBase
    {
    	#region Constructor

        /// <summary>
        /// Initializes the UC.
        /// </summary>
        public LoadManagementUC()
        {
            InitializeComponent();

            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.AgentLoadManagementPropertyPanelAgent;
        }

        #endregion

        #region Public Methods

        public override void BindData()
        {
            // The agent ID is cached here because BindDataPart1 reuses it on every later fetch
            // triggered by the inherit and override links.
            m_AgentID = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID;

            BindDataPart1(null);
        }

        private void BindDataPart1(AgentPropertiesConstruct theAgentPrototype)
        {
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.Agent, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, theAgentPrototype);
            BindDataPart2();
        }

        private void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();

            AgentPropertiesConstruct theAgentConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
            m_InheritancePath = theAgentConstruct.LoadManagementPropertiesInheritancePath;

            // Passing false keeps these calls from fetching again, which would loop back into
            // BindDataPart1.
            if (theAgentConstruct.LoadManagementPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

            numLimitTasks.Value = theAgentConstruct.MaxRunningTasks;
        }

        public override void UnbindData()
        {
            AgentPropertiesConstruct theAgentConstruct =
                (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // Specified is taken from pnlMain.IsEnabled, so whatever enables the panel decides
            // whether these settings are stored as specified.
            theAgentConstruct.LoadManagementPropertiesSpecified = pnlMain.IsEnabled;

            // When ParentID equals this fixed GUID, the construct gets a new ID and is parented
            // under the current construct info's ID.
            if (theAgentConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                theAgentConstruct.ID = Guid.NewGuid().ToString();
                theAgentConstruct.ParentID = ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID;
            }

            // The numeric control's value is cast to int when it is stored.
            theAgentConstruct.MaxRunningTasks = (int)numLimitTasks.Value;
        }

        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;

            // Zero-height rows hide the inheritance-link rows while the enabled panel stays
            // editable.
            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }
        #endregion

        #region Events and Event Handlers

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                AgentPropertiesConstruct theAgentConstruct =
                    (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
                // The flag is cleared on the current construct before that construct is passed as
                // the prototype for the new fetch.
                theAgentConstruct.LoadManagementPropertiesSpecified = false;
                BindDataPart1(theAgentConstruct);
            }

            inheritedPanel.Visibility = Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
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

        #endregion
    }
}

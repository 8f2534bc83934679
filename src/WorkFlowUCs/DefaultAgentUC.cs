/*
 * Shows and edits the default agent of the workflow selected in the operation manager, either
 * inherited along an inheritance path or overridden locally. BindData fetches the workflow's
 * properties into the manager's shared CurrentConstruct, then fills a combo box with agent names
 * and selects the workflow's current agent. UnbindData writes the panel state and the chosen agent
 * back into that same construct. The inherit and override links refetch the properties, and the
 * construct's Specified flag decides which mode the panel shows.
 */
using System;
using System.Linq;
using System.Windows;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;
using System.Windows.Controls;

namespace BelveNex.SMC.GUI.WorkFlowUCs
{
    public partial class DefaultAgentUC : PropertyDetailUCBase
    {
        public DefaultAgentUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.PropertiesWorkflowDefaultAgent;
        }

        public override void BindData()
        {
            m_WorkflowID = m_OperationManager.CurrentConstructInfo.ID;
            BindDataPart1(null);
        }

        private void BindDataPart1(WorkflowPropertiesConstruct theWorkflowPrototype)
        {
            // CurrentConstruct is cleared before the fetch, and BindDataPart2 casts it straight
            // after, so the fetch must leave a WorkflowPropertiesConstruct there or the property
            // reads in BindDataPart2 throw.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.Workflow, m_ServerID, m_WorkflowID, m_WorkflowID, m_TaskID, theWorkflowPrototype);

            BindDataPart2();
        }

        private void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();

            var theWorkflowConstruct = (WorkflowPropertiesConstruct)m_OperationManager.CurrentConstruct;
            m_InheritancePath = theWorkflowConstruct.DefaultAgentPropertiesInheritancePath;
            // Passing false stops these calls from refetching, which would otherwise re-enter
            // BindDataPart1 and this method.
            if (theWorkflowConstruct.DefaultAgentPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

            cboDefaultAgent.Items.Clear();
            cboDefaultAgent.SelectedIndex = -1;

            // Names are added from Z to A. The selected item is the name of the agent whose ID
            // equals DefaultAgentID; if no agent matches, the combo stays at index -1.
            foreach (var theAgent in m_OperationManager.Agents.OrderByDescending(AgentConstruct => AgentConstruct.Name))
            {
                cboDefaultAgent.Items.Add(theAgent.Name);

                if (theAgent.ID == theWorkflowConstruct.DefaultAgentID)
                    cboDefaultAgent.SelectedItem = theAgent.Name;
            }
        }

        public override void UnbindData()
        {
            var theWorkflowConstruct = (WorkflowPropertiesConstruct)m_OperationManager.CurrentConstruct;
            // The enabled state of pnlMain records whether this workflow overrides (true) or
            // inherits (false) its default agent.
            theWorkflowConstruct.DefaultAgentPropertiesSpecified = pnlMain.IsEnabled;

            // When ParentID equals this literal GUID, the construct gets a fresh ID and is
            // re-parented under the workflow being edited.
            if (theWorkflowConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                theWorkflowConstruct.ID = Guid.NewGuid().ToString();
                theWorkflowConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }

            // The first agent whose name equals the selected text supplies DefaultAgentID. With
            // nothing selected no name matches, and DefaultAgentID keeps its fetched value.
            foreach (var theAgent in m_OperationManager.Agents)
            {
                string strDefaultAgent = (string)cboDefaultAgent.SelectedItem;
                if (strDefaultAgent == theAgent.Name)
                {
                    theWorkflowConstruct.DefaultAgentID = theAgent.ID;
                    break;
                }
            }
        }

        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;

            // Collapsing the first two grid rows hides the inherit and override links, and
            // enabling pnlMain means UnbindData will save the setting as specified.
            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                // The reference is taken before BindDataPart1 clears CurrentConstruct. It is then
                // passed as the prototype for the refetch, with its Specified flag turned off.
                var theWorkflowPrototype = (WorkflowPropertiesConstruct)m_OperationManager.CurrentConstruct;
                theWorkflowPrototype.DefaultAgentPropertiesSpecified = false;
                BindDataPart1(theWorkflowPrototype);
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
    }
}

/*
 * Shows and edits a workflow's concurrency and priority settings, inherited or overridden in the
 * same way as the other workflow property panels. BindDataPart2 reads the fetched
 * WorkflowPropertiesConstruct and copies its failure action, priority action, maximum instance
 * count and wait timeout into a new WorkflowPrioritiesUC. It also checks one of three radio
 * buttons for the concurrency type. rad_Checked moves that single child control into the panel
 * under whichever limiting radio is checked, and UnbindData copies its values and the radio choice
 * back into the shared construct. BindData has to run before UnbindData or rad_Checked, since both
 * use the child control it creates.
 */
using System;
using System.Windows;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.WorkFlowUCs
{
    public partial class PriorityUC : PropertyDetailUCBase
    {
        /// <summary>
        /// This control is rebuilt on every bind. It holds the edited priority values and sits in
        /// at most one of the two radio panels at a time.
        /// </summary>
        private PriorityUCs.WorkflowPrioritiesUC m_WorkflowPrioritiesUC;

        public PriorityUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.PropertiesWorkflowWorkflowPriority;
        }

        public override void BindData()
        {
            m_WorkflowID = m_OperationManager.CurrentConstructInfo.ID;
            BindDataPart1(null);
        }

        private void BindDataPart1(WorkflowPropertiesConstruct theWorkflowPrototype)
        {
            // CurrentConstruct is cleared before the fetch, and BindDataPart2 casts it right
            // after, so the fetch must fill it with a WorkflowPropertiesConstruct.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.Workflow, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, theWorkflowPrototype);

            BindDataPart2();
        }

        private void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();

            var theWorkflowConstruct = (WorkflowPropertiesConstruct)m_OperationManager.CurrentConstruct;

            m_InheritancePath = theWorkflowConstruct.PriorityPropertiesInheritancePath;
            // False keeps these calls from refetching and re-entering this method.
            if (theWorkflowConstruct.PriorityPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

            m_WorkflowPrioritiesUC = new PriorityUCs.WorkflowPrioritiesUC
            {
                WorkflowFailureAction = theWorkflowConstruct.WorkflowFailureAction,
                PriorityAction = theWorkflowConstruct.PriorityAction,
                MaxWorkflowInstances = theWorkflowConstruct.MaxWorkflowInstances,
                PriorityWaitTimeOut = theWorkflowConstruct.PriorityWaitTimeOut
            };
                

            // All three radios are unchecked first, so a ConcurrencyType outside the three cases
            // leaves none checked, which UnbindData then saves as Always.
            radAlwaysRun.IsChecked = false;
            radRunOnTotalWorkflows.IsChecked = false;
            radRunOnWorkflowInstances.IsChecked = false;

            switch (theWorkflowConstruct.ConcurrencyType)
            {
                case CountLimitationType.Always:
                    radAlwaysRun.IsChecked = true;
                    break;
                case CountLimitationType.Total:
                    radRunOnTotalWorkflows.IsChecked = true;
                    break;
                case CountLimitationType.PerWorkflow:
                    radRunOnWorkflowInstances.IsChecked = true;
                    break;
            }
        }

        public override void UnbindData()
        {
            var theWorkflowConstruct = (WorkflowPropertiesConstruct)m_OperationManager.CurrentConstruct;

            // An enabled pnlMain marks the priority settings as specified here rather than
            // inherited.
            theWorkflowConstruct.PriorityPropertiesSpecified = pnlMain.IsEnabled;

            // When ParentID equals this literal GUID, the construct gets a new ID and is
            // re-parented under the workflow being edited.
            if (theWorkflowConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                theWorkflowConstruct.ID = Guid.NewGuid().ToString();
                theWorkflowConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID; 
            }

            // These values come from the child control, not from the construct, so edits made
            // inside it are kept even when it is not currently shown.
            theWorkflowConstruct.WorkflowFailureAction = m_WorkflowPrioritiesUC.WorkflowFailureAction;
            theWorkflowConstruct.PriorityWaitTimeOut = m_WorkflowPrioritiesUC.PriorityWaitTimeOut;
            theWorkflowConstruct.PriorityAction = m_WorkflowPrioritiesUC.PriorityAction;
            theWorkflowConstruct.MaxWorkflowInstances = m_WorkflowPrioritiesUC.MaxWorkflowInstances;
            theWorkflowConstruct.PriorityWaitTimeOut = m_WorkflowPrioritiesUC.PriorityWaitTimeOut;

            // IsChecked is nullable, so a radio counts only when it holds true. PerWorkflow is
            // tested before Total, and if neither is checked the result is Always.
            if (radRunOnWorkflowInstances.IsChecked.HasValue && radRunOnWorkflowInstances.IsChecked.Value)
            {
                theWorkflowConstruct.ConcurrencyType = CountLimitationType.PerWorkflow;
            }
            else if (radRunOnTotalWorkflows.IsChecked.HasValue && radRunOnTotalWorkflows.IsChecked.Value)
            {
                theWorkflowConstruct.ConcurrencyType = CountLimitationType.Total;
            }
            else
            {
                theWorkflowConstruct.ConcurrencyType = CountLimitationType.Always;
            }
        }

        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;

            // Hiding the first two rows removes the inherit and override links, and the enabled
            // pnlMain makes UnbindData save the settings as specified.
            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                // The construct is captured before BindDataPart1 nulls CurrentConstruct, then
                // reused as the prototype with its Specified flag cleared.
                var theWorkflowPrototype = (WorkflowPropertiesConstruct)m_OperationManager.CurrentConstruct;
                theWorkflowPrototype.PriorityPropertiesSpecified = false;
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

        private void rad_Checked(object sender, RoutedEventArgs e)
        {
            // Both panels are emptied first because the one WorkflowPrioritiesUC instance can have
            // only one parent. Adding it to one panel while it still sits in the other would
            // throw.
            pnlRunOnTotalWorkflows.Children.Clear();
            pnlRunOnWorkflowInstances.Children.Clear();

            // With Always checked, neither branch runs, so the child control ends up in no panel
            // and keeps the values it was given when bound.
            if (radRunOnTotalWorkflows.IsChecked.HasValue && radRunOnTotalWorkflows.IsChecked.Value)
            {
                m_WorkflowPrioritiesUC.IsMaxWorkflowInstancesVisible = true;
                pnlRunOnTotalWorkflows.IsEnabled = true;
                pnlRunOnTotalWorkflows.Children.Add(m_WorkflowPrioritiesUC);
            }
            else if (radRunOnWorkflowInstances.IsChecked.HasValue && radRunOnWorkflowInstances.IsChecked.Value)
            {
                m_WorkflowPrioritiesUC.IsMaxWorkflowInstancesVisible = true;
                pnlRunOnWorkflowInstances.IsEnabled = true;
                pnlRunOnWorkflowInstances.Children.Add(m_WorkflowPrioritiesUC);
            }
        }
    }
}

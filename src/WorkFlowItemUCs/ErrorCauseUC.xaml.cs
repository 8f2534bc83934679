/*
 * Edits which failure conditions count as errors for one workflow item, covering the item, its
 * agent, agent group, group subset and trigger. BindData fetches the item's properties through
 * m_OperationManager into CurrentConstruct, and BindDataPart2 copies them onto check boxes, radio
 * buttons and number fields. UnbindData writes the controls back onto that same CurrentConstruct
 * object, and ValidateData guards the one combination it cannot store. The inherit and override
 * links fetch the properties again, so the controls are rebound in either mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.WorkFlowItemUCs
{
	public partial class ErrorCauseUC : PropertyDetailUCBase
	{
		/// <summary>
		/// Write-only. Its value is passed to every fetch, so it must be set before BindData or a
		/// link click.
		/// </summary>
		public string WorkflowID
		{
			set { m_WorkflowID = value; }
		}
		
		
		/// <summary>
		/// The help topic is fixed here, so every instance points at the recovery tab's help.
		/// </summary>
		public ErrorCauseUC()
		{
			this.InitializeComponent();
            m_HelpTopic = HelpTopics.UsingSmc_Properties_WorkflowItem_RecoveryTab;
			

		}

        /// <summary>
        /// The ID of the construct currently open in the operation manager becomes the workflow
        /// item ID for this and every later fetch. Normal binding passes no prototype.
        /// </summary>
        public override void BindData()
        {
            m_WorkflowItemID = m_OperationManager.CurrentConstructInfo.ID;
            BindDataPart1(null);
        }
        
        /// <summary>
        /// A null prototype fetches the item's stored properties. InheritProperties passes the
        /// current construct, with its specified flag cleared, as the prototype instead.
        /// </summary>
        private void BindDataPart1(WorkflowItemPropertiesConstruct theWorkflowItemPrototype)
        {
            // CurrentConstruct is cleared first so that BindDataPart2 reads only what this fetch
            // produced, not a construct left from an earlier bind.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.WorkflowItemProperties, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, m_WorkflowItemID, theWorkflowItemPrototype);
            
            BindDataPart2();
        }

        /// <summary>
        /// Reads CurrentConstruct, so it is only meaningful after a fetch has filled it.
        /// </summary>
        public void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();
            WorkflowItemPropertiesConstruct theWorkflowItemProperties = (WorkflowItemPropertiesConstruct)m_OperationManager.CurrentConstruct;
 			m_InheritancePath = theWorkflowItemProperties.ErrorCausesPropertiesInheritancePath;
            // Passing false only toggles the inherited-panel visibility. Passing true would fetch
            // again and call back into this method without end.
            if (theWorkflowItemProperties.ErrorCausesPropertiesSpecified)
                OverrideProperties(false);
            else
                InheritProperties(false);

			chkItemDisabled.IsChecked = (Boolean)theWorkflowItemProperties.TaskDisabled;
            chkItemUnbuilt.IsChecked = (Boolean)theWorkflowItemProperties.TaskUnbuilt;
            chkItemRuntimeFailure.IsChecked = (Boolean)theWorkflowItemProperties.TaskRuntimeFailure;
            chkItemStop.IsChecked = (Boolean)theWorkflowItemProperties.TaskStopped;
            chkItemExcluded.IsChecked = (Boolean)theWorkflowItemProperties.TaskExcluded;

            chkAgentDisabled.IsChecked = (Boolean)theWorkflowItemProperties.AgentDisabled;
            chkAgentUnavailable.IsChecked = (Boolean)theWorkflowItemProperties.AgentUnavailable;
            chkAgentStaging.IsChecked = (Boolean)theWorkflowItemProperties.AgentStaging;
            chkAgentIncompatible.IsChecked = (Boolean)theWorkflowItemProperties.AgentIncompatible;
            chkAgentExcluded.IsChecked = (Boolean)theWorkflowItemProperties.AgentExcluded;

            chkAgentGroupDisabled.IsChecked = (Boolean)theWorkflowItemProperties.AgentGroupDisabled;
            chkAgentGroupEmpty.IsChecked = (Boolean)theWorkflowItemProperties.AgentGroupEmpty;
            // Only the number field for the chosen mode is loaded, and the other radio buttons are
            // left as they were. In the Unknown and default cases a warning is shown and the
            // group-errors box keeps its previous state.
            switch (theWorkflowItemProperties.AgentGroupSubsetErrors)
            {
                case SubsetErrorCauses.ReportAnyErrorsAsGroupError:
                    chkAgentGroupErrors.IsChecked = true;
                    radAnyError.IsChecked = true;
                    break;
                case SubsetErrorCauses.ReportNumberedErrorsAsGroupError:
                    chkAgentGroupErrors.IsChecked = true;
                    radErrorThresholdCount.IsChecked = true;
                    numErrorCount.Value = theWorkflowItemProperties.ErrorsCount;
                    break;
                case SubsetErrorCauses.ReportPercentageErrorsAsGroupError:
                    chkAgentGroupErrors.IsChecked = true;
                    radErrorThresholdPercentage.IsChecked = true;
                    numErrorPercentage.Value = theWorkflowItemProperties.ErrorsPercentage;
                    break;
                case SubsetErrorCauses.All:
                    chkAgentGroupErrors.IsChecked = false;
                    break;
                case SubsetErrorCauses.Unknown:
                default:
                    MessageBox.Show(R.PropertiesErrorCausesCodeWarning, R.PropertiesErrorCausesTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
            }

            chkAgentGroupSubsetDisabled.IsChecked = (Boolean)theWorkflowItemProperties.SubsetAgentDisabled;
            chkAgentGroupSubsetUnavailable.IsChecked = (Boolean)theWorkflowItemProperties.SubsetAgentUnavailable;
            chkAgentGroupSubsetStaging.IsChecked = (Boolean)theWorkflowItemProperties.SubsetAgentStaging;
            chkAgentGroupSubsetIncompatible.IsChecked = (Boolean)theWorkflowItemProperties.SubsetAgentIncompatible;
            chkAgentGroupSubsetExcluded.IsChecked = (Boolean)theWorkflowItemProperties.SubsetAgentExcluded;

            chkConditionDisabled.IsChecked = (Boolean)theWorkflowItemProperties.TriggerDisabled;
            chkConditionUnbuilt.IsChecked = (Boolean)theWorkflowItemProperties.TriggerUnbuilt;
            chkConditionTimeout.IsChecked = (Boolean)theWorkflowItemProperties.TriggerTimedOut;
            chkConditionNegativeEval.IsChecked = (Boolean)theWorkflowItemProperties.TriggerEvaluationFailure;
            chkConditionStop.IsChecked = (Boolean)theWorkflowItemProperties.TriggerStopped;
            chkConditionExcluded.IsChecked = (Boolean)theWorkflowItemProperties.TriggerExcluded;
        }
        

        /// <summary>
        /// Writes into the construct object already held by the operation manager rather than a
        /// copy. Each check box read with .Value must hold true or false, because a null IsChecked
        /// cannot be read this way.
        /// </summary>
        public override void UnbindData()
        {
            WorkflowItemPropertiesConstruct theWorkflowItemProperties = (WorkflowItemPropertiesConstruct)m_OperationManager.CurrentConstruct;
            // The saved specified flag follows whether the main panel is enabled.
            // HideInheritanceLinks forces the panel on, so the data is then always saved as
            // specified.
            theWorkflowItemProperties.ErrorCausesPropertiesSpecified = pnlMain.IsEnabled;
            if (theWorkflowItemProperties.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
			{	// If ParentID is the placeholder GUID, give the item a new ID and link it to the current workflow
                theWorkflowItemProperties.ID = Guid.NewGuid().ToString();
                // The new parent is the same ID that BindData stored as m_WorkflowItemID.
                theWorkflowItemProperties.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }
			
			theWorkflowItemProperties.TaskDisabled = chkItemDisabled.IsChecked.Value;
            theWorkflowItemProperties.TaskUnbuilt = chkItemUnbuilt.IsChecked.Value;
            theWorkflowItemProperties.TaskRuntimeFailure = chkItemRuntimeFailure.IsChecked.Value;
            theWorkflowItemProperties.TaskStopped = chkItemStop.IsChecked.Value;
            theWorkflowItemProperties.TaskExcluded = chkItemExcluded.IsChecked.Value;

            theWorkflowItemProperties.AgentDisabled = chkAgentDisabled.IsChecked.Value;
            theWorkflowItemProperties.AgentUnavailable = chkAgentUnavailable.IsChecked.Value;
            theWorkflowItemProperties.AgentStaging = chkAgentStaging.IsChecked.Value;
            theWorkflowItemProperties.AgentIncompatible = chkAgentIncompatible.IsChecked.Value;
            theWorkflowItemProperties.AgentExcluded = chkAgentExcluded.IsChecked.Value;

            theWorkflowItemProperties.AgentGroupDisabled = chkAgentGroupDisabled.IsChecked.Value;
            theWorkflowItemProperties.AgentGroupEmpty = chkAgentGroupEmpty.IsChecked.Value;
            // An unchecked or indeterminate group-errors box both store All. If the box is checked
            // but no radio button is, AgentGroupSubsetErrors keeps its fetched value, which is the
            // case ValidateData rejects.
            if (chkAgentGroupErrors.IsChecked.HasValue && chkAgentGroupErrors.IsChecked.Value == true)
            {
                if (radAnyError.IsChecked.Value)
                    theWorkflowItemProperties.AgentGroupSubsetErrors = SubsetErrorCauses.ReportAnyErrorsAsGroupError;
                else if (radErrorThresholdCount.IsChecked.Value)
                {
                    theWorkflowItemProperties.AgentGroupSubsetErrors = SubsetErrorCauses.ReportNumberedErrorsAsGroupError;
                    // Only the threshold for the selected mode is written. For example, choosing
                    // the count mode with 3 stores ErrorsCount 3 and leaves ErrorsPercentage
                    // untouched.
                    theWorkflowItemProperties.ErrorsCount = (Int32)numErrorCount.Value;
                }
                else if (radErrorThresholdPercentage.IsChecked.Value)
                {
                    theWorkflowItemProperties.AgentGroupSubsetErrors = SubsetErrorCauses.ReportPercentageErrorsAsGroupError;
                    theWorkflowItemProperties.ErrorsPercentage = (Int32)numErrorPercentage.Value;
                }
            }
            else
                theWorkflowItemProperties.AgentGroupSubsetErrors = SubsetErrorCauses.All;

            theWorkflowItemProperties.SubsetAgentDisabled = chkAgentGroupSubsetDisabled.IsChecked.Value;
            theWorkflowItemProperties.SubsetAgentUnavailable = chkAgentGroupSubsetUnavailable.IsChecked.Value;
            theWorkflowItemProperties.SubsetAgentStaging = chkAgentGroupSubsetStaging.IsChecked.Value;
            theWorkflowItemProperties.SubsetAgentIncompatible = chkAgentGroupSubsetIncompatible.IsChecked.Value;
            theWorkflowItemProperties.SubsetAgentExcluded = chkAgentGroupSubsetExcluded.IsChecked.Value;

            theWorkflowItemProperties.TriggerDisabled = chkConditionDisabled.IsChecked.Value;
            theWorkflowItemProperties.TriggerUnbuilt = chkConditionUnbuilt.IsChecked.Value;
            theWorkflowItemProperties.TriggerTimedOut = chkConditionTimeout.IsChecked.Value;
            theWorkflowItemProperties.TriggerEvaluationFailure = chkConditionNegativeEval.IsChecked.Value;
            theWorkflowItemProperties.TriggerStopped = chkConditionStop.IsChecked.Value;
            theWorkflowItemProperties.TriggerExcluded = chkConditionExcluded.IsChecked.Value;
        }

        /// <summary>
        /// Returns false only when the group-errors box is checked and none of the three mode radio
        /// buttons is checked. Every other state, including an indeterminate box, passes.
        /// </summary>
        public override Boolean ValidateData()
        {
            if (chkAgentGroupErrors.IsChecked.HasValue && chkAgentGroupErrors.IsChecked.Value == true)
            {
                if ((radAnyError.IsChecked.HasValue && radAnyError.IsChecked.Value) || (radErrorThresholdCount.IsChecked.HasValue && radErrorThresholdCount.IsChecked.Value) || (radErrorThresholdPercentage.IsChecked.HasValue && radErrorThresholdPercentage.IsChecked.Value))
					return true;
				else
					return false;

			}
			return true;
		}
		
		/// <summary>
		/// Setting both grid rows to zero height hides the link rows. Enabling the panel makes the
		/// controls editable without choosing override.
		/// </summary>
		public override void HideInheritanceLinks()
		{
			pnlMain.IsEnabled = true;
			gridRow0.Height = new GridLength(0);
			gridRow1.Height = new GridLength(0);
		}

		/// <summary>
		/// When a link was clicked, the current construct is marked unspecified and used as the
		/// prototype for a new fetch. The rebind then calls this method again with false, which
		/// only shows the panel.
		/// </summary>
		protected override void InheritProperties(Boolean CalledFromEventHandler)
		{
            if (CalledFromEventHandler)
            {
                WorkflowItemPropertiesConstruct theWorkflowItemPrototype = (WorkflowItemPropertiesConstruct)m_OperationManager.CurrentConstruct;
                theWorkflowItemPrototype.ErrorCausesPropertiesSpecified = false;
                BindDataPart1(theWorkflowItemPrototype);
            }
			inheritedPanel.Visibility = Visibility.Visible;
		}
		
		/// <summary>
		/// Refetches with no prototype, so the controls reload the item's stored values. If that
		/// rebind calls InheritProperties(false) and shows the inherited panel, the next line
		/// collapses it again, so override mode always ends with the panel hidden.
		/// </summary>
		protected override void OverrideProperties(Boolean CalledFromEventHandler)
		{
            if (CalledFromEventHandler)
            {
                BindDataPart1(null);
            }
			inheritedPanel.Visibility = Visibility.Collapsed;
		}

        /// <summary>
        /// The override link rebinds with the override flow.
        /// </summary>
        private void overrideLink_Click(Object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

		/// <summary>
		/// The inherit link rebinds with the inherit flow.
		/// </summary>
		private void inheritLink_Click(Object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }
		
	}
}

/*
 * Edits a task agent's staging settings: whether a lowest completion state is used, and which
 * state that is. BindData fetches the AgentPropertiesConstruct into CurrentConstruct and fills the
 * controls, and UnbindData writes the controls back onto that construct. The inherit and override
 * links trigger a refetch and switch the inherited panel. The combo box index and the
 * CompletionState value are converted by two matching switches, so their order must stay in step
 * with each other and with the combo's items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Utilities.v11;
using BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
	public partial class StagingUC : PropertyDetailUCBase
	{
		#region Events
		#endregion 

		#region Delegates
		#endregion 

		#region Constructors

		public StagingUC()
		{
			this.InitializeComponent();
            m_HelpTopic = HelpTopics.PropertiesClientMachine800Staging213;
		}

		#endregion 

		#region Properties
		#endregion 

		#region Methods

		public override void BindData()
		{
			// Stored before the refetch, because BindDataPart1 clears CurrentConstruct and this ID
			// is needed to fetch it again.
			m_AgentID = this.m_OperationManager.CurrentConstructInfo.ID;
			BindDataPart1(null);
		}
		private void BindDataPart1(AgentPropertiesConstruct theAgentPrototype)
		{
			// The fetch fills CurrentConstruct again, and BindDataPart2 casts it to
			// AgentPropertiesConstruct, so that cast relies on a task agent fetch.
			m_OperationManager.CurrentConstruct = null;// refetch new values
			m_OperationManager.FetchConstructProperties(ConstructType.TaskAgent, m_ServerID, m_WorkflowID, m_AgentID,
				m_TaskID, theAgentPrototype);
			BindDataPart2();
		}
		private void BindDataPart2()// called after property construct has been fetched
		{ // bind agent stuff
			this.UCScrollViewer.ScrollToHome();
			AgentPropertiesConstruct propertyConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
			m_InheritancePath = propertyConstruct.StagingPropertiesInheritancePath;
			// Inherit/override stuff
			if (propertyConstruct.StagingPropertiesSpecified)
				OverrideProperties(false);
			else
				InheritProperties(false);
			// Bind data
			chkUseLowestCompletionState.IsChecked = propertyConstruct.UseLowestCompletionState;
			// The index order is Completed 0, CompletedWithFailure 1, CompletedWithWarning 2,
			// Aborted 3. Any other state leaves the combo's current selection as it was.
			switch (propertyConstruct.LowestCompletionState)
			{
				case CompletionState.Completed: cboLowestCompletionState.SelectedIndex = 0; break;
				case CompletionState.CompletedWithFailure: cboLowestCompletionState.SelectedIndex = 1; break;
				case CompletionState.CompletedWithWarning: cboLowestCompletionState.SelectedIndex = 2; break;
				case CompletionState.Aborted: cboLowestCompletionState.SelectedIndex = 3; break;
			}
		}
		public override void UnbindData()
		{
			AgentPropertiesConstruct propertyConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
			// Whether the panel is enabled decides whether the staging settings are saved as set
			// on this agent or as inherited.
			propertyConstruct.StagingPropertiesSpecified = this.pnlMain.IsEnabled;
			// new agent
			if (propertyConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
			{
				// When ParentID matches the fixed marker string, the construct is given a fresh
				// GUID and reparented under the current construct info's ID.
				propertyConstruct.ID = Guid.NewGuid().ToString();
				propertyConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID;
			}
			// binding data
			propertyConstruct.UseLowestCompletionState = chkUseLowestCompletionState.IsChecked.Value;
			// A selection outside 0 to 3, such as -1 with nothing chosen, leaves
			// LowestCompletionState unchanged.
			switch (cboLowestCompletionState.SelectedIndex)
			{
				case 0: propertyConstruct.LowestCompletionState = CompletionState.Completed; break;
				case 1: propertyConstruct.LowestCompletionState = CompletionState.CompletedWithFailure; break;
				case 2: propertyConstruct.LowestCompletionState = CompletionState.CompletedWithWarning; break;
				case 3: propertyConstruct.LowestCompletionState = CompletionState.Aborted; break;
			}
		}
		public override void HideInheritanceLinks()
		{
			this.pnlMain.IsEnabled = true;
			// Setting the first two grid rows to zero height hides them while the enabled panel
			// keeps the page editable.
			this.gridRow0.Height = new GridLength(0);
			this.gridRow1.Height = new GridLength(0);
		}
		protected override void InheritProperties(bool CalledFromEventHandler)
		{
			if (CalledFromEventHandler)
			{
				AgentPropertiesConstruct propertyConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
				propertyConstruct.StagingPropertiesSpecified = false;
				// The construct, with its flag now false, is passed as the prototype for the
				// refetch. The call back into this method from BindDataPart2 uses false, so no
				// further refetch happens.
				BindDataPart1(propertyConstruct);
			}
			this.inheritedPanel.Visibility = Visibility.Visible;
		}
		protected override void OverrideProperties(bool CalledFromEventHandler)
		{
			if (CalledFromEventHandler)
			{
				// The refetch with no prototype reloads the stored values before the inherited
				// panel is collapsed.
				BindDataPart1(null);
			}
			this.inheritedPanel.Visibility = Visibility.Collapsed;
		}
		#endregion 

		#region Private Methods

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

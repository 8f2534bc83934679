/*
 * Edits a task agent's system settings: agent port, task cache path, the foreground timeout and
 * connection monitoring flags, the event monitor start mode and a user name. Binding fetches the
 * AgentPropertiesConstruct into the operation manager's CurrentConstruct and fills the controls.
 * ValidateData checks the port, path and user. UnbindData writes the controls back onto that
 * construct and then shows a restart notice. The inherit and override links refetch the construct
 * and switch the inherited panel, and whether the settings count as specified follows the main
 * panel's enabled state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;
using BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
	public partial class SystemUC : PropertyDetailUCBase
	{
		#region Events
		#endregion 

		#region Delegates
		#endregion 

		#region Constructors

		public SystemUC()
		{
			this.InitializeComponent();
			m_HelpTopic = HelpTopics.PropertiesClientMachine800Miscellaneous211;
		}

		#endregion 

		#region Properties
		#endregion 

		#region Methods

		public override void BindData()
		{
			// The ID is taken before BindDataPart1 clears CurrentConstruct, and refetches from the
			// links reuse it.
			m_AgentID = m_OperationManager.CurrentConstructInfo.ID;
			BindDataPart1(null);
		}
		private void BindDataPart1(AgentPropertiesConstruct theAgentPrototype)
		{
			m_OperationManager.CurrentConstruct = null;// refetch new values
			m_OperationManager.FetchConstructProperties(ConstructType.TaskAgent, m_ServerID, m_WorkflowID, m_AgentID,
				m_TaskID, theAgentPrototype);
			BindDataPart2();
		}
		private void BindDataPart2()// called after property construct has been fetched
		{ // bind agent stuff
			UCScrollViewer.ScrollToHome();
			AgentPropertiesConstruct propertyConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
			m_InheritancePath = propertyConstruct.SystemPropertiesInheritancePath;
			// Inherit/override stuff
			if (propertyConstruct.SystemPropertiesSpecified)
				OverrideProperties(false);
			else
				InheritProperties(false);
			// Bind data
			txtPort.Text = propertyConstruct.AgentPort.ToString();
			txtPath.Text = propertyConstruct.TaskCacheFilePath;
			chkDisableTimeout.IsChecked = propertyConstruct.DisableForegroundTimeout;
		    chkMonitorAgentStatus.IsChecked = propertyConstruct.MonitorAgentConnection;
			// The combo order is Foreground 0, Background 1, Service 2, StartAsUser 3, which
			// differs from the order of the cases here. The switch in UnbindData and the index 2
			// check in ValidateData depend on that same order.
			switch (propertyConstruct.EventMonitorBelveNexStartMode)
			{
				case EventMonitorAutoStartModeType.Background: cboStartMode.SelectedIndex = 1; break;
				case EventMonitorAutoStartModeType.Foreground: cboStartMode.SelectedIndex = 0; break;
				case EventMonitorAutoStartModeType.StartAsUser: cboStartMode.SelectedIndex = 3; break;
				case EventMonitorAutoStartModeType.Service: cboStartMode.SelectedIndex = 2; break;
			}
			txtUsername.Text = propertyConstruct.TerminalServicesUser;
		}
		public override void UnbindData()
		{
			AgentPropertiesConstruct propertyConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
			// A disabled main panel saves these settings as inherited rather than set on this
			// agent.
			propertyConstruct.SystemPropertiesSpecified = pnlMain.IsEnabled;
			// new agent
			if (propertyConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
			{
				// When ParentID matches the fixed marker string, the construct gets a new GUID and
				// its parent becomes the current construct info's ID.
				propertyConstruct.ID = Guid.NewGuid().ToString();
				propertyConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID;
			}
			// binding data
			propertyConstruct.AgentPort = int.Parse(txtPort.Text);
			propertyConstruct.TaskCacheFilePath = txtPath.Text;
			propertyConstruct.DisableForegroundTimeout = chkDisableTimeout.IsChecked.Value;
            propertyConstruct.MonitorAgentConnection = chkMonitorAgentStatus.IsChecked.Value;
			// An index outside 0 to 3 leaves the start mode unchanged.
			switch (cboStartMode.SelectedIndex)
			{
				case 0: propertyConstruct.EventMonitorBelveNexStartMode = EventMonitorAutoStartModeType.Foreground; break;
				case 1: propertyConstruct.EventMonitorBelveNexStartMode = EventMonitorAutoStartModeType.Background; break;
				case 2: propertyConstruct.EventMonitorBelveNexStartMode = EventMonitorAutoStartModeType.Service; break;
				case 3: propertyConstruct.EventMonitorBelveNexStartMode = EventMonitorAutoStartModeType.StartAsUser; break;

			}
			// Only the user name is trimmed; the path is stored exactly as typed.
			propertyConstruct.TerminalServicesUser = txtUsername.Text.Trim();
			// give warning about restarting
			MessageBox.Show(R.PropertyUCsTaskAgentUcsSystemUCRestartMessage,
				R.PropertyUCsTaskAgentUcsSystemUCRestartTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}
		public override bool ValidateData()
		{
			// The checks run in this order and stop at the first failure, focusing the box at
			// fault: empty port, empty path, no user for index 2 (Service), then a port that is
			// not a ushort. Whitespace-only text counts as empty.
			if (string.IsNullOrEmpty(txtPort.Text.Trim()))
			{
				MessageBox.Show(R.PropertiesMiscellaneousValidationMissingAgentPort,
					R.PropertiesMiscellaneousTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				txtPort.Focus();
				return false;
			}
			if (string.IsNullOrEmpty(txtPath.Text.Trim()))
			{
				MessageBox.Show(R.PropertiesMiscellaneousValidationMissingTaskCachePath,
					R.PropertiesMiscellaneousTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				txtPath.Focus();
				return false;
			}
			if ((cboStartMode.SelectedIndex == 2) && (string.IsNullOrEmpty(txtUsername.Text.Trim())))
			{ // must specify user if start mode is "service"
				MessageBox.Show(R.PropertiesMiscellaneousValidationNoUser,
								R.PropertiesMiscellaneousTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				txtUsername.Focus();
				return false;
			}
			ushort theAgentPort = 0;
			// This runs after the empty check, so it catches text such as "-1", "abc" or "65536";
			// any whole number from 0 to 65535 passes.
			if (!ushort.TryParse(txtPort.Text.Trim(), out theAgentPort))
			{
				MessageBox.Show(R.PropertiesMiscellaneousValidationInvalidAgentPort,
					R.PropertiesMiscellaneousTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				txtPort.Focus();
				return false;
			}
			return true;
		}
		public override void HideInheritanceLinks()
		{
			// This enables the main panel and gives the first two grid rows zero height. Because
			// UnbindData reads pnlMain.IsEnabled, the settings are then saved as specified.
			this.pnlMain.IsEnabled = true;
			this.gridRow0.Height = new GridLength(0);
			this.gridRow1.Height = new GridLength(0);
		}
		protected override void InheritProperties(bool CalledFromEventHandler)
		{
			if (CalledFromEventHandler)
			{
				AgentPropertiesConstruct propertyConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
				propertyConstruct.SystemPropertiesSpecified = false;
				// The construct with the flag cleared becomes the prototype for the refetch. The
				// nested call from BindDataPart2 passes false, so it only shows the panel.
				BindDataPart1(propertyConstruct);
			}
			this.inheritedPanel.Visibility = Visibility.Visible;
		}
		protected override void OverrideProperties(bool CalledFromEventHandler)
		{
			if (CalledFromEventHandler)
			{
				// The refetch with a null prototype reloads the stored values before the inherited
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

/*
 * Edits a task agent's SNMP settings, the MIB location and the trap port, as one page of a
 * property editor. BindData fetches the agent's property construct through the operation manager
 * and fills the two text boxes. UnbindData copies them back onto the same CurrentConstruct, so
 * whichever construct was fetched last is the one written. The inherit and override links refetch
 * the construct and show or hide the inherited panel. Whether the settings count as specified is
 * taken from whether the main panel is enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.SMC.GUI.Utilities;
using VS = Microsoft.Win32;
using System.Windows.Forms;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;
using BelveNex.Constructs.v11;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
	public partial class SNMPUC : PropertyDetailUCBase
	{
		#region Events
		#endregion 

		#region Delegates
		#endregion 

		#region Constructors

		public SNMPUC()
		{
			this.InitializeComponent();
			m_HelpTopic =  HelpTopics.PropertiesClientMachine800Snmp212;
		}

		#endregion 

		#region Properties
		#endregion 

		#region Methods

		public override void BindData()
		{
			// The agent ID is read here, before BindDataPart1 clears CurrentConstruct, and is kept
			// in m_AgentID for later refetches triggered by the links.
			m_AgentID = m_OperationManager.CurrentConstructInfo.ID;
			BindDataPart1(null);
		}
		private void BindDataPart1(AgentPropertiesConstruct theAgentPrototype)
		{
			m_OperationManager.CurrentConstruct = null;// refetch new values
			// A null prototype fetches the stored values; InheritProperties passes the edited
			// construct instead.
			m_OperationManager.FetchConstructProperties(ConstructType.TaskAgent, m_ServerID, m_WorkflowID, m_AgentID,
				m_TaskID, theAgentPrototype);
			BindDataPart2();
		}
		private void BindDataPart2()// called after property construct has been fetched
		{ // bind agent stuff
			UCScrollViewer.ScrollToHome();
			AgentPropertiesConstruct propertyConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
			m_InheritancePath = propertyConstruct.SNMPPropertiesInheritancePath;
			// Inherit/override stuff
			if (propertyConstruct.SNMPPropertiesSpecified)
				OverrideProperties(false);
			else
				InheritProperties(false);
			// Bind data
			txtPath.Text = propertyConstruct.MIBLocation;
			txtPort.Text = propertyConstruct.SNMPTrapPort.ToString();
		}
		public override void UnbindData()
		{
			AgentPropertiesConstruct propertyConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
			// A disabled main panel records the SNMP settings as inherited rather than set on this
			// agent.
			propertyConstruct.SNMPPropertiesSpecified = this.pnlMain.IsEnabled;
			// new agent
			if (propertyConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
			{
				// When ParentID matches the fixed marker string, the construct gets a new GUID and
				// is placed under the current construct.
				propertyConstruct.ID = Guid.NewGuid().ToString();
				propertyConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID;
			}
			// binding data
			propertyConstruct.MIBLocation = txtPath.Text;
			int trapPort;
			// Text that is not an integer, such as "abc" or an empty box, leaves the previous trap
			// port unchanged; no range check is made here.
			if (int.TryParse(txtPort.Text, out trapPort))
				propertyConstruct.SNMPTrapPort = trapPort;
		}
		public override void HideInheritanceLinks()
		{
			this.pnlMain.IsEnabled = true;
			this.gridRow0.Height = new GridLength(0);
			this.gridRow1.Height = new GridLength(0);
		}
		protected override void InheritProperties(bool CalledFromEventHandler)
		{
			if (CalledFromEventHandler)
			{
				AgentPropertiesConstruct propertyConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
				propertyConstruct.SNMPPropertiesSpecified = false;
				// The cleared flag travels as the prototype for the refetch. BindDataPart2 then
				// calls back here with false, so this does not loop.
				BindDataPart1(propertyConstruct);
			}
			this.inheritedPanel.Visibility = Visibility.Visible;
		}
		protected override void OverrideProperties(bool CalledFromEventHandler)
		{
			if (CalledFromEventHandler)
			{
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

		private void btnBrowse_Click(object sender, RoutedEventArgs e)
		{
		   try
		   {
              // The Windows Forms dialog is disposed by the using block. Cancelling leaves the
              // path text as it was, and any exception goes to the exception manager with a fixed
              // caption.
              using (FolderBrowserDialog dlg = new FolderBrowserDialog())
              {
                 // Show the FolderBrowserDialog.
                 if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    this.txtPath.Text = dlg.SelectedPath;
              }
		   }
		   catch (Exception exception)
		   {
		      ExceptionManager.HandleException("Belvenex Management Console 2022", exception)    ;
		   }
		}
	}
}

/*
 * Adds or modifies one constant of an agent, taken from the ConstantViewModel set as DataContext.
 * BindData fetches the agent's properties into the operation manager's CurrentConstruct and
 * decides between add and modify by looking for the view model's ID among the existing constants.
 * ValidateData checks the name and value, then refetches the properties to rule out a name clash.
 * UnbindData copies the entered text into the view model and puts its construct into the constant
 * list. Apply runs validate, unbind, accept and send in that order, and navigates back only when
 * the server's response event arrives.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
	/// <summary>
	/// Interaction logic for ConstantsEditUC.xaml
	/// </summary>
	public partial class ConstantsEditUC : PropertyDetailUCBase
	{
		/// <summary>
		/// True while the constant is being added; set by BindData and read by UnbindData to choose
		/// between appending and replacing.
		/// </summary>
		private bool m_IsNew = true;
		public ConstantsEditUC() : base()
		{
			InitializeComponent();
		}
		public override void BindData()
		{
			this.UCScrollViewer.ScrollToHome();

			// Assumes an add until a constant with a matching ID is found below.
			m_IsNew = true;
			this.txtTitle.Text = R.PropertyUCsEditConstantsUCAddTitle;
			// The agent ID comes from the current construct info and is used by both property
			// fetches in this class.
			this.m_AgentID = m_OperationManager.CurrentConstructInfo.ID;

			// Cleared before fetching, because the next lines read the fetched result back out of
			// CurrentConstruct.
			m_OperationManager.CurrentConstruct = null;
			m_OperationManager.FetchConstructProperties(ConstructType.AgentProperties, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, null);

			AgentPropertiesConstruct agentPropertiesConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
			ConstantViewModel vm = this.DataContext as ConstantViewModel;
			foreach (ConstantConstruct constantConstruct in agentPropertiesConstruct.Constants)
			{
				if (constantConstruct.ID == vm.ID)
				{
					m_IsNew = false;
					this.txtTitle.Text = R.PropertyUCsEditConstantsUCModifyTitle;
					break;
				}
			}
			// The value box is filled for both add and modify; the name box is not set here.
			this.txtValue.Text = vm.Value;
		}
		public override void UnbindData()
		{
			AgentPropertiesConstruct agentPropertiesConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
			// When ParentID equals this fixed GUID literal, the properties construct gets a new
			// random ID and is reparented under the current construct info's ID before the
			// constant is attached.
			if (agentPropertiesConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
			{
				agentPropertiesConstruct.ID = Guid.NewGuid().ToString();
				agentPropertiesConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID;
			}
			ConstantViewModel vm = this.DataContext as ConstantViewModel;
			vm.ClearTextValue = this.txtValue.Text;
			// ConstantConstruct is read only after SyncConstantConstruct runs. Its ParentID then
			// points at the agent properties' ID, which may be the new ID assigned above.
			vm.SyncConstantConstruct();
			vm.ConstantConstruct.ParentID = agentPropertiesConstruct.ID;
			if (m_IsNew == true)
			{
				agentPropertiesConstruct.Constants.Add(vm.ConstantConstruct);
			}
			else
			{
				// Modify replaces the list entry whose ID matches the view model's ID; if none
				// matches, the list is left unchanged.
				for (int index = 0; index < agentPropertiesConstruct.Constants.Count; index++)
				{
					ConstantConstruct constantConstruct = (ConstantConstruct)agentPropertiesConstruct.Constants[index];
					if (constantConstruct.ID == vm.ID)
					{
						agentPropertiesConstruct.Constants[index] = vm.ConstantConstruct;
						break;
					}
				}
			}
		}

		public override bool ValidateData()
		{
			ConstantViewModel vm = this.DataContext as ConstantViewModel;
			// Checks run in order and stop at the first failure, focusing the offending box: blank
			// name, empty value, invalid variable name, then a name clash. A value made only of
			// spaces passes, since only an empty string is rejected.
			if ((string.IsNullOrWhiteSpace(txtName.Text)) == true)
			{
				MessageBox.Show(R.CommonValidationNoName, R.CommonValidationRenameError, MessageBoxButton.OK, MessageBoxImage.Hand);
				txtName.Focus();
				return false;
			}
			else if (string.IsNullOrEmpty(this.txtValue.Text) == true)
			{
				MessageBox.Show(R.CommonValidationNoValue, R.CommonValidationNoValueTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				txtValue.Focus();
				return false;
			}
			else if (StringManager.IsValidVariableName(txtName.Text, false) == false)
			{
				MessageBox.Show(R.PropertiesDetailValidationNameInvalid, R.PropertyUCsServerUCsSQLConnectionsUC, MessageBoxButton.OK, MessageBoxImage.Hand);
				txtName.Focus();
				return false;
			}
			else
			{
				//check for conflicting names
				m_OperationManager.CurrentConstruct = null;
				// Refetches the agent properties, replacing CurrentConstruct, so the clash check
				// runs against the fetched constant list.
				m_OperationManager.FetchConstructProperties(ConstructType.AgentProperties, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, null);
				AgentPropertiesConstruct agentPropertiesConstruct = (AgentPropertiesConstruct)m_OperationManager.CurrentConstruct;
				foreach (ConstantConstruct constantConstruct in agentPropertiesConstruct.Constants)
				{
					// Names are compared case-insensitively through ToLower, and the constant with
					// the view model's own ID is skipped, so keeping a constant's name while
					// modifying it passes. Example: an existing 'Path' with another ID blocks a
					// new 'PATH'.
					if (constantConstruct.ID != vm.ID && constantConstruct.Name.ToLower() == vm.Name.ToLower())
					{
						MessageBox.Show(R.CommonValidationNameConflict, R.CommonValidationRenameError, MessageBoxButton.OK, MessageBoxImage.Hand);
						txtName.Focus();
						return false;
					}
				}


				return true;
			}
		}


		/// <summary>
		/// The click event for the Apply button.  This will trigger the submission of all of the local values.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected override void btnApply_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// When validation fails, nothing is written or sent; the message box shown by
				// ValidateData is the only feedback.
				if (this.ValidateData() == true)
				{
					this.UnbindData();
					m_OperationManager.AcceptChangesToCurrentConstruct();
					// Subscribing before the send means a response raised during or after
					// SendCurrentConstructsChanges reaches the handler.
					m_OperationManager.SignalResponseReceived += OperationManager_SignalResponseReceived;
					m_OperationManager.SendCurrentConstructsChanges();
				}
			}
			catch(Exception ex)
			{
				ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
			}
		}
		/// <summary>
		/// This event will be fired when the server responds to the changes sent after the user selected apply.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OperationManager_SignalResponseReceived(object sender, EventArgs e)
		{
			// Unsubscribes first, so the handler runs once per Apply and later responses do not
			// navigate this page again.
			m_OperationManager.SignalResponseReceived -= OperationManager_SignalResponseReceived;
			RaiseBackNavigationRequested();
			RaiseUpdateClicked();
		}
	}
}

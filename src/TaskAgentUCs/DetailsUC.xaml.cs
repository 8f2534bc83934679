/*
 * Shows the general details of the selected task agent and lets the user rename it or switch its
 * global enabled flag. BindData fetches the construct and an agent report from the operation
 * manager. It fills the name, audit dates, ID and last task and trigger runs from them, and fills
 * four lists of related objects through sorted view sources. UnbindData copies the name and
 * enabled flag back into both the construct and its info object. ValidateData rejects a blank
 * name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelveNex.Resources.SMC;
using BelveNex.Resources.SMC.GUI;
using R = BelveNex.Resources.SMC.GUI.R;
using BelveNex.Constructs.v11;
using System.Collections.ObjectModel;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
	/// <summary>
	/// Interaction logic for DetailsUC.xaml
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public partial class DetailsUC : PropertyDetailUCBase
	{
		/// <summary>
		/// Each list (workflows, tasks, triggers, agent groups) has a collection that BindData
		/// clears and refills, and a view source that its ListView binds to.
		/// </summary>
		private ObservableCollection<AutomationObjectInfoConstruct> workflowCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
		private ObservableCollection<AutomationObjectInfoConstruct> taskCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
		private ObservableCollection<AutomationObjectInfoConstruct> triggerCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
		private ObservableCollection<AutomationObjectInfoConstruct> agentGroupCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
		private CollectionViewSource workflowSource = new CollectionViewSource();
		private CollectionViewSource taskSource = new CollectionViewSource();
		private CollectionViewSource triggerSource = new CollectionViewSource();
		private CollectionViewSource agentGroupSource = new CollectionViewSource();

		public DetailsUC()
		{
			InitializeComponent();

            m_HelpTopic = HelpTopics.CC_PropertyDetails_TaskAgent;

			workflowSource.Source = workflowCollection;
			Binding workflowBinding = new Binding
			{
				Source = workflowSource
			};

			// The four bindings are set once here, so BindData only needs to refill the
			// collections for the lists to update.
			BindingOperations.SetBinding(listWorkflows, ListView.ItemsSourceProperty,
										 workflowBinding);

			taskSource.Source = taskCollection;
			Binding taskBinding = new Binding
			{
				Source = taskSource
			};

			BindingOperations.SetBinding(listTasks, ListView.ItemsSourceProperty,
										 taskBinding);

			triggerSource.Source = triggerCollection;
			Binding triggerBinding = new Binding
			{
				Source = triggerSource
			};

			BindingOperations.SetBinding(listTriggers, ListView.ItemsSourceProperty,
										 triggerBinding);

			agentGroupSource.Source = agentGroupCollection;
			Binding agentGroupBinding = new Binding
			{
				Source = agentGroupSource
			};

			BindingOperations.SetBinding(listAgentGroups, ListView.ItemsSourceProperty,
										 agentGroupBinding);
		}

		#region Overrides

		public override void BindData()
		{
			//scroll to the top so that, when the scrollbar is no longer needed, it disappears instead of staying until the user scrolls down and back up.
			UCScrollViewer.ScrollToHome();

			// CurrentConstruct is cleared before the fetch so the cast below reads this fetch's
			// result.
			m_OperationManager.CurrentConstruct = null;
			m_OperationManager.FetchConstruct(m_OperationManager.CurrentConstructInfo);
            AutomationConstruct currentAutomationConstruct = (AutomationConstruct)m_OperationManager.CurrentConstruct;

			// The report is read by fixed position. Items 2 to 5 are the last task trigger and
			// trigger set events with their info objects, and items 6 to 9 are the workflow, task,
			// trigger and agent group lists.
			ArrayList report = m_OperationManager.GetAgentReport(m_OperationManager.CurrentConstructInfo.ID);
			
			txtName.Text = currentAutomationConstruct.Name;

			lblCreatedByValue.Text = m_OperationManager.GetUsernameFromID(currentAutomationConstruct.CreatedBy);
			// Stored times are converted to local time and shown in the general date/time pattern
			// "G".
			lblCreatedOnValue.Text = currentAutomationConstruct.CreatedOn.ToLocalTime().ToString("G");
			lblModifiedOnValue.Text = currentAutomationConstruct.ModifiedOn.ToLocalTime().ToString("G");
			lblVersionDateValue.Text = currentAutomationConstruct.VersionDate.ToLocalTime().ToString("G");

			txtID.Text = currentAutomationConstruct.ID;

			chkGloballyEnabled.IsChecked = currentAutomationConstruct.Enabled;
			chkGloballyEnabled.Visibility = Visibility.Visible;

			// Either entry may be null. A null event leaves the labels empty, and a null info
			// object shows the event's ConstructID instead of a name.
			ExecutionEventConstruct taskTriggerReport = (ExecutionEventConstruct)report[2];
			AutomationObjectInfoConstruct taskTriggerInfo = (AutomationObjectInfoConstruct)report[3];

			// These labels are cleared, then set only when a run is reported.
			lblLastTaskRunOnValue.Text = String.Empty;
			lblTaskResultValue.Text = String.Empty;
			lblTaskNameValue.Text = String.Empty;
			if (taskTriggerReport != null)
			{
				lblLastTaskRunOnValue.Text = taskTriggerReport.EndDateTime.ToLocalTime().ToString("G");
				lblTaskResultValue.Text =
					LocalizedEnumConverter.GetLocalizedFieldName(taskTriggerReport.ResultCode);

				if (taskTriggerInfo != null)
					lblTaskNameValue.Text = taskTriggerInfo.Name;
				else
					lblTaskNameValue.Text = taskTriggerReport.ConstructID;
			}

			// The trigger set run is handled like the task run above but has no result label.
			ExecutionEventConstruct triggerSetReport = (ExecutionEventConstruct)report[4];
			AutomationObjectInfoConstruct triggerSetInfo = (AutomationObjectInfoConstruct)report[5];

			lblLastTriggerRunOnValue.Text = String.Empty;
			lblTriggerNameValue.Text = String.Empty;
			if (triggerSetReport != null)
			{
				lblLastTriggerRunOnValue.Text = triggerSetReport.EndDateTime.ToLocalTime().ToString("G");

				if (triggerSetInfo != null)
					lblTriggerNameValue.Text = triggerSetInfo.Name;
				else
					lblTriggerNameValue.Text = triggerSetReport.ConstructID;
			}

			// Each list is cleared before refilling, so rebinding does not duplicate rows.
			workflowCollection.Clear();
            List<AutomationObjectInfoConstruct> workflowList =
                    (List<AutomationObjectInfoConstruct>)report[6];
			foreach (AutomationObjectInfoConstruct workflow in workflowList)
			{
				workflowCollection.Add(workflow);
			}

			taskCollection.Clear();
			List<AutomationObjectInfoConstruct> taskList = (List<AutomationObjectInfoConstruct>)report[7];
			foreach (AutomationObjectInfoConstruct task in taskList)
			{
				taskCollection.Add(task);
			}

			triggerCollection.Clear();
			List<AutomationObjectInfoConstruct> triggerList = (List<AutomationObjectInfoConstruct>)report[8];
			foreach (AutomationObjectInfoConstruct trigger in triggerList)
			{
				triggerCollection.Add(trigger);
			}

			agentGroupCollection.Clear();
			List<AutomationObjectInfoConstruct> agentGroupList = (List<AutomationObjectInfoConstruct>)report[9];
			foreach (AutomationObjectInfoConstruct agentGroup in agentGroupList)
			{
				agentGroupCollection.Add(agentGroup);
			}
		}

		/// <summary>
		/// Writes to the construct fetched by BindData, so BindData must have run first.
		/// </summary>
		public override void UnbindData()
		{
			AutomationConstruct currentConstruct = (AutomationConstruct)m_OperationManager.CurrentConstruct;
			AutomationConstruct currentConstructInfo = m_OperationManager.CurrentConstructInfo;

			// The name is trimmed before it is stored. For example, " Agent1 " is saved as
			// "Agent1".
			currentConstruct.Name = txtName.Text.Trim();
			currentConstruct.Enabled = chkGloballyEnabled.IsChecked.Value;

			// Need to also change the construct info name so the tree view will update: the main window shows the object info's name again after an Apply.
			currentConstructInfo.Name = txtName.Text.Trim();
		}

		/// <summary>
		/// A name that is empty or only whitespace fails. The user gets an error box, focus moves
		/// to the name box, and false is returned.
		/// </summary>
		public override bool ValidateData()
		{
			if (String.IsNullOrEmpty(txtName.Text.Trim()))
			{
				MessageBox.Show(R.PropertiesDetailValidationName, R.PropertiesDetailsTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				txtName.Focus();
				return false;
			}
			else
				return true;
		}
		#endregion
	}
}

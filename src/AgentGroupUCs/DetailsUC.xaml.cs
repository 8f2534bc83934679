/*
 * Shows and edits one agent group's details: name, ID, creator, dates, enabled flag, and read-only
 * lists of its associated workflows, tasks and triggers. The constructor binds each ListView once
 * to a CollectionViewSource over a fixed ObservableCollection. BindData loads the group and
 * refills those collections, ValidateData checks the name, and UnbindData writes the name and
 * enabled state back to the current construct and its tree-node info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.AgentGroupUCs
{
	/// <summary>
	/// Interaction logic for DetailsUC.xaml
	/// </summary>
	public partial class DetailsUC : PropertyDetailUCBase
	{
		#region Private Properties
        /// <summary>
        /// These collections are created once and only cleared and refilled, because each ListView
        /// is bound to this exact instance.
        /// </summary>
        private ObservableCollection<AutomationObjectInfoConstruct> workflowCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
		private ObservableCollection<AutomationObjectInfoConstruct> taskCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
		private ObservableCollection<AutomationObjectInfoConstruct> triggerCollection = new ObservableCollection<AutomationObjectInfoConstruct>();

        /// <summary>
        /// Binding a ListView to a CollectionViewSource gives it the source's view, where sorting
        /// can be applied without touching the collection.
        /// </summary>
        CollectionViewSource workflowSource = new CollectionViewSource();
		CollectionViewSource taskSource = new CollectionViewSource();
		CollectionViewSource triggerSource = new CollectionViewSource();
        #endregion

		#region Constructors

        public DetailsUC()
        {
            InitializeComponent();

            m_HelpTopic = HelpTopics.t_SMC_AgentGroups_Detail;

            // Bind the workflows association list source to a collection (for sorting)
            this.workflowSource.Source = this.workflowCollection;
            Binding workflowsBinding = new Binding();
            workflowsBinding.Source = this.workflowSource;
            BindingOperations.SetBinding(this.listWorkflows, ListView.ItemsSourceProperty, workflowsBinding);

            // Bind the tasks association list source to a collection (for sorting)
            this.taskSource.Source = this.taskCollection;
            Binding tasksBinding = new Binding();
            tasksBinding.Source = this.taskSource;
            BindingOperations.SetBinding(this.listTasks, ListView.ItemsSourceProperty, tasksBinding);

            // Bind the triggers association list source to a collection (for sorting)
            this.triggerSource.Source = this.triggerCollection;
            Binding triggersBinding = new Binding();
            triggersBinding.Source = this.triggerSource;
            BindingOperations.SetBinding(this.listTriggers, ListView.ItemsSourceProperty, triggersBinding);
        }
        #endregion

		#region Public Overrides

		public override void BindData()
		{
			// Scrolling to the top first makes each newly loaded group open at the start of the
			// page.
			this.UCScrollViewer.ScrollToHome();

			// CurrentConstruct is cleared before the fetch so a previously shown construct is not
			// read back, and the cast below expects an AutomationConstruct there afterwards.
			m_OperationManager.CurrentConstruct = null;
			m_OperationManager.FetchConstruct(m_OperationManager.CurrentConstructInfo);
            AutomationConstruct thegroup = (AutomationConstruct)m_OperationManager.CurrentConstruct;

			// Only report entries 2, 3 and 4 are read, as the workflow, task and trigger lists,
			// and each must be a List<AutomationObjectInfoConstruct> or its cast throws.
			ArrayList reports = m_OperationManager.GetAgentGroupReport(m_OperationManager.CurrentConstructInfo.ID);

			txtName.Text = thegroup.Name;
			lblCreatedByValue.Text = m_OperationManager.GetUsernameFromID(thegroup.CreatedBy);
			// Times are shown in local time with the "G" format, which is the current culture's
			// short date plus long time.
			lblCreatedOnValue.Text = thegroup.CreatedOn.ToLocalTime().ToString("G");
			lblModifiedOnValue.Text = thegroup.ModifiedOn.ToLocalTime().ToString("G");
			lblVersionDateValue.Text = thegroup.VersionDate.ToLocalTime().ToString("G");
			txtID.Text = thegroup.ID;
			chkGloballyEnabled.IsChecked = thegroup.Enabled;
			chkGloballyEnabled.Visibility = Visibility.Visible;

			// Clearing first keeps a reload of the same group from duplicating rows.
			this.workflowCollection.Clear();
            List<AutomationObjectInfoConstruct> workflowDatasource = (List<AutomationObjectInfoConstruct>)reports[2];
			foreach (AutomationObjectInfoConstruct tempworkflow in workflowDatasource)
			{
				this.workflowCollection.Add(tempworkflow);
			}

			this.taskCollection.Clear();
			List<AutomationObjectInfoConstruct> taskDatasource = (List<AutomationObjectInfoConstruct>)reports[3];
			foreach (AutomationObjectInfoConstruct temptask in taskDatasource)
			{
				this.taskCollection.Add(temptask);
			}

			this.triggerCollection.Clear();
			List<AutomationObjectInfoConstruct> triggerDatasource = (List<AutomationObjectInfoConstruct>)reports[4];
			foreach (AutomationObjectInfoConstruct temptrigger in triggerDatasource)
			{
				this.triggerCollection.Add(temptrigger);
			}
		}

		public override void UnbindData()
		{
            // Both objects get the same trimmed name so the tree label and the saved construct
            // agree; for example, " Group A " becomes "Group A" in each.
            AutomationConstruct group = (AutomationConstruct)m_OperationManager.CurrentConstruct;
            AutomationConstruct treeNodeInfo = m_OperationManager.CurrentConstructInfo;

			group.Name = this.txtName.Text.Trim();
			group.Enabled = (Boolean)chkGloballyEnabled.IsChecked;

			treeNodeInfo.Name = this.txtName.Text.Trim();
		}

		public override bool ValidateData()
		{
			// A name of only spaces, such as "   ", trims to empty and fails like a blank one, and
			// focus returns to the name box.
			if (string.IsNullOrEmpty(txtName.Text.Trim()))
			{
				MessageBox.Show(R.PropertiesDetailValidationName, R.PropertiesDetailsTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				this.txtName.Focus();
				return false;
			}
			return true;
		}
		#endregion Public Overrides
	}
}

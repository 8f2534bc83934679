using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI.UserUCs
{
    /// <summary>
    /// Interaction logic for DetailsUC.xaml
    /// </summary>
    public partial class DetailsUC : PropertyDetailUCBase
    {
        /// <summary>
        /// This one instance stays wrapped by userGroupsSource. BindData clears and refills it
        /// rather than replacing it, so the binding made in the constructor keeps working.
        /// </summary>
        ObservableCollection<AutomationObjectInfoConstruct> userGroupsCollection = new ObservableCollection<AutomationObjectInfoConstruct>();
        private CollectionViewSource userGroupsSource = new CollectionViewSource();

        /// <summary>
        /// Displays the Details UC, sets the HelpTopic field.
        /// </summary>
        public DetailsUC()
        {
            // Required to initialize variables
            InitializeComponent();

            // ---------- Set HelpTopic ----------
            m_HelpTopic = HelpTopics.id3003601;

            userGroupsSource.Source = userGroupsCollection;
            Binding theBinding = new Binding();
            theBinding.Source = userGroupsSource;

            // The list is bound through the view source, so Clear and Add on userGroupsCollection
            // show up without resetting ItemsSource.
            BindingOperations.SetBinding(this.listUserGroups, ItemsControl.ItemsSourceProperty, theBinding);
        }

        /// <summary>
        /// Binds values to controls using m_OperationManager.CurrentConstructInfo. 
        /// </summary>
        public override void BindData()
        {
            //scroll the user control to the top
            UCScrollViewer.ScrollToHome();

            
            m_OperationManager.CurrentConstruct = null;
            
            // Request the appropriate Construct instance from the server via the Operation Manager.
            m_OperationManager.FetchConstruct(m_OperationManager.CurrentConstructInfo);
            
            // If the fetch leaves anything other than a UserConstruct, "as" gives null and the
            // first property read below throws.
            UserConstruct ConstructInstance = (m_OperationManager.CurrentConstruct) as UserConstruct;

            // ---------- Set the data for each control ----------
            this.txtName.Text = ConstructInstance.Name;
            this.lblCreatedByValue.Text = m_OperationManager.GetUsernameFromID(ConstructInstance.CreatedBy);
            // ToLocalTime treats an Unspecified Kind as UTC and leaves a Local value unchanged.
            // "G" is the short date plus long time pattern of the current culture.
            this.lblCreatedOnValue.Text = ConstructInstance.CreatedOn.ToLocalTime().ToString("G");
            this.lblModifiedOnValue.Text = ConstructInstance.ModifiedOn.ToLocalTime().ToString("G");
            this.lblVersionDateValue.Text = ConstructInstance.VersionDate.ToLocalTime().ToString("G");
            // The folder IDs are shown in read-only boxes and are not written back by UnbindData.
            this.txtTasks.Text = ConstructInstance.TaskFolderID;
            this.txtConditions.Text = ConstructInstance.ConditionFolderID;
            this.txtProcesses.Text = ConstructInstance.ProcessFolderID;
            this.txtWorkflows.Text = ConstructInstance.WorkflowFolderID;
            this.txtID.Text = ConstructInstance.ID;
            this.chkGloballyEnabled.IsChecked = ConstructInstance.Enabled;
            this.chkGloballyEnabled.Visibility = Visibility.Visible;

            //bind to the user groups listview, but only if user grouping is enabled
            userGroupsCollection.Clear();
            // The collection was cleared above, so a hidden or refilled list never keeps groups
            // from the user shown before.
            if (!m_OperationManager.EnableFeature(LicensedFeature.UserGrouping) ||
                ConstructInstance.ID == "{6AD627E8-373B-4104-81B7-9670A9D2F430}")
            {
                //if user grouping is not enabled or this is the local service user, don't display the user grouping grid
                listviewPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                listviewPanel.Visibility = Visibility.Visible;
                
                ArrayList userReport = m_OperationManager.GetUserReport(m_OperationManager.CurrentConstructInfo.ID);

                try
                {
                    // Groups are expected at index 2 of the report. A shorter list throws
                    // ArgumentOutOfRangeException, which is caught below, and any other type at
                    // that index leaves the list empty. GetUserReport itself runs outside the try.
                    List<AutomationObjectInfoConstruct> userGroupList = userReport[2] as List<AutomationObjectInfoConstruct>;

                    if (userGroupList != null)
                    {
                        foreach (AutomationObjectInfoConstruct groupConstruct in userGroupList)
                        {
                            userGroupsCollection.Add(groupConstruct);
                        }
                    }
                }
                catch (Exception x)
                {
                    ExceptionManager.HandleException("Belvenex Management Console 2022", x);
                }
            }
        }

        /// <summary>
        /// Updates m_OperationManager.CurrentConstruct w/ the values of the controls.
        /// </summary>
        public override void UnbindData()
        {
            AutomationConstruct ConstructInstance = (AutomationConstruct)(m_OperationManager.CurrentConstruct);
            AutomationConstruct ConstructInfoInstance = m_OperationManager.CurrentConstructInfo;

            ConstructInstance.Name = this.txtName.Text.Trim();
            // IsChecked was set from a bool in BindData, so the cast sees a value rather than
            // null.
            ConstructInstance.Enabled = (bool)this.chkGloballyEnabled.IsChecked;
            ConstructInfoInstance.Name = this.txtName.Text.Trim();
        }

        /// <summary>
        /// General validation code.
        /// Returns true if save operation can continue.
        /// Returns false if problem found. Save operation aborted.
        /// </summary>
        public override bool ValidateData()
        {
            // A name made only of spaces is rejected, matching the Trim applied when the name is
            // saved.
            if (string.IsNullOrEmpty(this.txtName.Text.Trim()))
            {
                MessageBox.Show(R.PropertiesDetailValidationName, R.PropertiesDetailsTitle, 
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                txtName.Focus();
                return false;
            }
            return true;
        }
    }
}

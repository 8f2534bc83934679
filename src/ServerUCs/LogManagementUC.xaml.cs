/*
 * Backs a settings panel for trimming four kinds of log data: execution records, instances, task
 * steps and audit events. BindData fetches the server properties construct through the operation
 * manager and copies each trim count and trim type into a numeric box, a check box and a combo
 * box. UnbindData writes the controls back onto the manager's current construct, so it relies on
 * BindData having loaded that construct first. Each of the four clear handlers asks for
 * confirmation, disables all four clear buttons, asks the operation manager to trim one table, and
 * re-enables the buttons afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.ServerUCs
{
    /// <summary>
    /// Interaction logic for LogManagementUC.xaml
    /// </summary>
    public partial class LogManagementUC : BelveNex.SMC.GUI.PropertyDetailUCBase
    {

        public LogManagementUC()
		{
            InitializeComponent();
           
            // Stores the log management help topic in the inherited m_HelpTopic field.
            m_HelpTopic =BelveNex.Utilities.v11.HelpTopics.LogManagementHelp;
			
		}

        /// <summary>
        /// Fills the controls from a freshly fetched ServerPropertiesConstruct. Each of the four
        /// settings uses the same mapping: Disabled unchecks the box and selects index 0, TrimCount
        /// checks it and selects index 0, and TrimToStorageSpace checks it and selects index 1.
        /// </summary>
        public override void BindData()
        {
            this.UCScrollViewer.ScrollToHome();
            // Clearing the current construct before the fetch means the cast below sees only what
            // FetchConstruct produced, never a construct left over from another panel.
            this.m_OperationManager.CurrentConstruct = null;
            // The ID comes from CurrentConstructInfo cast to ObjectConstruct, so any other info
            // type throws InvalidCastException here.
            this.m_OperationManager.FetchConstruct(ConstructType.ServerProperties, ((ObjectConstruct)this.m_OperationManager.CurrentConstructInfo).ID);
            ServerPropertiesConstruct spc = (ServerPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
            
            // The count is shown even when trimming is disabled, so the last saved count stays
            // visible and is kept if the user re-enables the setting.
            numClearOldExecution.Value = spc.TrimCount;

            switch (spc.TrimTimeFrame) 
            {
                case LogDatabaseTrimType.Disabled: 
                    {
                        this.chkClearOldExecution.IsChecked = false;
                        this.cboClearOldExecution.SelectedIndex = 0;
                        break;
                    }
                case LogDatabaseTrimType.TrimCount:
                    {
                        this.chkClearOldExecution.IsChecked = true;
                        this.cboClearOldExecution.SelectedIndex = 0;
                        break;
                    }
                case LogDatabaseTrimType.TrimToStorageSpace:
                    {
                        this.chkClearOldExecution.IsChecked = true;
                        this.cboClearOldExecution.SelectedIndex = 1;
                        break;

                    }
                // Any other trim type leaves the check box and combo box as they were.
                default:
                    break;
            }

            // The same mapping is applied to instances.
            numClearOldInstances.Value = spc.InstancesTrimCount;

            switch (spc.InstancesTrimTimeFrame)
            {
                case LogDatabaseTrimType.Disabled:
                    {
                        this.chkClearOldInstances.IsChecked = false;
                        this.cboClearOldInstances.SelectedIndex = 0;
                        break;
                    }
                case LogDatabaseTrimType.TrimCount:
                    {
                        this.chkClearOldInstances.IsChecked = true;
                        this.cboClearOldInstances.SelectedIndex = 0;
                        break;
                    }
                case LogDatabaseTrimType.TrimToStorageSpace:
                    {
                        this.chkClearOldInstances.IsChecked = true;
                        this.cboClearOldInstances.SelectedIndex = 1;
                        break;

                    }
                default:
                    break;
            }

            // The same mapping is applied to task steps.
            numClearOldSteps.Value = spc.TaskStepsTrimCount ;

            switch (spc.TaskStepsTrimTimeFrame)
            {
                case LogDatabaseTrimType.Disabled:
                    {
                        this.chkClearOldSteps.IsChecked = false;
                        this.cboClearOldSteps.SelectedIndex = 0;
                        break;
                    }
                case LogDatabaseTrimType.TrimCount:
                    {
                        this.chkClearOldSteps.IsChecked = true;
                        this.cboClearOldSteps.SelectedIndex = 0;
                        break;
                    }
                case LogDatabaseTrimType.TrimToStorageSpace:
                    {
                        this.chkClearOldSteps.IsChecked = true;
                        this.cboClearOldSteps.SelectedIndex = 1;
                        break;

                    }
                default:
                    break;
            }

            // The same mapping is applied to audit events.
            numClearOldAuditEvents.Value = spc.AuditEventsTrimCount ;

            switch (spc.AuditEventsTrimTimeFrame)
            {
                case LogDatabaseTrimType.Disabled:
                    {
                        this.chkClearOldAuditEvents.IsChecked = false;
                        this.cboClearOldAuditEvents.SelectedIndex = 0;
                        break;
                    }
                case LogDatabaseTrimType.TrimCount:
                    {
                        this.chkClearOldAuditEvents.IsChecked = true;
                        this.cboClearOldAuditEvents.SelectedIndex = 0;
                        break;
                    }
                case LogDatabaseTrimType.TrimToStorageSpace:
                    {
                        this.chkClearOldAuditEvents.IsChecked = true;
                        this.cboClearOldAuditEvents.SelectedIndex = 1;
                        break;

                    }
                default:
                    break;
            }


         }

        /// <summary>
        /// Reverses BindData's mapping onto the construct in memory; nothing in this method sends
        /// it anywhere. For each setting, a checked box writes the count, and the combo index
        /// chooses the trim type. An unchecked box sets only the type to Disabled.
        /// </summary>
        public override void UnbindData()
        { 
            // This must be the same ServerPropertiesConstruct that BindData loaded. Any other
            // construct type throws InvalidCastException.
            ServerPropertiesConstruct spc = (ServerPropertiesConstruct)this.m_OperationManager.CurrentConstruct;    
         
            // IsChecked is a nullable bool, so an indeterminate (null) box is treated like an
            // unchecked one and ends as Disabled.
            if (chkClearOldExecution.IsChecked == true)
            {
                spc.TrimCount =(int) numClearOldExecution.Value;

                // Index 0 maps to TrimCount and 1 to TrimToStorageSpace. Any other index, such as
                // -1 with nothing selected, leaves TrimTimeFrame at its previous value.
                switch (cboClearOldExecution.SelectedIndex)
                {
                    case 0:
                        spc.TrimTimeFrame = LogDatabaseTrimType.TrimCount;
                        break;
                   
                    case 1:
                        spc.TrimTimeFrame = LogDatabaseTrimType.TrimToStorageSpace;
                        break;
                    default:
                        break;

                }
                
            }
            else
            {
                // TrimCount is left untouched here. For example, a count of 500 that is unchecked
                // and saved stays 500 with type Disabled, and BindData shows 500 again.
                spc.TrimTimeFrame = LogDatabaseTrimType.Disabled;
            }
                        
            // Same pattern for instances: count from numClearOldInstances, type from
            // cboClearOldInstances.
            if (chkClearOldInstances.IsChecked == true)
             {
                 spc.InstancesTrimCount =(int) numClearOldInstances.Value;

                 switch (cboClearOldInstances.SelectedIndex)
                 {
                     case 0:
                         spc.InstancesTrimTimeFrame = LogDatabaseTrimType.TrimCount;
                         break;

                     case 1:
                         spc.InstancesTrimTimeFrame = LogDatabaseTrimType.TrimToStorageSpace;
                         break;
                     default:
                         break;

                 }

             }
             else
             {
                 spc.InstancesTrimTimeFrame = LogDatabaseTrimType.Disabled;
             }

             // Same pattern for task steps.
             if (chkClearOldSteps.IsChecked == true)
            {
                spc.TaskStepsTrimCount =(int) numClearOldSteps.Value;

                switch (cboClearOldSteps.SelectedIndex)
                {
                    case 0:
                        spc.TaskStepsTrimTimeFrame = LogDatabaseTrimType.TrimCount;
                        break;

                    case 1:
                        spc.TaskStepsTrimTimeFrame = LogDatabaseTrimType.TrimToStorageSpace;
                        break;

                    default:
                        break;

                }

            }
            else
            {
                spc.TaskStepsTrimTimeFrame = LogDatabaseTrimType.Disabled;
            }

             // Same pattern for audit events.
             if (chkClearOldAuditEvents.IsChecked == true)
            {
                spc.AuditEventsTrimCount =(int) numClearOldAuditEvents.Value;

                switch (cboClearOldAuditEvents.SelectedIndex)
                {
                    case 0:
                        spc.AuditEventsTrimTimeFrame = LogDatabaseTrimType.TrimCount;
                        break;

                    case 1:
                        spc.AuditEventsTrimTimeFrame = LogDatabaseTrimType.TrimToStorageSpace;
                        break;

                    default:
                        break;

                }

            }
            else
            {
                spc.AuditEventsTrimTimeFrame = LogDatabaseTrimType.Disabled;
            }
                        
        }

        /// <summary>
        /// Trims the Instances table after the user confirms.
        /// </summary>
        private void btnClearInstances_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // MessageBox.Show blocks until the user answers, and only OK continues. Cancel
                // skips straight to the finally block.
                if (MessageBox.Show(R.PropertiesLogManagementValidationClearPromptInstances , R.PropertiesLogManagementTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    // All four clear buttons are disabled, not just this one, so no other clear
                    // can be started from this panel until the trim call returns.
                    btnClearExecution.IsEnabled = false;
                    btnClearInstances.IsEnabled = false;
                    btnClearSteps.IsEnabled = false;
                    btnClearAuditEvents.IsEnabled = false;

                    // The success message appears only when TrimLoggingTable returns true. A false
                    // result closes silently with no message.
                    if (this.m_OperationManager.TrimLoggingTable(TableToTrim.Instances))
                    {
                        MessageBox.Show(R.PropertiesLogManagementValidationClearMessage, R.PropertiesLogManagementTitle);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the prompt or the trim is passed to ExceptionManager with a
                // fixed caption string rather than escaping the click handler.
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
            finally
            {
                // Runs after success, failure, exceptions and Cancel alike, so the buttons are
                // always left enabled. After Cancel they were never disabled, and this is
                // harmless.
                this.btnClearExecution.IsEnabled = true;
                this.btnClearInstances.IsEnabled = true;
                this.btnClearSteps.IsEnabled = true;
                this.btnClearAuditEvents.IsEnabled = true;
            }


        }

        /// <summary>
        /// Same confirm, disable, trim and re-enable sequence as the instances handler, using the
        /// task steps prompt and TableToTrim.TaskSteps.
        /// </summary>
        private void btnClearSteps_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                if (MessageBox.Show(R.PropertiesLogManagementValidationClearPromptSteps, R.PropertiesLogManagementTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    btnClearExecution.IsEnabled = false;
                    btnClearInstances.IsEnabled = false;
                    btnClearSteps.IsEnabled = false;
                    btnClearAuditEvents.IsEnabled = false;

                    if (this.m_OperationManager.TrimLoggingTable(TableToTrim.TaskSteps))
                    {
                        MessageBox.Show(R.PropertiesLogManagementValidationClearMessage, R.PropertiesLogManagementTitle);
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
            finally
            {
                this.btnClearExecution.IsEnabled = true;
                this.btnClearInstances.IsEnabled = true;
                this.btnClearSteps.IsEnabled = true;
                this.btnClearAuditEvents.IsEnabled = true;
            }

        }

        /// <summary>
        /// Same sequence using the general clear prompt and TableToTrim.InstanceExecution, the
        /// table behind the execution settings.
        /// </summary>
        private void btnClearExecution_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show(R.PropertiesLogManagementValidationClearPrompt, R.PropertiesLogManagementTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    btnClearExecution.IsEnabled = false;
                    btnClearInstances.IsEnabled = false;
                    btnClearSteps.IsEnabled = false;
                    btnClearAuditEvents.IsEnabled = false;

                    if (this.m_OperationManager.TrimLoggingTable(TableToTrim.InstanceExecution))
                    {
                        MessageBox.Show(R.PropertiesLogManagementValidationClearMessage, R.PropertiesLogManagementTitle);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
            finally
            {
                this.btnClearExecution.IsEnabled = true;
                this.btnClearInstances.IsEnabled = true;
                this.btnClearSteps.IsEnabled = true;
                this.btnClearAuditEvents.IsEnabled = true;
            }
        }

        /// <summary>
        /// Same sequence using the audit events prompt and TableToTrim.AuditEvents.
        /// </summary>
        private void BtnClearAuditEvents_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show(R.PropertiesLogManagementValidationClearPromptAuditEvents, R.PropertiesLogManagementTitle, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    btnClearExecution.IsEnabled = false;
                    btnClearInstances.IsEnabled = false;
                    btnClearSteps.IsEnabled = false;
                    btnClearAuditEvents.IsEnabled = false;

                    if (this.m_OperationManager.TrimLoggingTable(TableToTrim.AuditEvents))
                    {
                        MessageBox.Show(R.PropertiesLogManagementValidationClearMessage, R.PropertiesLogManagementTitle);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
            finally
            {
                this.btnClearExecution.IsEnabled = true;
                this.btnClearInstances.IsEnabled = true;
                this.btnClearSteps.IsEnabled = true;
                this.btnClearAuditEvents.IsEnabled = true;
            }
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI.WorkFlowItemUCs
{
    /// <summary>
    /// Interaction logic for ErrorNotificationUC.xaml
    /// </summary>
    public partial class ErrorNotificationUC : PropertyDetailUCBase
    {
        #region Properties

        /// <summary>
        /// Must be set before BindData, because BindDataPart1 passes m_WorkflowID to
        /// FetchConstructProperties to resolve inherited settings in that workflow.
        /// </summary>
        public string WorkflowID
        {
            set
            {
                //workflowID is passed from workflowitemproperties for a specific workflow item
                //allows error profile inheritance checks to happen
                base.m_WorkflowID = value;
            }
        } 

        #endregion

        /// <summary>
        /// Displays the On_Task_Error UC, sets the HelpTopic field.
        /// </summary>
        public ErrorNotificationUC()
        {
            // Required to initialize variables
            InitializeComponent();

            // ---------- Set HelpTopic ----------
            m_HelpTopic = HelpTopics.id3003437;

        }

        #region Public Methods
        /// <summary>
        /// Binds values to controls using m_OperationManager.CurrentConstructInfo. 
        /// </summary>
        public override void BindData()
        {
            //need this to make the error profile inheritance code work as expected
            m_WorkflowItemID = m_OperationManager.CurrentConstructInfo.ID;

            //need to reset the error code properties to the inherited value BEFORE binding it
            //here is where the actual construct gets fetched
            BindDataPart1(null);
        }

        /// <summary>
        /// Fill in a separate method that can be called by other functions if needed
        /// needed to overwrite error profile inheritance values for cancel
        /// </summary>
        private void BindDataPart1(WorkflowItemPropertiesConstruct theWorkflowItemPrototype)
        {
            //make sure to reset the current construct
            m_OperationManager.CurrentConstruct = null;

            //fetch properties - DO NOT use FetchConstruct() here. We need to use FetchConstructProperties instead
            //to fetch the workflow item's properties [in the context of a specific workflow item] and handle error profile inheritance
            m_OperationManager.FetchConstructProperties(ConstructType.WorkflowItem, this.m_ServerID, this.m_WorkflowID, this.m_AgentID, this.m_TaskID, this.m_WorkflowItemID, theWorkflowItemPrototype);
          
            //call the remaining code in this method so we can retain the theWorkflowItemPrototype input parameter
            BindDataPart2();
        }

        /// <summary>
        /// Expects CurrentConstruct to already hold a WorkflowItemPropertiesConstruct. The cast
        /// throws for any other type, and the first property read throws on null. It reads the
        /// current construct into the controls without fetching.
        /// </summary>
        public void BindDataPart2()
        {
           
            //scroll the user control to the top
            UCScrollViewer.ScrollToHome();

            //using the error profile inheritance is context sensitive to the current server, workflow, and agent...
            WorkflowItemPropertiesConstruct theConstruct = (WorkflowItemPropertiesConstruct)(m_OperationManager.CurrentConstruct);
           
               
            //handle error profile inheritance
            m_InheritancePath = theConstruct.OnErrorPropertiesInheritancePath;
            // Both calls pass false, so they only switch inheritedPanel. Passing true would call
            // BindDataPart1 again and re-enter this method.
            if (theConstruct.OnErrorPropertiesSpecified)
                this.OverrideProperties(false);
            else
                this.InheritProperties(false);

            //make sure that fetched construct's OnBeforeErrorAction always is assigned a valid value of Continue or RetryTaskAfterDelay and warn the user if not
            //this is to prevent an unexpected state
            switch (theConstruct.OnBeforeErrorAction)
            {
                case OnErrorActions.Continue:
                    radBeforeContinue.IsChecked = true;
                    break;
                case OnErrorActions.RetryTaskAfterDelay:
                    radBeforeRetry.IsChecked = true;
                    break;
                // No radio is set here, so the earlier selection stays. If none is checked,
                // ValidateData returns false and UnbindData throws.
                default:
                    MessageBox.Show(R.PropertiesOnWorkflowItemErrorCodeWarning, R.PropertiesOnWorkflowItemErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
            }
            numBeforeRetryDelay.Value = theConstruct.BeforeRetryDelay;
            numBeforeRetryTimes.Value = theConstruct.BeforeRetryCount;


            //make sure that fetched construct's OnErrorAction always is assigned a valid value of Continue, StopCurrent, StopOther, or StopWorkflow and warn the user if not
            //this is to prevent an unexpected state
            switch (theConstruct.OnErrorAction)
            {
                case OnErrorActions.Continue:
                    radContinue.IsChecked = true;
                    break;
                case OnErrorActions.StopCurrent:
                    radStopCurrent.IsChecked = true;
                    break;
                case OnErrorActions.StopOther:
                    radStopOther.IsChecked = true;
                    break;
                case OnErrorActions.StopWorkflow:
                    radStopWorkflow.IsChecked = true;
                    break;
                default:
                    MessageBox.Show(R.PropertiesOnWorkflowItemErrorCodeWarning, R.PropertiesOnWorkflowItemErrorTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
            }
            chkFailWorkflow.IsChecked = theConstruct.FailWorkflow;
            chkFailWorkflowUnhandled.IsChecked = theConstruct.ErrorOnUnhandledFailure;

            
        }

        /// <summary>
        /// Updates m_OperationManager.CurrentConstruct w/ the values of the controls.
        /// </summary>
        public override void UnbindData() 
        {

            //using the CurrentConstruct object in PropertyOperationManager to update values. Allows a steady, constant instance to work with...
            WorkflowItemPropertiesConstruct theConstruct = (WorkflowItemPropertiesConstruct)(m_OperationManager.CurrentConstruct);

            // The enabled state of pnlMain is the override flag. Enabled saves these settings as
            // the item's own; disabled marks them as inherited.
            theConstruct.OnErrorPropertiesSpecified = pnlMain.IsEnabled;

            //error profile inheritance now requires us to assign a proper ID to the properties and set its parent ID to the workflow item construct's ID
            //since m_OperationManager.CurrentConstruct should be reset to null, we can set the bool property OnErrorPropertiesSpecified to its boolean value
            //but also need to assign the ID of m_OperationManager's m_CurrentConstructInfo.ID to m_CurrentConstruct's ID and then m_CurrentConstruct.ParentID
            if (theConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                // ConstructType.ErrorProperties's parent ID in the SDK is hardcoded as {F910794D-0969-409d-9096-BB9A5BF3D5FE}.
                theConstruct.ID = Guid.NewGuid().ToString();
                theConstruct.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }

            if (radBeforeContinue.IsChecked == true)
            {
                theConstruct.OnBeforeErrorAction = OnErrorActions.Continue;
            }
            else if (radBeforeRetry.IsChecked == true)
            {
                theConstruct.OnBeforeErrorAction = OnErrorActions.RetryTaskAfterDelay;
            }
            else
            {
               // ValidateData returns false for this same state. Here it surfaces as an exception
               // instead.
               throw new Exception(R.PropertiesOnWorkflowItemErrorCodeWarning);
            }

            // Count and delay are saved whichever before-error option is chosen, so a switch back
            // to Retry keeps them.
            theConstruct.BeforeRetryDelay = (int)numBeforeRetryDelay.Value;
            theConstruct.BeforeRetryCount = (int)numBeforeRetryTimes.Value;

            if (radContinue.IsChecked == true)
            {
                theConstruct.OnErrorAction = OnErrorActions.Continue;
            }
            else if (radStopCurrent.IsChecked == true)
            {
                theConstruct.OnErrorAction = OnErrorActions.StopCurrent;
            }
            else if (radStopOther.IsChecked == true)
            {
                theConstruct.OnErrorAction = OnErrorActions.StopOther;
            }
            else if (radStopWorkflow.IsChecked == true)
            {
                theConstruct.OnErrorAction = OnErrorActions.StopWorkflow;
            }
            else
            {
                throw new Exception(R.PropertiesOnWorkflowItemErrorCodeWarning);
            }

            // IsChecked is bool?, and the cast throws if it is null. A two-state CheckBox set from
            // a bool does not produce null.
            theConstruct.FailWorkflow = (bool)chkFailWorkflow.IsChecked;
            theConstruct.ErrorOnUnhandledFailure = (bool)chkFailWorkflowUnhandled.IsChecked;

        }

        /// <summary>
        /// General validation code.
        /// Returns true if save operation can continue.
        /// Returns false if problem found. Save operation aborted.
        /// </summary>
        public override bool ValidateData() 
        {
            // The limits apply only while Retry is selected: 10000 passes and 10001 is rejected.
            // With Continue selected, larger values are not checked here and UnbindData still
            // saves them.
            if (radBeforeRetry.IsChecked == true)
            {           
                if (numBeforeRetryTimes.Value > 10000)    // 10,000 retry times
                {
                    MessageBox.Show(R.PropertiesErrorValidationMaxValue, R.PropertyUCsWorkFlowUcsErrorNotificationUC, MessageBoxButton.OK, MessageBoxImage.Hand);
                    numBeforeRetryTimes.Focus();
                    return false;
                }

                if (numBeforeRetryDelay.Value > 10000)
                {
                    MessageBox.Show(R.PropertiesErrorValidationMaxValue, R.PropertyUCsWorkFlowUcsErrorNotificationUC, MessageBoxButton.OK, MessageBoxImage.Hand);
                    numBeforeRetryDelay.Focus();
                    return false;
                }
            }
            else if (radBeforeContinue.IsChecked != true) // ensure that one of the before error options is checked
            {
                // Returns false with no message or focus change, so the save stops without telling
                // the user why.
                return false;
            }

            // The same silent refusal applies when no on-error option is checked.
            if (radContinue.IsChecked != true && radStopCurrent.IsChecked != true && radStopOther.IsChecked != true && radStopWorkflow.IsChecked != true)
            {   // one of the error options has to be checked
                return false;
            }

            return true;
        }

        /// <summary>
        /// Makes the UCs set to their original size.
        /// </summary>
        public override void HideInheritanceLinks()
        {
            // With pnlMain enabled, the next UnbindData saves OnErrorPropertiesSpecified as true
            // unless the panel is disabled again. Zero-height rows hide both the override and
            // inherit links.
            pnlMain.IsEnabled = true;
            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }
        #endregion

        #region Inheritance Methods
        /// <summary>
        /// Method for setting controls to inherit a value from their super object.
        /// </summary>
        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                WorkflowItemPropertiesConstruct theConstruct = (WorkflowItemPropertiesConstruct)(m_OperationManager.CurrentConstruct);
                //set theConstruct.OnErrorPropertiesSpecified below BEFORE calling 2nd part of this method
                //since if we set it after we risk overriding our desired setting
                theConstruct.OnErrorPropertiesSpecified = false;

                // theConstruct was read before BindDataPart1 clears CurrentConstruct, so the fetch
                // still receives it as the prototype, with OnErrorPropertiesSpecified already
                // false.
                BindDataPart1(theConstruct);                           
            }

            // Display the panel that has the inheritance text in it and hide the other one.
            inheritedPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Method for overriding inheritance of controls.
        /// The super object's data is loaded and the user can specify 
        /// a local value.
        /// </summary>
        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                // The refetch may call InheritProperties(false) and show inheritedPanel when the
                // stored settings are not specified. The Collapsed assignment below runs last and
                // decides what is shown.
                BindDataPart1(null);
            }

            // Display the panel that has the "Separate definition from..." text in it and hide the other one.
            inheritedPanel.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Events
        /// <summary>
        /// Switches the UC to override its inherited properties.
        /// </summary>
        private void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

        /// <summary>
        /// Switches the UC to inherit its properties.
        /// </summary>
        private void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }
        #endregion
    }
}

using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.TaskUCs
{
    /// ------------------------------------------------------------
    /// <summary>
    /// This UserControl is the code behind class for the
    /// ExecutionUC user control.
    /// </summary>
    /// ------------------------------------------------------------
    public partial class ExecutionUC : PropertyDetailUCBase
    {

        /// <summary>
        /// Flag used to suspend the handling of changes to the delay text.
        /// </summary>
        private bool skipChanges = false;

        /// ---------------------------------------------------------------
        /// <summary>Constructor</summary>
        /// ---------------------------------------------------------------
        public ExecutionUC()
            : base()
        {
            InitializeComponent();
            m_HelpTopic = BelveNex.Utilities.v11.HelpTopics.MA_SVR_1_0_L_Execution_Tab;
        }


        /// ---------------------------------------------------------
        /// <summary>
        /// This method will set the properties of the user controls
        /// using the m_OperationManager
        /// </summary>
        /// ---------------------------------------------------------
        public override void BindData()
        {
            m_TaskID = m_OperationManager.CurrentConstructInfo.ID;
            BindDataPart1(null);
        }

        private void BindDataPart1(TaskPropertiesConstruct theTaskPrototype)
        {
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstructProperties(ConstructType.TaskObject, m_ServerID, m_WorkflowID, m_AgentID, m_TaskID, theTaskPrototype);
            BindDataPart2();
        }

        private void BindDataPart2()
        {
            UCScrollViewer.ScrollToHome();
            TaskPropertiesConstruct objPC = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;

            m_InheritancePath = objPC.ExecutionPropertiesInheritancePath;
            // Passing false avoids a second fetch, since the construct was just loaded.
            if (objPC.ExecutionPropertiesSpecified) OverrideProperties(false);
            else InheritProperties(false);
            // The delay box is bound to the slider value, so this also rewrites its text and
            // raises txtDelay_TextChanged.
            trkSpeed.Value = objPC.TaskExecutionSpeed;
            chkCanStop.IsChecked = objPC.CanStopTask;

        }

        /// -----------------------------------------------------
        /// <summary>
        /// Takes the properties from the controls and assigns them
        /// to the current construct
        /// </summary>
        /// <seealso cref="BindData()"/>
        /// -----------------------------------------------------
        public override void UnbindData()
        {
            TaskPropertiesConstruct objPC = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;
            objPC.ExecutionPropertiesSpecified = pnlMain.IsEnabled;

            // A construct with this parent ID gets a new ID and the current task as parent before
            // its values are written.
            if (objPC.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                objPC.ID = Guid.NewGuid().ToString();
                objPC.ParentID = m_OperationManager.CurrentConstructInfo.ID;
            }


            // The cast truncates any fractional slider value.
            objPC.TaskExecutionSpeed = (int)trkSpeed.Value;
            objPC.CanStopTask = chkCanStop.IsChecked.Value;
        }

        public override void HideInheritanceLinks()
        {
            pnlMain.IsEnabled = true;
            gridRow0.Height = new GridLength(0);
            gridRow1.Height = new GridLength(0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            if (CalledFromEventHandler)
            {
                TaskPropertiesConstruct taskProperties = (TaskPropertiesConstruct)m_OperationManager.CurrentConstruct;
                taskProperties.ExecutionPropertiesSpecified = false;
                BindDataPart1(taskProperties);
            }

            inheritedPanel.Visibility = Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            //Only do a DB call if this is spefically called from the user's click event.
            //Otherwise, this method is called during the BindData event, and we don't
            //need to do double DB calls.
            if (CalledFromEventHandler)
            {
                BindDataPart1(null);
            }

            inheritedPanel.Visibility = Visibility.Collapsed;
        }

        private void overrideLink_Click(object sender, RoutedEventArgs e)
        {
            OverrideProperties(true);
        }

        private void inheritLink_Click(object sender, RoutedEventArgs e)
        {
            InheritProperties(true);
        }

        /// <summary>
        /// Event handler for the TextChanged event on the delay txb control.
        /// </summary>
        private void txtDelay_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Rewriting txtDelay.Text below raises this event again. The flag makes those nested
            // calls return at once.
            if (skipChanges)
                return;

            skipChanges = true;

            var delay = 0;
            var min = (int)this.trkSpeed.Minimum;
            var max = (int)this.trkSpeed.Maximum;

            // All non-digits are removed, so the value can never be negative: " 1a2 " becomes "12"
            // and "-5" becomes "5".
            var text = Regex.Replace(this.txtDelay.Text.Trim(), @"\D*", string.Empty);
            // "007" becomes "7". "000" becomes empty, which fails to parse and falls back to the
            // minimum.
            text = Regex.Replace(text, @"^0*", string.Empty); //remove leading zeros.

            // Parsing also fails on digit strings past Int32.MaxValue, and those become the
            // minimum too.
            if (Int32.TryParse(text, out delay))
            {
                // Values are clamped to the slider range. For example, with Maximum 100, typing
                // 250 shows 100.
                if (delay > max)
                    this.txtDelay.Text = max.ToString();

                else if (delay < min)
                    this.txtDelay.Text = min.ToString();

                else
                    this.txtDelay.Text = delay.ToString();
            }
            else
            {
                this.txtDelay.Text = min.ToString();
            }

            //When txtDelay.Text.Length reaches the length of the max value, 
            //the next item selected is all the text in the textbox.
            if (this.txtDelay.Text.Trim().Length == max.ToString().Length ||
                this.txtDelay.Text.Trim() == min.ToString())
            {
                this.txtDelay.SelectAll();
            }
            else
            {
                // Otherwise the caret goes to the end, so typing continues after the digits.
                this.txtDelay.SelectionStart = this.txtDelay.Text.Length;
            }

            skipChanges = false;
        }
    }
}

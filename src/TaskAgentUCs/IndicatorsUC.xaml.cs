/*
 * Edits a task agent's indicator settings: tray icon mode and menu, the running-task window flags,
 * and the interrupt hotkey. BindData records the agent ID, BindDataPart1 clears and refetches the
 * current construct from the operation manager, and BindDataPart2 loads it into the controls.
 * UnbindData writes the controls back and converts the combo position to the tray enum. The
 * inherit link clears IndicatorsPropertiesSpecified and refetches with the construct as prototype;
 * the override link refetches with none. The enabled state of pnlMain sets whether the values are
 * saved as specified.
 */
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using System;

namespace BelveNex.SMC.GUI.TaskAgentUCs
{
    /// <summary>
    /// Interaction logic for IndicatorsUC.xaml
    /// </summary>
    public partial class IndicatorsUC : PropertyDetailUCBase
    {
        public IndicatorsUC()
        {
            this.InitializeComponent();

            this.m_HelpTopic = HelpTopics.PropertiesIndicators;
        }

        public override void BindData()
        {
            // The stored agent ID is reused by every later BindDataPart1 call, including those
            // from the inherit and override links.
            this.m_AgentID = this.m_OperationManager.CurrentConstructInfo.ID;

            this.BindDataPart1(null);
        }

        private void BindDataPart1(AgentPropertiesConstruct theAgentPrototype)
        {
            // Nulling CurrentConstruct first means the cast in BindDataPart2 sees only the
            // construct this fetch produced. A null prototype gives a plain reload;
            // InheritProperties passes the construct whose flag it has just cleared.
            this.m_OperationManager.CurrentConstruct = null;
            this.m_OperationManager.FetchConstructProperties(ConstructType.TaskAgent, this.m_ServerID, this.m_WorkflowID, this.m_AgentID, this.m_TaskID, theAgentPrototype);
            this.BindDataPart2();
        }

        private void BindDataPart2()
        {
            this.UCScrollViewer.ScrollToHome();

            // retrieve the construct object manager
            AgentPropertiesConstruct AgentConstruct = (AgentPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
            this.m_InheritancePath = AgentConstruct.IndicatorsPropertiesInheritancePath;

            // Passing false keeps these calls from refetching, which would re-enter BindDataPart2.
            if (AgentConstruct.IndicatorsPropertiesSpecified)
                this.OverrideProperties(false);
            else
                this.InheritProperties(false);

            // Maps the tray enum to combo positions: Enable→0, Disable→1, Override→2. UnbindData
            // applies the inverse mapping, so the combo's item order must match both switches. Any
            // other enum value leaves the previous selection in place.
            switch (AgentConstruct.ShowTrayIcon)
            {
                case PrefsShowTrayIcon.Enable:
                    this.cboTrayOptions.SelectedIndex = 0;
                    break;

                case PrefsShowTrayIcon.Disable:
                    this.cboTrayOptions.SelectedIndex = 1;
                    break;

                case PrefsShowTrayIcon.Override:
                    this.cboTrayOptions.SelectedIndex = 2;
                    break;
            }

            // Each boolean setting maps to one checkbox, and UnbindData reads them back in the
            // same pairing.
            this.chkShowTrayIconMenu.IsChecked = AgentConstruct.ShowTrayIconMenu;
            this.chkDisplay.IsChecked = AgentConstruct.ShowRunningTaskWindow;
            this.chkTitlebar.IsChecked = AgentConstruct.RunningTaskWindowWithTitleBar;
            this.chkOnTop.IsChecked = AgentConstruct.RunningTaskOnTop;
            this.chkTransparent.IsChecked = AgentConstruct.RunningTaskWindowTransparent;
            this.chkEnableHotkey.IsChecked = AgentConstruct.UseInterruptHotkey;
            this.hotHotkey.Text = AgentConstruct.InterruptHotkey;
        }

        public override void UnbindData()     // pass GUI data into construct objectmanagers
        {
            // retrieve the construct object manager
            var AgentConstruct = (AgentPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
            // An enabled pnlMain stores the indicator settings as specified and a disabled one
            // stores them as inherited.
            AgentConstruct.IndicatorsPropertiesSpecified = this.pnlMain.IsEnabled;

            // For a construct whose ParentID equals this fixed GUID string, a new ID is generated
            // and the parent becomes the current construct info's ID before any values are
            // written.
            if (AgentConstruct.ParentID == "{F910794D-0969-409d-9096-BB9A5BF3D5FE}")
            {
                AgentConstruct.ID = Guid.NewGuid().ToString();
                AgentConstruct.ParentID = this.m_OperationManager.CurrentConstructInfo.ID;
            }

            // A SelectedIndex outside 0–2, such as -1 when nothing is selected, leaves
            // ShowTrayIcon at its fetched value.
            switch (this.cboTrayOptions.SelectedIndex)
            {
                case 0:
                    AgentConstruct.ShowTrayIcon = PrefsShowTrayIcon.Enable;
                    break;

                case 1:
                    AgentConstruct.ShowTrayIcon = PrefsShowTrayIcon.Disable;
                    break;

                case 2:
                    AgentConstruct.ShowTrayIcon = PrefsShowTrayIcon.Override;
                    break;
            }

            // IsChecked.Value expects each checkbox to hold true or false rather than null.
            AgentConstruct.ShowTrayIconMenu = this.chkShowTrayIconMenu.IsChecked.Value;
            AgentConstruct.ShowRunningTaskWindow = this.chkDisplay.IsChecked.Value;
            AgentConstruct.RunningTaskWindowWithTitleBar = this.chkTitlebar.IsChecked.Value;
            AgentConstruct.RunningTaskOnTop = this.chkOnTop.IsChecked.Value;
            AgentConstruct.RunningTaskWindowTransparent = this.chkTransparent.IsChecked.Value;
            AgentConstruct.UseInterruptHotkey = this.chkEnableHotkey.IsChecked.Value;
            // The hotkey text is stored exactly as typed; nothing here checks its format.
            AgentConstruct.InterruptHotkey = this.hotHotkey.Text;
        }

        public override void HideInheritanceLinks()
        {
            // With pnlMain forced on, UnbindData will save these settings as specified; the first
            // two grid rows get zero height.
            this.pnlMain.IsEnabled = true;

            this.gridRow0.Height = new System.Windows.GridLength(0);
            this.gridRow1.Height = new System.Windows.GridLength(0);
        }

        protected override void InheritProperties(bool CalledFromEventHandler)
        {
            // From a link click, the flag is reset on the live construct and that construct is
            // handed to the refetch as prototype; otherwise only inheritedPanel is shown.
            if (CalledFromEventHandler)
            {
                // reset construct override attribute, reload default properties
                var AgentConstruct = (AgentPropertiesConstruct)this.m_OperationManager.CurrentConstruct;
                AgentConstruct.IndicatorsPropertiesSpecified = false;
                this.BindDataPart1(AgentConstruct);
            }

            this.inheritedPanel.Visibility = System.Windows.Visibility.Visible;
        }

        protected override void OverrideProperties(bool CalledFromEventHandler)
        {
            // From a link click, this reloads with a null prototype and leaves the specified flag
            // for UnbindData to take from pnlMain.
            if (CalledFromEventHandler)
            {
                // reload current properties
                this.BindDataPart1(null);
            }

            this.inheritedPanel.Visibility = System.Windows.Visibility.Collapsed;
        }

        private void overrideLink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.OverrideProperties(true);
        }

        private void inheritLink_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.InheritProperties(true);
        }
    }
}

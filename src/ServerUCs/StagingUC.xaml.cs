/*
 * Shows and edits the server's staging completion settings: the default completion state, whether
 * a lowest completion state is used, and what that lowest state is. BindData fetches a fresh
 * server-properties construct through the operation manager and maps each CompletionState to a
 * combo index: Continue 0, Pause 1, Suspend 2, Terminate 3. UnbindData maps the indexes back into
 * the same construct, so it relies on BindData having run first.
 */
using System.Windows;
using System.Windows.Controls;

using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.ServerUCs
{
	/// <summary>
	/// Interaction logic for StagingUC.xaml
	/// </summary>
	public partial class StagingUC : PropertyDetailUCBase
	{
        public StagingUC()
		{
			InitializeComponent();
            m_HelpTopic = HelpTopics.SMC_Properties_WebServer_Staging;
		}

		public override void BindData()
		{
            UCScrollViewer.ScrollToHome();
            // The construct is read back from CurrentConstruct after the fetch, so it is cleared
            // first; otherwise a construct left by another page could be cast here.
            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(ConstructType.SERVERPROPERTIES, m_OperationManager.CurrentConstructInfo.ID);
			ServerPropertiesConstruct serverProperties = (ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;

            // For example, a DefaultStaging of Suspend selects index 2. A state outside these four
            // cases leaves the combo unchanged.
            switch (serverProperties.DefaultStaging)
            {
                case CompletionState.Continue:
                    cboDefaultCompletionState.SelectedIndex = 0;
                    break;
                case CompletionState.Pause:
                    cboDefaultCompletionState.SelectedIndex = 1;
                    break;
                case CompletionState.Suspend:
                    cboDefaultCompletionState.SelectedIndex = 2;
                    break;
                case CompletionState.Terminate:
                    cboDefaultCompletionState.SelectedIndex = 3;
                    break;
            }

            // The checkbox and the lowest-state combo are filled independently, so the combo shows
            // the stored state even when the box is unchecked.
            chkUseLowestCompletionState.IsChecked = serverProperties.UseLowestCompletionState;

            switch (serverProperties.LowestCompletionState)
            {
                case CompletionState.Continue:
                    cboLowestCompletionState.SelectedIndex = 0;
                    break;
                case CompletionState.Pause:
                    cboLowestCompletionState.SelectedIndex = 1;
                    break;
                case CompletionState.Suspend:
                    cboLowestCompletionState.SelectedIndex = 2;
                    break;
                case CompletionState.Terminate:
                    cboLowestCompletionState.SelectedIndex = 3;
                    break;
            }
        }

		public override void UnbindData()
		{
            ServerPropertiesConstruct serverProperties = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;
            // An index of -1 (nothing selected) matches no case and leaves DefaultStaging as it
            // was fetched.
            switch (cboDefaultCompletionState.SelectedIndex)
            {
                case 0:
                    serverProperties.DefaultStaging = CompletionState.Continue;
                    break;
                case 1:
                    serverProperties.DefaultStaging = CompletionState.Pause;
                    break;
                case 2:
                    serverProperties.DefaultStaging = CompletionState.Suspend;
                    break;
                case 3:
                    serverProperties.DefaultStaging = CompletionState.Terminate;
                    break;
            }
            // IsChecked.Value needs the box to hold true or false; a null (indeterminate) state
            // would throw here.
            serverProperties.UseLowestCompletionState = chkUseLowestCompletionState.IsChecked.Value;
            // The lowest state is written whatever the checkbox holds, so it is kept even while
            // its use is switched off.
            switch (cboLowestCompletionState.SelectedIndex)
            {
                case 0:
                    serverProperties.LowestCompletionState = CompletionState.Continue;
                    break;
                case 1:
                    serverProperties.LowestCompletionState = CompletionState.Pause;
                    break;
                case 2:
                    serverProperties.LowestCompletionState = CompletionState.Suspend;
                    break;
                case 3:
                    serverProperties.LowestCompletionState = CompletionState.Terminate;
                    break;
            }
        }
	}
}

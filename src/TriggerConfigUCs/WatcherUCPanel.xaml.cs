#region Using...

using System;
using System.Windows;
using System.Windows.Threading;
using BelveNex.Constructs.v11;
using Constructs = BelveNex.Constructs.v11;
using Triggers = BelveNex.Triggers;
using UI = BelveNex.Triggers.UI;
using Stock = BelveNex.Triggers.Stock.UI;
using BelveNex.Utilities.v11;

#endregion

namespace BelveNex.SMC.GUI.TriggerConfigUCs
{
    public partial class WatcherUCPanel
    {
        public WatcherUCPanel(BelveNex.Constructs.v11.TriggerConstruct triggerConstruct)
        {
            InitializeComponent();
            // Gets the editor for this trigger construct from the shared singleton and hosts it in
            // ccTrigUI. UIError is detached again in WatcherUCBase_Unloaded.
            EditPane = Stock.TriggerUISingleton.Instance.GetEditor(triggerConstruct);
            ccTrigUI.Content = EditPane;
            EditPane.UIError += EditPane_UIError;

            //the editor can ask for the console's main window to be shown or hidden
            EditPane.ToggleEditorVisibility += EditPane_ToggleEditorVisibility;

            // Picks the help topic for this trigger type. ActiveX and any type not listed fall
            // back to HelpTopics.Error.
            switch (triggerConstruct.TriggerType)
            {
                case TriggerType.FileCreation:
                    m_HelpTopic = HelpTopics.FileCreationTrigger;
                    break;
                case TriggerType.FileDelete:
                    m_HelpTopic = HelpTopics.FileDeletedTrigger;
                    break;
                case TriggerType.FileModified:
                    m_HelpTopic = HelpTopics.FileModificationTrigger;
                    break;
                case TriggerType.FolderCount:
                    m_HelpTopic = HelpTopics.FolderCountTrigger;
                    break;
                case TriggerType.FolderCreation:
                    m_HelpTopic = HelpTopics.FolderCreationTrigger;
                    break;
                case TriggerType.FolderDelete:
                    m_HelpTopic = HelpTopics.FolderDeletedTrigger;
                    break;
                case TriggerType.FolderModified:
                    m_HelpTopic = HelpTopics.FolderModificationTrigger;
                    break;
                case TriggerType.Manual:
                    m_HelpTopic = HelpTopics.ManualTrigger;
                    break;
                case TriggerType.Schedule:
                    m_HelpTopic = HelpTopics.ScheduleTrigger;
                    break;
                case TriggerType.Email:
                    m_HelpTopic = HelpTopics.EMailReceivedTrigger;
                    break;
                case TriggerType.Database:
                    m_HelpTopic = HelpTopics.DatabaseTrigger;
                    break;
                case TriggerType.WMI:
                    m_HelpTopic = HelpTopics.WMITrigger;
                    break;
                case TriggerType.Script:
                    m_HelpTopic = HelpTopics.ScriptTrigger;
                    break;
                case TriggerType.Matching:
                    m_HelpTopic = HelpTopics.MatchingMessageTrigger;
                    break;
                case TriggerType.HostEvent:
                    m_HelpTopic = HelpTopics.HostEventTrigger;
                    break;
                case TriggerType.ActiveX:
                default:
                    m_HelpTopic = HelpTopics.Error;
                    break;
            }

            //This is a bandaid until we figure out why SizeToContent doesn't work after the first time
            if (triggerConstruct.TriggerType == TriggerType.FileModified)
            {
                // Loaded priority defers the resize until the panel sits in its window's logical
                // tree. Run directly from the constructor, the parent walk would find no window
                // yet.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action)(() =>
                    {
                        //Get the window
                        DependencyObject window = this;
                        // Climbs logical parents until a PresentationWindow is found. If none
                        // hosts the panel, window ends as null and nothing is resized.
                        while (window != null)
                        {
                            if (window is PresentationWindow) break;
                            window = LogicalTreeHelper.GetParent(window);
                        }

                        // Dropping to Manual lets the fixed 600 height apply; returning to
                        // SizeToContent.Height then makes the window size itself to its content
                        // again.
                        if (window is PresentationWindow)
                        {
                            ((PresentationWindow)window).SizeToContent = SizeToContent.Manual;
                            ((PresentationWindow)window).Height = 600;
                            ((PresentationWindow)window).SizeToContent = SizeToContent.Height;
                        }
                    }));
            }
        }

        private void EditPane_ToggleEditorVisibility(object sender, UI.ToggleEditorVisibilityEventArgs args)
        {
            //silently eat an exception where if the MainWindow is NULL, our command generates an
            //error (this should only effect people using non UI version of console
            try
            {
                // Shows or hides the console's main window as the editor requests.
                if (args.ShowWindow) System.Windows.Application.Current.MainWindow.Show();
                else System.Windows.Application.Current.MainWindow.Hide();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Editor errors go to the shared exception handler instead of propagating.
        /// </summary>
        private void EditPane_UIError(object sender, UI.TriggerUIErrorEventArgs args)
        {
            ExceptionManager.HandleException(args.Error);
        }

        private void WatcherUCBase_Unloaded(object sender, RoutedEventArgs e)
        {
            //The trigger UI has a StaticResource that needs to be cleaned up from M.RD. If clicked multiple times,
            //this can lead to StackOverOverflows when another control tries to register for this resource.
            ccTrigUI.Content = null;
            //This only happens when the window isn't closed if its closed and there is multiple instances the method will stop at the second
            //since ApplicationExit nulls it.
            EditPane.UIError -= EditPane_UIError;
        }
    }
}

/*
 * Lists every loaded trigger type and lets the user add one to the item identified by the parent
 * ID. Confirming an allowed trigger, or double-clicking it, builds a new trigger construct and
 * stores it as the operation manager's CurrentTrigger. The manager is then asked to add it, and
 * TriggerBackNavigationRequested is raised so the host can leave the page.
 */
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.Triggers;
using BelveNex.Triggers.Stock.UI;
using BelveNex.Utilities.v11;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for Triggers.xaml.
    /// </summary>
    public partial class Triggers : PropertyUCBase
    {
        public delegate void TriggerBackNavigationRequestedDelegate();

        /// <summary>
        /// Private member variables.
        /// </summary>
        private string m_ParentID;

        /// <summary>
        /// Raised after OK, after cancel, or after an add by double click; hosts subscribe to leave
        /// this page.
        /// </summary>
        public event TriggerBackNavigationRequestedDelegate TriggerBackNavigationRequested;

        protected void RaiseTriggerBackNavigationRequested()
        {
            // With no subscribers the event is null, so it is checked before invoking.
            if (TriggerBackNavigationRequested != null)
                TriggerBackNavigationRequested();
        }

        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="parentID"></param>
        public Triggers(string parentID)
        {
            InitializeComponent();
            m_ParentID = parentID;
            // Each loaded trigger is wrapped once in a TriggerGUIConstruct, in the order the
            // singleton returns them.
            foreach (BelveNex.Triggers.Trigger trigger in TriggerUISingleton.Instance.GetLoadedTriggers())
            {
                triggersList.Items.Add(new TriggerGUIConstruct(trigger));
            }
            
            m_HelpTopic = HelpTopics.Triggers;
        }

        /// <summary>
        /// Procedure of unbind UI to construct.
        /// </summary>
        public void UnbindData()
        {
            // Relies on HandleAdd having set CurrentTrigger first.
            m_OperationManager.AddNewTrigger(m_ParentID);
        }

        /// <summary>
        /// HandleAdd
        /// </summary>
        private void HandleAdd()
        {
            // With nothing selected, a message is shown and nothing is added.
            if (triggersList.SelectedIndex < 0)
            {
                MessageBox.Show(R.TriggerUCTrigersValidationMessage, R.TriggerUCTrigersValidationTitle);
            }
            else
            {
                TriggerConstruct trigger = TriggerUISingleton.Instance.CreateTriggerConstruct((triggersList.SelectedItem as TriggerGUIConstruct).TriggerObject);
                // The construct is marked as new and made current before UnbindData asks the
                // manager to add it.
                trigger.ConstructAction = ActionType.AddNew;
                m_OperationManager.CurrentTrigger = trigger;
                UnbindData();
            }
        }

        #region Event Handler

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RaiseTriggerBackNavigationRequested();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Back navigation is raised even when HandleAdd only showed the no-selection
                // message.
                HandleAdd();
                RaiseTriggerBackNavigationRequested();
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void ListViewItem_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (triggersList.SelectedItem != null)
                {
                    TriggerGUIConstruct selectedItem = (TriggerGUIConstruct)triggersList.SelectedItem;
                    // Double clicks on triggers that are not allowed are ignored.
                    if (selectedItem.IsAllowed)
                    {
                        System.Threading.Thread.Sleep(100);//Wait for the selection to complete
                        HandleAdd();
                        RaiseTriggerBackNavigationRequested();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        private void triggersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string description = string.Empty;
            string notAllowedMessage = string.Empty;
            // OK starts disabled and is enabled only for an allowed trigger; with no selection,
            // both text boxes are cleared.
            btnOK.IsEnabled = false;
            if (triggersList.SelectedItem != null)
            {

                TriggerGUIConstruct selectedItem = (TriggerGUIConstruct)triggersList.SelectedItem;
                description = selectedItem.TriggerObject.Description;
                notAllowedMessage = selectedItem.NotAllowedMessage;
                if (selectedItem.IsAllowed)
                {
                    btnOK.IsEnabled = true;
                }
            }
            txtTriggerDescription.Text = description;
            txtNotAllowedMessage.Text = notAllowedMessage;
        }

        #endregion
    }
}

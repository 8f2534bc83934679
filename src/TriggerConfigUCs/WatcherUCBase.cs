/*
 * Base for trigger configuration panels, driven by m_OperationManager.CurrentTrigger. BindData
 * shows either the empty panel or the editor, depending on the trigger's Empty flag, and loads the
 * trigger into EditPane through a binder. UnbindData writes the editor's state back into the
 * trigger. The Update button ignores repeat clicks, validates non-empty triggers, unbinds,
 * optionally calls SaveTriggerModifications, and then raises back navigation and UpdateClicked.
 * Subclass XAML must name a StackPanel pnlEmpty and a PlainButton btnMakeEmpty, because they are
 * looked up with FindName.
 */
#region Using...

using BelveNex.Triggers;
using System;
using System.Windows;
using Stock = BelveNex.Triggers.Stock.UI;
using Constructs = BelveNex.Constructs.v11;
using UI = BelveNex.Triggers.UI;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;

#endregion

namespace BelveNex.SMC.GUI.TriggerConfigUCs
{
    public class WatcherUCBase : UCBase
    {

        #region Properties

        /// <summary>
        /// Write-only switch; when false, Update still writes the editor into CurrentTrigger but
        /// skips SaveTriggerModifications.
        /// </summary>
        public bool HandleUpdatingTriggers
        {
            set { m_HandleUpdatingTriggers = value; }
        }

        /// <summary>
        /// Reflects which panel is showing; only HandleBecameEmpty and HandleBecameNonEmpty set it.
        /// </summary>
        public bool IsEmptyTriggerPanel { get; protected set; }

        /// <summary>
        /// May be null; every method below checks it and skips the editor work when it is unset.
        /// </summary>
        public UI.ITriggerEditPane EditPane { get; set; }
        #endregion

        #region Events

        public delegate void UpdateClickedDelegate();

        public event UpdateClickedDelegate UpdateClicked;

        protected void RaiseUpdateClicked()
        {
            if (UpdateClicked != null) UpdateClicked();
        }

        public delegate void CancelClickedDelegate();

        public event CancelClickedDelegate CancelClicked;

        protected void RaiseCancelClicked()
        {
            if (CancelClicked != null) CancelClicked();
        }

        public delegate void ConditionBecameNonEmptyDelegate();

        public event ConditionBecameNonEmptyDelegate ConditionBecameNonEmpty;

        protected void RaiseConditionBecameNonEmpty()
        {
            if (ConditionBecameNonEmpty != null) ConditionBecameNonEmpty();
        }

        #endregion

        #region Public Implementation

        /// <summary>
        /// The panels are toggled before the editor is loaded, so binding a non-empty trigger
        /// raises ConditionBecameNonEmpty on every call.
        /// </summary>
        public override void BindData()
        {
            BelveNex.Constructs.v11.TriggerConstruct triggerObject = m_OperationManager.CurrentTrigger;
            if (triggerObject.Empty)
            {
                HandleBecameEmpty();
            }
            else
            {
                HandleBecameNonEmpty();
            }

            if (EditPane != null)
            {
                // The binder carries the trigger's settings into the pane; UnbindData reads them
                // back through EditPane.GetBinder.
                IBinder binder = Stock.TriggerUISingleton.Instance.CreateAndInitializeBinder(triggerObject);
                EditPane.LoadFrom(binder);

                // Only schedule editors receive the server's default holiday list.
                if (EditPane.TriggerEditor is Stock.Editors.ScheduleEditor)
                {
                    Stock.Editors.ScheduleEditor scheduleEditor = EditPane.TriggerEditor as Stock.Editors.ScheduleEditor;
                    if (scheduleEditor != null) scheduleEditor.SetHolidayContent(PopulateHolidayCountries());
                }
            }
        }

        public override void UnbindData()
        {
            if (EditPane != null)
            {
                IBinder binder = EditPane.GetBinder();
                // Writes into the same CurrentTrigger object that BindData read from.
                binder.Save(m_OperationManager.CurrentTrigger);
            }
        }

        public override bool ValidateData()
        {
            if (EditPane != null)
            {
                return EditPane.Validate();
            }
            return true;
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Hides the editor and shows pnlEmpty; the FindName casts require both named elements to
        /// exist in the subclass's XAML.
        /// </summary>
        private void HandleBecameEmpty()
        {
            if (EditPane != null)
            {
                EditPane.ShowEditor = false;
            }

            ((System.Windows.Controls.StackPanel)FindName("pnlEmpty")).Visibility = System.Windows.Visibility.Visible;
            ((PlainButton)FindName("btnMakeEmpty")).Visibility = System.Windows.Visibility.Collapsed;

            IsEmptyTriggerPanel = true;
        }

        private void HandleBecameNonEmpty()
        {
            if (EditPane != null)
            {
                EditPane.ShowEditor = true;
            }

            ((System.Windows.Controls.StackPanel)FindName("pnlEmpty")).Visibility = System.Windows.Visibility.Collapsed;
            ((PlainButton)FindName("btnMakeEmpty")).Visibility = System.Windows.Visibility.Visible;

            IsEmptyTriggerPanel = false;

            //Notify anyone watching (ourself!) that the condition became non-empty
            RaiseConditionBecameNonEmpty();
        }

        /// <summary>
        /// The fetched ServerProperties are read back from CurrentConstruct, so the current
        /// construct is saved, cleared, fetched into and then restored; clearing it first means an
        /// unfilled result is null and yields an empty string.
        /// </summary>
        private string PopulateHolidayCountries()
        {
            string defaultHolidays;

            //save the current construct
            BelveNex.Constructs.v11.ObjectConstruct currentConstruct = m_OperationManager.CurrentConstruct;

            m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(BelveNex.Constructs.v11.ConstructType.ServerProperties, null);
            BelveNex.Constructs.v11.ServerPropertiesConstruct tempConstruct = m_OperationManager.CurrentConstruct as BelveNex.Constructs.v11.ServerPropertiesConstruct;

            if (tempConstruct != null && !string.IsNullOrEmpty(tempConstruct.DefaultHolidays))
            {
                defaultHolidays = tempConstruct.DefaultHolidays;
            }
            else
            {
                defaultHolidays = string.Empty;
            }

            //restore the current construct
            m_OperationManager.CurrentConstruct = currentConstruct;

            return defaultHolidays;
        }

        #endregion

        #region Event Handlers

        protected void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            BelveNex.Constructs.v11.TriggerConstruct triggerObject = m_OperationManager.CurrentTrigger;

            // Navigates back without calling UnbindData, so the editor's changes are not written
            // to the trigger.
            RaiseBackNavigationRequested();
            RaiseCancelClicked();
        }

        protected void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            //update button could be clicked rapidly causing exception of duplicate results
            if (m_UpdateClickDelayStartTime.AddSeconds(1) > System.DateTime.Now)
            {
                return;
            }
            // The timestamp starts at construction and moves with each accepted click, before
            // validation runs; e.g. after a click accepted at 0 s, a click at 0.6 s is dropped and
            // one at 1.2 s proceeds, even if the first click failed validation.
            m_UpdateClickDelayStartTime = System.DateTime.Now;

            try
            {
                BelveNex.Constructs.v11.TriggerConstruct triggerObject = m_OperationManager.CurrentTrigger;

                // An empty trigger skips validation, but its editor state is still written by
                // UnbindData.
                if (!triggerObject.Empty)
                {
                    if (!ValidateData()) return;
                }

                UnbindData();

                if (m_HandleUpdatingTriggers) m_OperationManager.SaveTriggerModifications();

                RaiseBackNavigationRequested();
                RaiseUpdateClicked();
            }
            catch (System.Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        protected void btnMakeNonEmpty_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                BelveNex.Constructs.v11.TriggerConstruct triggerObject = m_OperationManager.CurrentTrigger;

                // Only the flag and the panels change here; the editor's contents reach the
                // trigger later, through UnbindData.
                triggerObject.Empty = false;

                HandleBecameNonEmpty();
            }
            catch (System.Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        protected void btnMakeEmpty_Clicked(object sender, RoutedEventArgs e)
        {
            try
            {
                BelveNex.Constructs.v11.TriggerConstruct triggerObject = m_OperationManager.CurrentTrigger;

                triggerObject.Empty = true;

                HandleBecameEmpty();
            }
            catch (System.Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        /// <summary>
        /// Scrolls the expanded content into view when it is a Control; other kinds of content are
        /// left where they are.
        /// </summary>
        protected void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Expander expander = sender as System.Windows.Controls.Expander;
            System.Windows.Controls.Control control = expander.Content as System.Windows.Controls.Control;

            if (control != null)
            {
                control.BringIntoView();
            }
        }

        #endregion

        #region Members

        private bool m_HandleUpdatingTriggers = true;

        /// <summary>
        /// Initialised to the construction time, so Update clicks within the first second are
        /// ignored.
        /// </summary>
        private System.DateTime m_UpdateClickDelayStartTime = System.DateTime.Now;

        #endregion

    }
}

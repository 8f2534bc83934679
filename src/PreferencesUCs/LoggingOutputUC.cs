/*
 * Shows and edits the logging preferences held in the operation manager's DesktopUserPrefs. There
 * are three event-subscription levels (general, execution and audit), each chosen with a group of
 * three radio buttons, plus a checkbox for disabled workflow triggers. BindData copies the stored
 * values into the controls, and UnbindData writes the controls back into that same preferences
 * object. Apply runs UnbindData, saves the preferences, updates the logging subscriptions and then
 * requests back navigation. Cancel only navigates back, so edits reach the preferences object only
 * through Apply.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.PreferencesUCs
{
	/// <summary>
	/// UserControl that displays logging options
	/// </summary>
	public partial class LoggingOutputUC : PropertyDetailUCBase
	{
		public LoggingOutputUC() : base()
		{
			InitializeComponent();
			this.m_HelpTopic = HelpTopics.LOG_LOGGING_SELECTIONS;
		}
		public override void BindData()
		{
			// Resets the scroll position so each bind shows the page from the top.
			this.UCScrollViewer.ScrollToHome();

			AMADesktopUserPrefsConstruct desktopUserPrefsConstruct = m_OperationManager.DesktopUserPrefs;

			// Only the radio button for the stored level is checked; a value outside the three
			// cases changes no button here.
			switch (desktopUserPrefsConstruct.GeneralEventSubscriptionType)
			{
				case EventSubscriptionTypes.None:
					radGeneralNone.IsChecked = true;
					break;
				case EventSubscriptionTypes.UserGeneratedOnly:
					radGeneralUserGenerated.IsChecked = true;
					break;
				case EventSubscriptionTypes.All:
					radGeneralAll.IsChecked = true;
					break;
			}
			switch (desktopUserPrefsConstruct.ExecutionEventSubscriptionType)
			{
				case EventSubscriptionTypes.None:
					radExecutionNone.IsChecked = true;
					break;
				case EventSubscriptionTypes.UserGeneratedOnly:
					radExecutionUserGenerated.IsChecked = true;
					break;
				case EventSubscriptionTypes.All:
					radExecutionAll.IsChecked = true;
					break;
			}
			this.chkDisabledWorkflowTriggers.IsChecked = desktopUserPrefsConstruct.ShowDisabledWorkflowTriggered;

			// The audit panel is shown only when the Reporting feature is enabled, but the audit
			// radio buttons below are set either way, and UnbindData reads them even while the
			// panel is collapsed.
			if (m_OperationManager.EnableFeature(LicensedFeature.Reporting))
			{
				this.pnlAuditEvents.Visibility = Visibility.Visible;
			}
			else
			{
				this.pnlAuditEvents.Visibility = Visibility.Collapsed;
			}
			switch (desktopUserPrefsConstruct.AuditEventSubscriptionType)
			{
				case EventSubscriptionTypes.None:
					radAuditNone.IsChecked = true;
					break;
				case EventSubscriptionTypes.UserGeneratedOnly:
					radAuditUserGenerated.IsChecked = true;
					break;
				case EventSubscriptionTypes.All:
					radAuditAll.IsChecked = true;
					break;
			}
		}
		public override void UnbindData()
		{
			AMADesktopUserPrefsConstruct desktopUserPrefsConstruct = m_OperationManager.DesktopUserPrefs;
			// Each group is tested for All first, then UserGeneratedOnly; anything else, including
			// no checked button, is stored as None.
			if (radGeneralAll.IsChecked == true)
			{
				desktopUserPrefsConstruct.GeneralEventSubscriptionType = EventSubscriptionTypes.All;
			}
			else if (radGeneralUserGenerated.IsChecked == true)
			{
				desktopUserPrefsConstruct.GeneralEventSubscriptionType = EventSubscriptionTypes.UserGeneratedOnly;
			}
			else
			{
				desktopUserPrefsConstruct.GeneralEventSubscriptionType = EventSubscriptionTypes.None;
			}

			if (radExecutionAll.IsChecked == true)
			{
				desktopUserPrefsConstruct.ExecutionEventSubscriptionType = EventSubscriptionTypes.All;
			}
			else if (radExecutionUserGenerated.IsChecked == true)
			{
				desktopUserPrefsConstruct.ExecutionEventSubscriptionType = EventSubscriptionTypes.UserGeneratedOnly;
			}
			else
			{
				desktopUserPrefsConstruct.ExecutionEventSubscriptionType = EventSubscriptionTypes.None;
			}

			desktopUserPrefsConstruct.ShowDisabledWorkflowTriggered = (bool)this.chkDisabledWorkflowTriggers.IsChecked;

			if (radAuditAll.IsChecked == true)
			{
				desktopUserPrefsConstruct.AuditEventSubscriptionType = EventSubscriptionTypes.All;
			}
			else if (radAuditUserGenerated.IsChecked == true)
			{
				desktopUserPrefsConstruct.AuditEventSubscriptionType = EventSubscriptionTypes.UserGeneratedOnly;
			}
			else
			{
				desktopUserPrefsConstruct.AuditEventSubscriptionType = EventSubscriptionTypes.None;
			}
		}
		protected void btnLocalApply_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The controls are written into the preferences before the save, and subscriptions
				// are updated only after the save has returned.
				this.UnbindData();
				m_OperationManager.SaveDesktopUserPrefs();
				m_OperationManager.UpdateLoggingSubscriptions();

				// Reached only if all three calls above returned without throwing; otherwise the
				// exception goes to ExceptionManager with the fixed caption and no navigation is
				// requested.
				RaiseBackNavigationRequested();
			}
			catch (Exception ex)
			{
				ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
			}
		}
		protected void btnLocalCancel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Returns without calling UnbindData, so the preferences object keeps the values
				// it had before the page was edited.
				RaiseBackNavigationRequested();
			}
			catch (Exception ex)
			{
				ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
			}
		}
	}
}

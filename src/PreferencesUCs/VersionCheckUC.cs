/*
 * Shows and edits the product version check preferences: whether to check automatically, and how
 * often. BindData copies the stored flag and frequency from DesktopUserPrefs into a checkbox and a
 * three-item combo box. UnbindData maps them back onto the same object. Apply writes, saves and
 * navigates back, while Cancel navigates back without writing.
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
	/// UserControl that displays version check options
	/// </summary>
	public partial class VersionCheckUC : PropertyDetailUCBase
	{
		public VersionCheckUC()
			: base()
		{
			InitializeComponent();
			this.m_HelpTopic = HelpTopics.LOG_VERSION_CHECK;
		}

		public override void BindData()
		{
			this.UCScrollViewer.ScrollToHome();

			AMADesktopUserPrefsConstruct desktopUserPrefsConstruct = m_OperationManager.DesktopUserPrefs;
			this.chkCheckAutomatically.IsChecked = desktopUserPrefsConstruct.AutomaticallyCheckProductVersion;
			// Maps the schedule to a combo index: Daily is 0, Weekly is 1 and Monthly is 2. Any
			// other ScheduleType leaves the current selection as it is.
			switch (desktopUserPrefsConstruct.ProductCheckFrequency)
			{
				case ScheduleType.Daily:
					this.cboTimeFrame.SelectedIndex = 0;
					break;
				case ScheduleType.Weekly:
					this.cboTimeFrame.SelectedIndex = 1;
					break;
				case ScheduleType.Monthly:
					this.cboTimeFrame.SelectedIndex = 2;
					break;
			}

		}

		public override void UnbindData()
		{
			AMADesktopUserPrefsConstruct desktopUserPrefsConstruct = m_OperationManager.DesktopUserPrefs;
			desktopUserPrefsConstruct.AutomaticallyCheckProductVersion = this.chkCheckAutomatically.IsChecked.Value;
			// Reverses the mapping used in BindData. An index outside 0 to 2, such as -1 when
			// nothing is selected, leaves the stored frequency unchanged.
			switch (this.cboTimeFrame.SelectedIndex)
			{
				case 0:
						desktopUserPrefsConstruct.ProductCheckFrequency = ScheduleType.Daily;
					break;
				case 1:
						desktopUserPrefsConstruct.ProductCheckFrequency = ScheduleType.Weekly;
					break;
				case 2:
						desktopUserPrefsConstruct.ProductCheckFrequency = ScheduleType.Monthly;
					break;
			}
		}


		protected void btnLocalApply_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// Only the preferences are saved here; there is no subscription update. Back
				// navigation follows only if both calls return without throwing.
				this.UnbindData();
				m_OperationManager.SaveDesktopUserPrefs();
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
				RaiseBackNavigationRequested();
			}
			catch (Exception ex)
			{
				ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
			}
		}

	}
}

/*
 * Edits the server's revision settings: whether versions are kept, and whether old ones are
 * trimmed by age in days or by count. BindData fetches the server property construct and maps its
 * VersionBehavior onto the check box, the radio buttons and the spinners. UnbindData maps the
 * controls back onto that same construct. Apply asks the user to confirm, trims revisions first
 * when a trim mode is chosen, and saves the construct only if the trim succeeds; Trim now trims at
 * once without saving.
 */
using System;
using System.Threading;
using System.Windows;

using BelveNex.Notifications;
using AC = BelveNex.Constructs.v11;
using AU = BelveNex.Utilities.v11;
using SMCGUIR = BelveNex.Resources.SMC.GUI.R;
using FormsMessageBox = System.Windows.Forms.MessageBox;
using FormsMessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using FormsMessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using FormsDialogResult = System.Windows.Forms.DialogResult;

namespace BelveNex.SMC.GUI.ServerUCs 
{
	/// <summary>
	/// Interaction logic for VersioningUC.xaml
	/// </summary>
	public partial class VersioningUC : PropertyDetailUCBase 
	{
		#region Member vars

		/// <summary>
		/// Behavior and trim value as loaded by BindData.
		/// </summary>
		private AC.VersioningBehavior m_CurrentVersioningBehavior = AC.VersioningBehavior.NoTrim;
		private int m_CurrentVersionTrimValue = 0;

		#endregion //Member vars

		#region Constructor

		/// <summary>
		/// Default c'tor
		/// </summary>
		public VersioningUC ()
		{
			InitializeComponent ();
			// Set m_HelpTopic
			m_HelpTopic = AU.HelpTopics.ServerOptionsRevisions;
		}

		#endregion //Constructor

		#region Methods

		public override void BindData ()
		{
			UCScrollViewer.ScrollToHome ();
			// CurrentConstruct is cleared before the fetch, and the cast below reads whatever
			// FetchConstruct left there.
			m_OperationManager.CurrentConstruct = null;
			m_OperationManager.FetchConstruct (AC.ConstructType.ServerProperty, m_OperationManager.CurrentConstructInfo.ID);
			AC.ServerPropertiesConstruct propertiesConstruct = (AC.ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;

			// Both spinners start at 1, so the one not used by the loaded mode shows 1; for
			// example, TrimByCount with 10 sets numCount to 10 and leaves numDays at 1.
			numDays.Value = 1;
			numCount.Value = 1;

			m_CurrentVersioningBehavior = propertiesConstruct.VersionBehavior;
			m_CurrentVersionTrimValue = 0;

			switch (propertiesConstruct.VersionBehavior)
			{
				case AC.VersioningBehavior.NoTrim:
					chkVersion.IsChecked = true;
					rdoNoTrim.IsChecked = true;
					break;
				case AC.VersioningBehavior.TrimByCount:
					chkVersion.IsChecked = true;
					rdoTrimByCount.IsChecked = true;
					numCount.Value = propertiesConstruct.VersionTrimValue;
					m_CurrentVersionTrimValue = propertiesConstruct.VersionTrimValue;
					break;
				case AC.VersioningBehavior.TrimByDay:
					chkVersion.IsChecked = true;
					rdoTrimByDay.IsChecked = true;
					numDays.Value = propertiesConstruct.VersionTrimValue;
					m_CurrentVersionTrimValue = propertiesConstruct.VersionTrimValue;
					break;
				// NoVersion and any unknown behavior uncheck versioning and select the no-trim
				// radio as the default.
				case AC.VersioningBehavior.NoVersion:
				default:
					chkVersion.IsChecked = false;
					rdoNoTrim.IsChecked = true;
					break;
			}
		}

		public override void UnbindData ()
		{
			AC.ServerPropertiesConstruct propertiesConstruct = (AC.ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;

			// Example: versioning checked, the day radio selected and numDays at 30 store
			// TrimByDay with 30; NoTrim and NoVersion store a trim value of 0.
			if (chkVersion.IsChecked == true)
			{
				if (rdoTrimByDay.IsChecked == true)
				{
					propertiesConstruct.VersionBehavior = AC.VersioningBehavior.TrimByDay;
					propertiesConstruct.VersionTrimValue = (int) numDays.Value;
				}
				else if (rdoTrimByCount.IsChecked == true)
				{
					propertiesConstruct.VersionBehavior = AC.VersioningBehavior.TrimByCount;
					propertiesConstruct.VersionTrimValue = (int) numCount.Value;
				}
				else
				{
					propertiesConstruct.VersionBehavior = AC.VersioningBehavior.NoTrim;
					propertiesConstruct.VersionTrimValue = 0;
				}
			}
			else
			{
				propertiesConstruct.VersionBehavior = AC.VersioningBehavior.NoVersion;
				propertiesConstruct.VersionTrimValue = 0;
			}
		}

		#endregion //Methods

		#region Control Events

		protected override void btnApply_Click (object sender, RoutedEventArgs e)
		{
			try
			{
				string caption = SMCGUIR.PropertiesVersionsTitleServerProp;
				string messageBoxText = SMCGUIR.PropertiesVersionsServerPropDialog;
				FormsDialogResult result = FormsMessageBox.Show (messageBoxText, caption, FormsMessageBoxButtons.YesNo, FormsMessageBoxIcon.Question);

				if (result == FormsDialogResult.Yes)
				{
					bool done = false;

					// Trimming runs before the save, and the settings are written only when it
					// reports success; NoTrim and NoVersion have nothing to trim and save
					// directly.
					if (chkVersion.IsChecked == true && rdoTrimByDay.IsChecked == true)
					{
						done = m_OperationManager.TrimRevision (AC.VersioningBehavior.TrimByDay, (int) numDays.Value);
					}
					else if (chkVersion.IsChecked == true && rdoTrimByCount.IsChecked == true)
					{
						done = m_OperationManager.TrimRevision (AC.VersioningBehavior.TrimByCount, (int) numCount.Value);
					}
					else
					{
						done = true;
					}

					if (done)
					{
						UnbindData ();
						m_OperationManager.AcceptChangesToCurrentConstruct ();
						m_OperationManager.SendCurrentConstructsChanges ();

						// Waits m_WaitPeriod after sending the changes, before navigating back.
						Thread.Sleep (m_WaitPeriod);
					}

					// Navigation back and the update event follow every confirmed Apply, whether
					// or not the settings were saved.
					RaiseBackNavigationRequested ();
					RaiseUpdateClicked ();
				}
			}
			catch(Exception)
			{
			}
		}

		private void btnTrimnow_Click (object sender, RoutedEventArgs e)
		{
			string caption = SMCGUIR.PropertiesVersionsTitleServerProp;
			string messageBoxText = SMCGUIR.CleareRevision;

			// Trim now does nothing while versioning is unchecked, and it trims without saving the
			// settings shown.
			if (chkVersion.IsChecked == true)
			{
				FormsDialogResult result = FormsMessageBox.Show (messageBoxText, caption, FormsMessageBoxButtons.YesNo, FormsMessageBoxIcon.Question);

				if (result == FormsDialogResult.Yes)
				{
					bool done = m_OperationManager.TrimRevision (AC.VersioningBehavior.TrimByDay, -1);//-1 to by Pass the Item count
					if (done)
					{
						MessageBox.Show (SMCGUIR.SuceessfullyTrimRevisions,SMCGUIR.PropertiesVersionsTitleServerProp);
					}
					else
					{
						// A failed trim navigates back and raises the update event instead of
						// showing a message.
						RaiseBackNavigationRequested ();
						RaiseUpdateClicked ();
					}
				}
			}
		}

		#endregion //Control Events
	}
}

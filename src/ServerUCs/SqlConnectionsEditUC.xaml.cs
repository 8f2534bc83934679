/*
 * Adds or edits one SQL connection constant of a server, whose value is typed manually or built
 * with the OLE DB Data Link dialog. The DataContext is a ConstantViewModel; BindData fetches the
 * ServerPropertiesConstruct and treats the constant as new unless its ID is already listed. Apply
 * runs ValidateData, UnbindData, accepts the changes and sends them. When the operation manager
 * signals a response, the page navigates back and raises an update. A mask stands in for values
 * that are not shown in clear.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.PropertyUCs;
using BelveNex.Utilities.v11;
using MSDASC;
using ADODB;
using R = BelveNex.Resources.SMC.GUI.R;

namespace BelveNex.SMC.GUI.ServerUCs
{
	public partial class SqlConnectionsEditUC : PropertyDetailUCBase
	{
		/// <summary>
		/// Its handle becomes the Data Link dialog's owner window.
		/// </summary>
		[DllImport("user32.dll")]
		static extern IntPtr GetForegroundWindow();

		/// <summary>
		/// UnbindData treats this exact text as "value unchanged"; the key handlers clear any text
		/// containing its ● character.
		/// </summary>
		private const string MASKED_STRING = "●●●●●●";

		/// <summary>
		/// Decides whether UnbindData appends the constant or replaces the entry with the same ID.
		/// </summary>
		private bool m_IsNew = true;

		#region Constructor

		public SqlConnectionsEditUC()
		{
			InitializeComponent();

			m_HelpTopic = HelpTopics.Constants_Sql_Connections_Add_Edit;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Starts in the add state with the mask shown, switching to modify titles if the ID is
		/// found. The value shows in clear only in manual plain-text mode; data-link mode empties
		/// the box, and manual encrypted keeps the mask.
		/// </summary>
		public override void BindData() 
		{
			UCScrollViewer.ScrollToHome();
			txtValue.Text = MASKED_STRING;
			m_IsNew = true;
			txtTitle.Text = R.PropertyUCsEditSQLConnectionsUCAddTitle;

			// Get the parent construct
			m_OperationManager.CurrentConstruct = null;
			m_OperationManager.FetchConstruct(ConstructType.ServerPropertiesConstruct, ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID);

			ServerPropertiesConstruct parentConstruct = (ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;

			// DataContext must already be a ConstantViewModel, or the ID comparison below fails on
			// null.
			ConstantViewModel currentConstruct = this.DataContext as ConstantViewModel;
			foreach (ConstantConstruct constant in parentConstruct.SqlConnectionConstants)
			{
				if (constant.ID == currentConstruct.ID)
				{
					m_IsNew = false;
					txtTitle.Text = R.PropertyUCsEditSQLConnectionsUCModifyTitle;
					btnBuild.Content = R.PropertyUCsEditSQLConnectionsUCEditConnection;
					break;
				}
			}
			rdoManual.IsChecked = !currentConstruct.IsHidden;
			rdoDataLink.IsChecked = currentConstruct.IsHidden;
			chkPlainText.IsChecked = !currentConstruct.IsEncrypted;
			if (rdoManual.IsChecked.Value)
			{
				if(chkPlainText.IsChecked.Value)
				{
					txtValue.Text = currentConstruct.Value;
				}
			}
			else
			{
				txtValue.Clear();
			}
		}

		#endregion

		#region Overrides from PropertyDetailUCBase

		/// <summary>
		/// In data-link mode, ClearTextValue keeps the value produced by the build dialog; in
		/// manual mode it keeps its value while the box still shows the mask. Flags
		/// are set before SyncConstantConstruct, since the synced ConstantConstruct is what gets
		/// stored.
		/// </summary>
		public override void UnbindData() 
		{
			ServerPropertiesConstruct parentConstruct = (ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;
			ConstantViewModel currentConstruct = this.DataContext as ConstantViewModel;

			currentConstruct.IsHidden = rdoDataLink.IsChecked.Value;

			// Example: editing an encrypted constant without touching the box leaves "●●●●●●", so
			// the old ClearTextValue is kept.
			if (rdoManual.IsChecked.Value && txtValue.Text != MASKED_STRING)
			{
				currentConstruct.ClearTextValue = txtValue.Text;
			}
			currentConstruct.IsEncrypted = !chkPlainText.IsChecked.Value;
			currentConstruct.SyncConstantConstruct();
			// Every SQL connection constant saved here gets this fixed ParentID.
			currentConstruct.ConstantConstruct.ParentID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}";

			// An existing entry is replaced at its own index, keeping list order; if no ID
			// matches, nothing is stored.
			if (m_IsNew)
			{
				parentConstruct.SqlConnectionConstants.Add(currentConstruct.ConstantConstruct);
			}
			else
			{
				for (int i = 0; i < parentConstruct.SqlConnectionConstants.Count; i++)
				{
					ConstantConstruct construct = (ConstantConstruct) parentConstruct.SqlConnectionConstants[i];
					if (construct.ID == currentConstruct.ID)
					{
						parentConstruct.SqlConnectionConstants[i] = currentConstruct.ConstantConstruct;
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// Order: name present, a value for the chosen mode, a valid variable name, then no other
		/// constant with the same name ignoring case ("MainDb" clashes with "maindb"). The
		/// constant's own ID is skipped, so keeping its name passes.
		/// </summary>
		public override bool ValidateData()
		{
			ConstantViewModel currentConstruct = this.DataContext as ConstantViewModel;
			if (String.IsNullOrWhiteSpace(txtName.Text))
			{
				MessageBox.Show(R.CommonValidationNoName, R.CommonValidationRenameError, MessageBoxButton.OK, MessageBoxImage.Hand);
				txtName.Focus();
				return false;
			}
			if (rdoDataLink.IsChecked.Value && String.IsNullOrWhiteSpace(currentConstruct.ClearTextValue))
			{
				MessageBox.Show(R.CommonValidationNoValue, R.CommonValidationNoValueTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				btnBuild.Focus();
				return false;
			}
			else if (rdoManual.IsChecked.Value && String.IsNullOrWhiteSpace(txtValue.Text))
			{
				MessageBox.Show(R.CommonValidationNoValue, R.CommonValidationNoValueTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
				txtValue.Focus();
				return false;
			}
			else if (StringManager.IsValidVariableName(txtName.Text, false) == false)
			{
				MessageBox.Show(R.PropertiesDetailValidationNameInvalid, R.PropertyUCsServerUCsSQLConnectionsUC, MessageBoxButton.OK, MessageBoxImage.Hand);
				txtName.Focus();
				return false;
			}
			else
			{
				ServerPropertiesConstruct parentConstruct = (ServerPropertiesConstruct) m_OperationManager.CurrentConstruct;
				foreach (ConstantConstruct construct in parentConstruct.SqlConnectionConstants)
				{
					if (construct.ID != currentConstruct.ID && construct.Name.ToLower() == txtName.Text.ToLower())
					{
						MessageBox.Show(R.CommonValidationNameConflict, R.CommonValidationRenameError, MessageBoxButton.OK, MessageBoxImage.Hand);
						txtName.Focus();
						return false;
					}
				}
			}
			return true;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Forces data-link plain-text mode on both view model and page, then uses PromptNew when
		/// there is no string yet and PromptEdit otherwise. If PromptEdit throws, a new prompt is
		/// shown instead. A null result keeps connectionString as it was.
		/// </summary>
		private void btnBuild_Click(object sender, RoutedEventArgs e)
		{
            string connectionString = string.Empty;
			ConstantViewModel vm = this.DataContext as ConstantViewModel;
			vm.IsEncrypted = false;
			vm.IsHidden = true;
			// The page shows the same, as UnbindData reads the mode back from it.
			rdoDataLink.IsChecked = true;
			chkPlainText.IsChecked = true;
			txtValue.Clear();

			connectionString = vm.ClearTextValue;
            try
            {
                // Create the DataLinks object
                DataLinks dl = new DataLinksClass();
                ((IDataSourceLocator)dl).hWnd = (int)GetForegroundWindow();

                // Initialize the DataLinks properties
                _Connection conn;
                if (string.IsNullOrEmpty(connectionString))
                {
                    // Prompt for the data source
                    conn = (_Connection)((IDataSourceLocator)dl).PromptNew();
                    if (conn != null)
                        connectionString = conn.ConnectionString;
                }
                else
                {
                    conn = new ConnectionClass() { ConnectionString = connectionString };
                    object cObj = conn;
                    try
                    {
                        bool edit = ((IDataSourceLocator)dl).PromptEdit(ref cObj);
                        if (edit)
                            connectionString = conn.ConnectionString;
                    }
                    catch // This may error if the connection string was unable to be interpreted
                    {
                        conn = (_Connection)((IDataSourceLocator)dl).PromptNew();
                        if (conn != null)
                            connectionString = conn.ConnectionString;
                    }
                }
                vm.ClearTextValue = connectionString;
            }
            catch (Exception ex)
            {
                ExceptionManager.HandleException("Belvenex Task Administrator 2022", ex);
            }
		}

		/// <summary>
		/// Empties the stored value as well as the box.
		/// </summary>
		private void btnClear_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				ConstantViewModel vm = this.DataContext as ConstantViewModel;
				vm.ClearTextValue = string.Empty;
				txtValue.Clear();
			}
			catch {}
		}

		/// <summary>
		/// A keystroke while the mask is shown clears it first, so input starts from empty instead
		/// of being appended to the mask.
		/// </summary>
		private void txtValue_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// We don't want to be able to edit the encrypted or unencrypted masked string
			if (txtValue.Text.Contains("●"))
			{
				txtValue.Clear();
			}
		}
			
		private void chkPlainText_Unchecked(object sender, RoutedEventArgs e)
		{
			// If we've unchecked, and they haven't put anything in here, keep it clear
			if (m_IsNew == false && txtValue.Text.Contains("●"))
			{
				txtValue.Clear();		
			}
		}

		/// <summary>
		/// The response handler is attached before SendCurrentConstructsChanges so this send's
		/// response is caught; failed validation stops before anything changes.
		/// </summary>
		protected override void btnApply_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (ValidateData())
				{
					UnbindData();

					m_OperationManager.AcceptChangesToCurrentConstruct();
					m_OperationManager.SignalResponseReceived += new EventHandler(OperationManager_SignalResponseReceived);
                    m_OperationManager.SendCurrentConstructsChanges();
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
			}
		}

		/// <summary>
		/// Detaching stops later responses from navigating again; a new delegate for the same
		/// method and target compares equal, so removal works.
		/// </summary>
		private void OperationManager_SignalResponseReceived(object sender, EventArgs e)
		{
			m_OperationManager.SignalResponseReceived -= new EventHandler(OperationManager_SignalResponseReceived);
			this.RaiseBackNavigationRequested();	// revert back to previous UC
			this.RaiseUpdateClicked();	// update left panel
		}

		#endregion
	}
}

/*
 * Code-behind for a WPF page that edits where a server keeps its data: an XML store, an embedded
 * database file, or a remote database chosen by a combo box index and described by a connection
 * string. BindData loads the server properties, sets the radio buttons and combo, and snapshots
 * the previous type and string into two fields. ValidateData compares the new choice with that
 * snapshot and asks m_OperationManager to move the data store when the target changes. UnbindData
 * writes the choice back to the construct. The click handlers fill the connection string, either
 * through the OLE DB data link dialog or through a server/database/user/password sub-panel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;
using BelveNex.SMC.GUI.Utilities;
using MSDASC;
using ADODB;
using System.Runtime.InteropServices;

namespace BelveNex.SMC.GUI.ServerUCs
{
	public partial class DataStoreUC : PropertyDetailUCBase
	{
		/// <summary>
		/// Snapshot taken in BindData; ValidateData compares the edited choice against these two
		/// fields to decide whether ChangeDataStore must run.
		/// </summary>
		private DataStoreType m_PreviousDataStoreType;
		private string m_PreviousConnectionString;

		/// <summary>
		/// Supplies the owner window handle for the OLE DB data link dialog opened in
		/// btnConstruct_Click.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern IntPtr GetForegroundWindow();

		//--------------------------------------------------------------------------------
		public DataStoreUC()
		{
			InitializeComponent();

			m_HelpTopic = HelpTopics.USERNTEVT_EXTERNAL_client_management_console_edit_server_properties_task;

		}//DataStoreUC

		//--------------------------------------------------------------------------------
		public override void BindData()
		{
			UCScrollViewer.ScrollToHome();
			// Clearing first means no construct from an earlier page is left in CurrentConstruct
			// before the fetch.
			m_OperationManager.CurrentConstruct = null;
            m_OperationManager.FetchConstruct(ConstructType.ServerPropertiesConstructType, ((ObjectConstruct)m_OperationManager.CurrentConstructInfo).ID);

			ServerPropertiesConstruct currentServerProperty = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;

			// The combo index maps to store types the same way in BindData, UnbindData and
			// ValidateData (0 ODBC, 1 MSSQL, 2 OracleODBC, 3 SQLCe); changing the combo items
			// means changing all three.
			cboDatabaseType.SelectedIndex = 0;

			switch (currentServerProperty.DataStore)
			{
				case DataStoreType.Xml:
					radXml.IsChecked = true;
					break;

				case DataStoreType.VistaDB:
					radEmbeddedDatabase.IsChecked = true;
					break;

				case DataStoreType.MSSQL:
					radRemoteDatabase.IsChecked = true;
					cboDatabaseType.SelectedIndex = 1;
					break;

				case DataStoreType.OracleODBC:
					radRemoteDatabase.IsChecked = true;
					cboDatabaseType.SelectedIndex = 2;
					break;

				case DataStoreType.SQLCe:
					radRemoteDatabase.IsChecked = true;
					cboDatabaseType.SelectedIndex = 3;
					break;

                // ODBC and any type not listed land here, so index 0 reads back as ODBC in
                // UnbindData.
                default:
                    radRemoteDatabase.IsChecked = true;
                    cboDatabaseType.SelectedIndex = 0;
                    break;
			}

			txtConnectionString.Text = currentServerProperty.ConnectionString;

			//don't show the encrypted key and encryption header
			if (txtConnectionString.Text.StartsWith("!ENCRYPTED!"))
				txtConnectionString.Text = string.Empty;

			// The raw string is kept even when the text box was blanked, so for an encrypted
			// remote string the box is empty and ValidateData stops until a string is typed in.
			m_PreviousDataStoreType = currentServerProperty.DataStore;
			m_PreviousConnectionString = currentServerProperty.ConnectionString;
		}

		//--------------------------------------------------------------------------------
		public override void UnbindData()
		{
			ServerPropertiesConstruct currentServerProperty = (ServerPropertiesConstruct)m_OperationManager.CurrentConstruct;
			// Only one radio button is expected to be checked; they are tested in order XML,
			// embedded, remote and the first checked one wins.
			if (radXml.IsChecked.HasValue && radXml.IsChecked.Value)
			{
				currentServerProperty.DataStore = DataStoreType.Xml;
				currentServerProperty.ConnectionString = string.Empty;
			}
			else if (radEmbeddedDatabase.IsChecked.HasValue && radEmbeddedDatabase.IsChecked.Value)
			{
				currentServerProperty.DataStore = DataStoreType.VistaDB;
				// The embedded store always uses a fixed file name under
				// InfoManager.ServerDatabaseFolder; the same string is built in ValidateData, and
				// both must match for the comparison there to see no change.
				currentServerProperty.ConnectionString = string.Format("Data Source={0}\\BPA Local Database.vdb3", InfoManager.ServerDatabaseFolder);
			}
			else if (radRemoteDatabase.IsChecked.HasValue && radRemoteDatabase.IsChecked.Value)
			{
				// With no combo item selected (index -1) no case matches and DataStore keeps its
				// earlier value while the connection string is still overwritten.
				switch (cboDatabaseType.SelectedIndex)
				{
					case 0:
						currentServerProperty.DataStore = DataStoreType.ODBC;
						break;

					case 1:
						currentServerProperty.DataStore = DataStoreType.MSSQL;
						break;

					case 2:
						currentServerProperty.DataStore = DataStoreType.OracleODBC;
						break;

					case 3:
						currentServerProperty.DataStore = DataStoreType.SQLCe;
						break;
				}

				currentServerProperty.ConnectionString = txtConnectionString.Text;
			}

			// Shown on every unbind, whether or not anything was changed.
			MessageBox.Show(BelveNex.Resources.SMC.GUI.R.DataStoreRestartMessage);
		}

		//--------------------------------------------------------------------------------
		public override bool ValidateData()
		{
			// Only a remote choice needs a typed string; XML and embedded strings are built by the
			// code.
			if (radRemoteDatabase.IsChecked == true)
			{
				if (string.IsNullOrEmpty(txtConnectionString.Text))
				{
					MessageBox.Show(BelveNex.Resources.SMC.GUI.R.PropertiesDataStoreValidationConnectionString,
                        BelveNex.Resources.SMC.GUI.R.PropertiesDataStoreTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
					txtConnectionString.Focus();
					return false;
				}
			}

			// This block rebuilds the type and string the same way UnbindData does, so
			// ValidateData can decide before anything is written to the construct.
			string connectionString = string.Empty;
			DataStoreType dataStoreType = DataStoreType.Xml;

			if (radXml.IsChecked.HasValue && radXml.IsChecked.Value)
			{
				dataStoreType = DataStoreType.Xml;
			}
			else if (radEmbeddedDatabase.IsChecked.HasValue && radEmbeddedDatabase.IsChecked.Value)
			{
				dataStoreType = DataStoreType.VistaDB;
				connectionString = string.Format("Data Source={0}\\BPA Local Database.vdb3", InfoManager.ServerDatabaseFolder);
			}
			else if (radRemoteDatabase.IsChecked.HasValue && radRemoteDatabase.IsChecked.Value)
			{
				switch (cboDatabaseType.SelectedIndex)
				{
					case 0:
						dataStoreType = DataStoreType.ODBC;
						break;

					case 1:
						dataStoreType = DataStoreType.MSSQL;
						break;

					case 2:
						dataStoreType = DataStoreType.OracleODBC;
						break;

					case 3:
						dataStoreType = DataStoreType.SQLCe;
						break;
				}

				connectionString = txtConnectionString.Text;
			}

			//data store was changed
			if (dataStoreType != m_PreviousDataStoreType)
			{
				//if new database is server based or old database is server based
				if (dataStoreType == DataStoreType.ODBC || m_PreviousDataStoreType == DataStoreType.ODBC)
				{
					// GetConnectionDetails splits out server and database so only a change of
					// target, not of credentials or options, triggers a move.
					ConnectionStringInfo newConnectionStringInfo = ConnectionStringHelper.GetConnectionDetails(connectionString);
					ConnectionStringInfo previousConnectionStringInfo = ConnectionStringHelper.GetConnectionDetails(m_PreviousConnectionString);

					//check server and database name to see if we're pointing to a different database on the same server
					// (either may be null: XML and embedded strings, Oracle strings name no database)
					if (!string.Equals(newConnectionStringInfo.Server, previousConnectionStringInfo.Server) ||
						!string.Equals(newConnectionStringInfo.Database, previousConnectionStringInfo.Database))
					{
						// A false result from ChangeDataStore keeps the page open by failing
						// validation.
						if (!m_OperationManager.ChangeDataStore(connectionString, dataStoreType, m_PreviousConnectionString, m_PreviousDataStoreType))
							return false;
					}
				}
				// Any other change of type moves the data store once.
				else if (!m_OperationManager.ChangeDataStore(connectionString, dataStoreType, m_PreviousConnectionString, m_PreviousDataStoreType))
					return false;
			}
			else if (connectionString != m_PreviousConnectionString)
			{
				ConnectionStringInfo newConnectionStringInfo = ConnectionStringHelper.GetConnectionDetails(connectionString);
				ConnectionStringInfo previousConnectionStringInfo = ConnectionStringHelper.GetConnectionDetails(m_PreviousConnectionString);

				if (!string.Equals(newConnectionStringInfo.Server, previousConnectionStringInfo.Server) ||
					!string.Equals(newConnectionStringInfo.Database, previousConnectionStringInfo.Database))
				{
					if (!m_OperationManager.ChangeDataStore(connectionString, dataStoreType, m_PreviousConnectionString, m_PreviousDataStoreType))
						return false;
				}
			}

			// Reached when nothing changed or every needed move succeeded.
			return true;
		}

		//--------------------------------------------------------------------------------
		#region "UI EVENTS"
		//--------------------------------------------------------------------------------
		private void btnConstruct_Click(object sender, RoutedEventArgs e)
		{
			// Index 0 uses the data link dialog directly; indexes 1 to 3 fill the sub-panel fields
			// and disable pnlMain until btnOK or btnAbort re-enables it.
			switch (cboDatabaseType.SelectedIndex)
			{
				case 0:
					try
					{
						DataLinksClass objOLEDB = new DataLinksClass();
						objOLEDB.hWnd = (int)GetForegroundWindow();

						_Connection objConnection;

						// An empty string or the embedded file's string is not worth editing, so a
						// new link is prompted instead.
						if (string.IsNullOrEmpty(txtConnectionString.Text) || 
							txtConnectionString.Text.Contains("BPA Local Database.vdb3"))
						{
							// PromptNew returns null when the user cancels, leaving the text box
							// unchanged.
							objConnection = (_Connection)((IDataSourceLocator)objOLEDB).PromptNew();

							if (objConnection != null)
								txtConnectionString.Text = objConnection.ConnectionString.ToString();
						}
						else
						{
							objConnection = new ConnectionClass();
							objConnection.ConnectionString = txtConnectionString.Text;

							// PromptEdit takes the connection by ref as an object, so the
							// connection is passed through this local.
							object temp = objConnection;

							bool ret = ((IDataSourceLocator)objOLEDB).PromptEdit(ref temp);
							// PromptEdit returns false on cancel; the text is then left as it was.
							if (ret)
							{
								txtConnectionString.Text = objConnection.ConnectionString;
							}
						}
					}
					catch (Exception ex)
					{
						// Dialog and COM errors are reported here instead of escaping the click
						// handler.
						ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
					}

					break;

				case 1:
					{
						//show and clear the database textbox for SQL Server
						lblDatabase.Visibility = Visibility.Visible;
						txtDatabase.Visibility = Visibility.Visible;
						// Fields are cleared first so values from an earlier parse never survive
						// into this one.
						txtDatabase.Text = string.Empty;
						txtServer.Text = string.Empty;
						txtUsername.Text = string.Empty;
						txtPassword.Password = string.Empty;

						//try to get current values
						if (!string.IsNullOrEmpty(txtConnectionString.Text))
						{
							// Each "key=value" pair is split on ';' and the value is the text
							// after the first '='; for example "Data Source=srv;Initial
							// Catalog=db" gives server "srv" and database "db". Keys are matched
							// case-sensitively by prefix.
							string[] connectionValues = txtConnectionString.Text.Split(';');
							for (int i = 0; i < connectionValues.Length; i++)
							{
								if (connectionValues[i].Trim().StartsWith("Data Source"))
								{
									string data = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();

									// make sure it's default value is not in the text box
									if (!data.Contains("BPA Local Database.vdb3"))
									{
										txtServer.Text = data;
									}
								}
								else if (connectionValues[i].Trim().StartsWith("Initial Catalog"))
								{
									txtDatabase.Text = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();
								}
								else if (connectionValues[i].Trim().StartsWith("User ID"))
								{
									txtUsername.Text = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();
								}
								else if (connectionValues[i].Trim().StartsWith("Password"))
								{
									txtPassword.Password = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();
								}
							}
						}

						pnlMain.IsEnabled = false;
						break;
					}

				case 2:
					{
						//show and clear the database textbox
						lblDatabase.Visibility = Visibility.Visible;
						txtDatabase.Visibility = Visibility.Visible;
						txtDatabase.Text = string.Empty;
						txtServer.Text = string.Empty;
						txtUsername.Text = string.Empty;
						txtPassword.Password = string.Empty;

						//try to get current values
						if (!string.IsNullOrEmpty(txtConnectionString.Text))
						{
							string[] connectionValues = txtConnectionString.Text.Split(';');
							for (int i = 0; i < connectionValues.Length; i++)
							{
								// This branch reads "Server" or "Host" for the server and
								// "Database", "Uid" and "Pwd" for the rest; the other branches
								// look for other keys.
								if (connectionValues[i].Trim().StartsWith("Server") || connectionValues[i].Trim().StartsWith("Host"))
								{
									txtServer.Text = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();
								}
								else if (connectionValues[i].Trim().StartsWith("Database"))
								{
									txtDatabase.Text = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();
								}
								else if (connectionValues[i].Trim().StartsWith("Uid"))
								{
									txtUsername.Text = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();
								}
								else if (connectionValues[i].Trim().StartsWith("Pwd"))
								{
									txtPassword.Password = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();
								}
							}
						}

						pnlMain.IsEnabled = false;
						break;
					}

				case 3:
					{
						//hide the database textbox
						lblDatabase.Visibility = Visibility.Hidden;
						txtDatabase.Visibility = Visibility.Hidden;
						txtDatabase.Text = string.Empty;
						txtServer.Text = string.Empty;
						txtUsername.Text = string.Empty;
						txtPassword.Password = string.Empty;

						//try to get current values
						if (!string.IsNullOrEmpty(txtConnectionString.Text))
						{
							string[] connectionValues = txtConnectionString.Text.Split(';');
							for (int i = 0; i < connectionValues.Length; i++)
							{
								if (connectionValues[i].Trim().StartsWith("DATA SOURCE"))
								{
									txtServer.Text = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();
								}
								else if (connectionValues[i].Trim().StartsWith("USER ID"))
								{
									txtUsername.Text = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();
								}
								else if (connectionValues[i].Trim().StartsWith("PASSWORD"))
								{
									txtPassword.Password = connectionValues[i].Substring(connectionValues[i].IndexOf('=') + 1).Trim();
								}
							}
						}

						pnlMain.IsEnabled = false;
						break;
					}
			}
		}

		//--------------------------------------------------------------------------------
		private void btnAbort_Click(object sender, RoutedEventArgs e)
		{
			// Leaves txtConnectionString as it was, so the sub-panel edits are dropped.
			pnlMain.IsEnabled = true;
		}

		//--------------------------------------------------------------------------------
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// Index 0 has no case here because its string comes from the data link dialog; the
			// text is then left untouched.
			switch (cboDatabaseType.SelectedIndex)
			{
				case 1:
					// The string is rebuilt from the trimmed fields; the type is passed as its
					// integer value.
					txtConnectionString.Text = StringManager.GetFormedConnectionString((int)DataStoreType.MSSQL,
						txtServer.Text.Trim(), txtDatabase.Text.Trim(), txtUsername.Text.Trim(), txtPassword.Password.Trim());
					break;

				case 2:
					txtConnectionString.Text = StringManager.GetFormedConnectionString((int)DataStoreType.OracleODBC,
						txtServer.Text.Trim(), txtDatabase.Text.Trim(), txtUsername.Text.Trim(), txtPassword.Password.Trim());
					break;

				case 3:
					txtConnectionString.Text = StringManager.GetFormedConnectionString((int)DataStoreType.SQLCe,
						txtServer.Text.Trim(), txtDatabase.Text.Trim(), txtUsername.Text.Trim(), txtPassword.Password.Trim());
					break;
			}

			pnlMain.IsEnabled = true;
		}

		//--------------------------------------------------------------------------------
		private void btnTestConnection_Click(object sender, RoutedEventArgs e)
		{
			// A server is required for every type; the database is required only for indexes 1 and
			// 2.
			if (string.IsNullOrEmpty(txtServer.Text.Trim()))
			{
				MessageBox.Show(BelveNex.Resources.SMC.GUI.R.DataStoreValidationNoServer, BelveNex.Resources.SMC.GUI.R.PropertyUCsServerUCsDataStoreUCTestButton);
			}
			else
			{
				try
				{
					// Starts as MSSQL and is changed only for indexes 2 and 3, so any other index
					// is tested as MSSQL.
					DataStoreType dataStoreType = DataStoreType.MSSQL;

					switch (cboDatabaseType.SelectedIndex)
					{
						case 1:
							if (string.IsNullOrEmpty(txtDatabase.Text.Trim()))
							{
								MessageBox.Show(BelveNex.Resources.SMC.GUI.R.DataStoreValidationNoDB, BelveNex.Resources.SMC.GUI.R.PropertyUCsServerUCsDataStoreUCTestButton);
								return;
							}
							break;

						case 2:
							if (string.IsNullOrEmpty(txtDatabase.Text.Trim()))
							{
								MessageBox.Show(BelveNex.Resources.SMC.GUI.R.DataStoreValidationNoDB, BelveNex.Resources.SMC.GUI.R.PropertyUCsServerUCsDataStoreUCTestButton);
								return;
							}
							dataStoreType = DataStoreType.OracleODBC;
							break;

						case 3:
							dataStoreType = DataStoreType.SQLCe;
							break;
					}

					// The formed string is written to the text box before the test, so it stays
					// there even if the test fails.
					txtConnectionString.Text = StringManager.GetFormedConnectionString((int)dataStoreType, txtServer.Text.Trim(), txtDatabase.Text.Trim(), txtUsername.Text.Trim(), txtPassword.Password.Trim());
					
					// The test runs from the server side through m_OperationManager rather than
					// from this console.
					if (m_OperationManager.TestConnectionFromServer(dataStoreType, txtConnectionString.Text))
					{
						MessageBox.Show(BelveNex.Resources.SMC.GUI.R.DataStoreConnectionTestSucceeded, BelveNex.Resources.SMC.GUI.R.PropertyUCsServerUCsDataStoreUCTestButton);
					}
					else
					{
						MessageBox.Show(BelveNex.Resources.SMC.GUI.R.DataStoreConnectionTestFailed, BelveNex.Resources.SMC.GUI.R.PropertyUCsServerUCsDataStoreUCTestButton);
					}
				}
				catch (Exception ex)
				{
					// Errors from forming or testing the string are reported here; the text box
					// keeps whatever was written before the failure.
					ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
				}
			}
		}

		//-------------------------------------------------------------------------------- 
		#endregion

	}
}

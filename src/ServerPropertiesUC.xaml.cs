/*
 * Presents the server-level settings as one grouped list and opens the settings panel for the
 * entry the user double-clicks. BindData builds the list, adding four of its sixteen entries only
 * when m_OperationManager.EnableFeature reports a licensed feature enabled, and binds it to
 * listProperties through a grouped CollectionViewSource. HandleDoubleClick takes the single
 * selected entry, checks the system permission that entry needs, and on success hands a panel to
 * m_OperationManager.ShowPropertyPanel. The sixteen panel fields are the shared state: each starts
 * null, is created on its first opening with this control's OperationManager, and is reused on
 * every later opening.
 */
namespace BelveNex.SMC.GUI
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using BelveNex.Constructs.v11;
    using BelveNex.Resources.SMC.GUI;
    using BelveNex.SMC.GUI.ServerUCs;
    using BelveNex.Utilities.v11;

    /// <summary>
    /// Interaction logic for ServerPropertiesUC.xaml
    /// </summary>
    public partial class ServerPropertiesUC : PropertyListUCBase
    {
        /// <summary>
        /// Gets or sets _StagingPanel.
        /// </summary>
        protected StagingUC m_StagingPanel = null;

        /// <summary>
        /// Gets or sets _ConstantsPanel.
        /// </summary>
        protected ConstantsUC m_ConstantsPanel = null;

        /// <summary>
        /// Gets or sets _SqlConnectionsPanel.
        /// </summary>
        protected SqlConnectionsUC m_SqlConnectionsPanel = null;

        /// <summary>
        /// Gets or sets _DataStorePanel.
        /// </summary>
        protected DataStoreUC m_DataStorePanel = null;

        /// <summary>
        /// Gets or sets _IPBlockingPanel.
        /// </summary>
        protected IPBlockingUC m_IPBlockingPanel = null;

        /// <summary>
        /// Gets or sets _LogManagementPanel.
        /// </summary>
        protected LogManagementUC m_LogManagementPanel = null;

        /// <summary>
        /// Gets or sets _SslPanel.
        /// </summary>
        protected SSLUC m_SSLPanel = null;

        /// <summary>
        /// Gets or sets _SecurityPanel.
        /// </summary>
        protected SecurityUC m_SecurityPanel = null;

        /// <summary>
        /// Gets or sets _LoadManagementPanel.
        /// </summary>
        protected LoadManagementUC m_LoadManagementPanel = null;

        /// <summary>
        /// Gets or sets _HolidaysPanel.
        /// </summary>
        protected HolidaysUC m_HolidaysPanel = null;

        /// <summary>
        /// Gets or sets _VersioningUC.
        /// </summary>
        protected VersioningUC m_VersioningUC = null;

        /// <summary>
        /// Gets or sets _WCFNotificationsUC.
        /// </summary>
        protected NotificationsUC m_NotificationsUC = null;

        /// <summary>
        /// Gets or sets _SessionsUC.
        /// </summary>
        protected SessionsUC m_SessionsUC = null;

        /// <summary>
        /// Gets or sets _APISecurityUC.
        /// </summary>
        protected APISecurityUC m_APISecurityUC = null;

        /// <summary>
        /// Gets or sets _CredentialsUC.
        /// </summary>
        protected CredentialsUC m_CredentialsUC = null;

        /// <summary>
        /// Gets or sets _VaultConnectionsUC.
        /// </summary>
        protected VaultConnectionsUC m_VaultConnectionsUC = null;

        /// <summary>
        /// Initializes a new instance of the ServerPropertiesUC class. 
        /// Basic Constructor
        /// </summary>
        public ServerPropertiesUC()
        {
            // Loads the XAML half of this partial class, which creates listProperties; BindData
            // and HandleDoubleClick both work on that list, so this must run before either of
            // them.
            this.InitializeComponent();
            // Stores the server property list help topic in the inherited m_HelpTopic field at
            // construction, so the topic is set before the control is shown.
            this.m_HelpTopic = HelpTopics.Propserverpropertyslist;
        }

        /// <summary>
        /// Called to indicate we need to bind the Data
        /// </summary>
        public override void BindData()
        {
            // A fresh collection is built on every call, so calling BindData again replaces the
            // whole list rather than appending to it; entries appear in the order they are added
            // below, since no sort is applied.
            var Properties = new ObservableCollection<PropertyGUIConstruct>();

            // Each entry gets a title resource, the server grouping resource, a string key, a
            // tooltip resource and the BelvenexDetailProperties value that HandleDoubleClick later
            // switches on to pick a panel.
            Properties.Add(new PropertyGUIConstruct(
                               R.PropertiesDataStoreTitle, 
                               R.PropertiesGroupingServerProperties, 
                               "DataStore",
                               R.ServerPropertiesTooltipsTextFormatDataStore, 
                               BelvenexDetailProperties.DataStore));
            // Maps to BelvenexDetailProperties.SSL, which opens SSLUC and needs
            // GeneralSettingsAccess like every entry without its own permission.
            Properties.Add(new PropertyGUIConstruct(
                               R.PropertiesSSLTitle, 
                               R.PropertiesGroupingServerProperties, 
                               "SSL",
                               R.ServerPropertiesTooltipsTextFormatSSL, 
                               BelvenexDetailProperties.SSL));
            Properties.Add(new PropertyGUIConstruct(
                               R.PropertiesIPBlockingTitle, 
                               R.PropertiesGroupingServerProperties, 
                               "IPBlocking",
                               R.ServerPropertiesTooltipsTextFormatIPBlocking, 
                               BelvenexDetailProperties.IPBlocking));
            // The string key here is "Mail" while the detail value is Notification; it is the
            // Notification value, not the key, that makes HandleDoubleClick open NotificationsUC.
            Properties.Add(new PropertyGUIConstruct(
                               R.PropertiesNotificationsTitle, 
                               R.PropertiesGroupingServerProperties, 
                               "Mail", 
                               R.ServerPropertiesTooltipsTextFormatNotifications,
                               BelvenexDetailProperties.Notification));
            Properties.Add(new PropertyGUIConstruct(
                               R.PropertiesLogManagementTitle, 
                               R.PropertiesGroupingServerProperties, 
                               "LogManagement",
                               R.ServerPropertiesTooltipsTextFormatLogManagement, 
                               BelvenexDetailProperties.LogManagement));

            // Staging is listed only when MultipleVersioning is enabled; when it is not, the
            // Staging case below cannot be reached from this list and m_StagingPanel stays null.
            if (this.m_OperationManager.EnableFeature(BelveNex.Constructs.v11.LicensedFeature.MultipleVersioning))
            {
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesStagingTitle, 
                                   R.PropertiesGroupingServerProperties, 
                                   "Staging",
                                   R.ServerPropertiesTooltipsTextFormatStaging, 
                                   BelvenexDetailProperties.Staging));
            }

            // Constants and SQL connections are always listed, whatever features are enabled.
            Properties.Add(new PropertyGUIConstruct(
                               R.PropertiesConstantsTitle, 
                               R.PropertiesGroupingServerProperties, 
                               "Constants",
                               R.ServerPropertiesTooltipsTextFormatConstants, 
                               BelvenexDetailProperties.Constants));
            Properties.Add(
                new PropertyGUIConstruct(
                    R.PropertiesSQLConnectionsTitle, 
                    R.PropertiesGroupingServerProperties, 
                    "SQLConnections",
                    R.ServerPropertiesTooltipsTextFormatSQLConnections,
                    BelvenexDetailProperties.SQLConnections));

            // System security is listed only when the SecurityModel feature is enabled, so
            // SecurityUC is otherwise never created from this list.
            if (this.m_OperationManager.EnableFeature(BelveNex.Constructs.v11.LicensedFeature.SecurityModel))
            {
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesSystemSecurityTitle, 
                                   R.PropertiesGroupingServerProperties, 
                                   "SystemSecurity", 
                                   R.ServerPropertiesTooltipsTextFormatSystemSecurity,
                                   BelvenexDetailProperties.Security));
            }

            // Unconditional entry mapped to BelvenexDetailProperties.LoadManagement and opened as
            // LoadManagementUC.
            Properties.Add(new PropertyGUIConstruct(
                               R.PropertiesLoadManagementTitle,
                               R.PropertiesGroupingServerProperties,
                               "LoadManagement",
                               R.ServerPropertiesTooltipsTextFormatLoadManagement, BelvenexDetailProperties.LoadManagement));
            Properties.Add(
                new PropertyGUIConstruct(
                    R.PropertiesHolidaysTitle, 
                    R.PropertiesGroupingServerProperties, 
                    "HolidaySchedule",
                    R.ServerPropertiesTooltipsTextFormatHolidays,
                    BelvenexDetailProperties.Holidays));
            // The Sessions entry is always listed and opens SessionsUC under the
            // GeneralSettingsAccess check.
            Properties.Add(
                new PropertyGUIConstruct(
                    R.PropertiesSystemSessionsTitle, 
                    R.PropertiesGroupingServerProperties, 
                    "Session", 
                    R.ServerPropertiesTooltipsTextFormatSystemSessions,
                    BelvenexDetailProperties.Sessions));

            // API security is listed only when the RESTAPI feature is enabled.
            if (this.m_OperationManager.EnableFeature(BelveNex.Constructs.v11.LicensedFeature.RESTAPI))
            {
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesApiSecurityTitle, 
                                   R.PropertiesGroupingServerProperties, 
                                   "ApiSecurity",
                                   R.ServerPropertiesTooltipsTextFormatApiSecurity, 
                                   BelvenexDetailProperties.ApiSecurity));
            }

            // Version history is gated twice: the VersionControl feature decides whether the entry
            // exists at all, and VersionControlAccess in HandleDoubleClick decides whether it can
            // be opened.
            if (this.m_OperationManager.EnableFeature(BelveNex.Constructs.v11.LicensedFeature.VersionControl))
            {
                Properties.Add(new PropertyGUIConstruct(
                                   R.PropertiesVersionsTitleServerProp, 
                                   R.PropertiesGroupingServerProperties,
                                   "WorkflowPreviousVersions", 
                                   R.ServerPropertiesTooltipsTextFormatVersioning, 
                                   BelvenexDetailProperties.Versions));
            }

            // Credentials and vault connections are always listed, but each is opened under its
            // own permission in HandleDoubleClick rather than under GeneralSettingsAccess.
            Properties.Add(new PropertyGUIConstruct(
                               R.PropertiesCredentialsTitle, 
                               R.PropertiesGroupingServerProperties, 
                               "Credentials",
                               R.ServerPropertiesTooltipsCredentials, 
                               BelvenexDetailProperties.Credentials));

            // With all four gated features enabled the list holds sixteen entries; with none of
            // them enabled it holds the twelve unconditional ones.
            Properties.Add(new PropertyGUIConstruct(
                               R.PropertiesVaultConnectionsTitle, 
                               R.PropertiesGroupingServerProperties, 
                               "VaultConnections",
                               R.ServerPropertiesTooltipsVaultConnections, 
                               BelvenexDetailProperties.VaultConnections));

            //define a CollectionView
            var cvs = new CollectionViewSource { Source = Properties };

            //set the groups for the CollectionView
            cvs.GroupDescriptions.Add(new PropertyGroupDescription("Group"));

            //bind our data
            var bnd = new Binding { Source = cvs };
            // ItemsSource is bound to the CollectionViewSource so the list uses its view, which
            // carries the grouping on each entry's Group property; since every entry shares the
            // server grouping resource, one group is shown, and SetBinding replaces any earlier
            // binding when BindData runs again.
            this.listProperties.SetBinding(ItemsControl.ItemsSourceProperty, bnd);
        }

        /// <summary>
        /// Handles a double click on the list
        /// </summary>
        protected override void HandleDoubleClick()
        {
            // Acts only when exactly one entry is selected; with none or several selected the
            // double-click does nothing.
            if (this.listProperties.SelectedItems.Count == 1)
            {
                // The cast holds because BindData fills the list only with PropertyGUIConstruct
                // items.
                var selItem = (PropertyGUIConstruct)this.listProperties.SelectedItems[0];

                // version history should require access to view history (version control)
                if (selItem.BelvenexDetailProperty == BelvenexDetailProperties.Versions)
                {
                    // Version history needs VersionControlAccess instead of GeneralSettingsAccess;
                    // a failed check shows the restricted-access message and returns before any
                    // panel is created or shown.
                    if (!this.m_OperationManager.ValidateSystemOperation(SystemPermissionType.VersionControlAccess))
                    {
                        MessageBox.Show(BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessMessage, BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                        // Returning here leaves any cached panel untouched and skips the switch
                        // entirely.
                        return;
                    }
                }
                else if (selItem.BelvenexDetailProperty == BelvenexDetailProperties.Credentials)
                {
                    // Credentials are opened under CredentialsSettingsAccess alone, so a user with
                    // only general settings access is refused here.
                    if (!this.m_OperationManager.ValidateSystemOperation(SystemPermissionType.CredentialsSettingsAccess))
                    {
                        MessageBox.Show(BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessMessage, BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                else if (selItem.BelvenexDetailProperty == BelvenexDetailProperties.VaultConnections)
                {
                    // Vault connections are opened under VaultConnectionsAccess alone.
                    if (!this.m_OperationManager.ValidateSystemOperation(SystemPermissionType.VaultConnectionsAccess))
                    {
                        MessageBox.Show(BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessMessage, BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                else
                {
                    // for all else we will need general access
                    if (!this.m_OperationManager.ValidateSystemOperation(SystemPermissionType.GeneralSettingsAccess))
                    {
                        // The same restricted-access message and title, with the Hand icon and a
                        // single OK button, are used for each of the four permission checks.
                        MessageBox.Show(BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessMessage, BelveNex.Resources.SMC.R.MainWindowCodeRestrictedAccessTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }

                // Reached only after the permission check for this entry has passed; a detail
                // value with no case here shows nothing.
                switch (selItem.BelvenexDetailProperty)
                {
                    // For example, the first Constants double-click finds m_ConstantsPanel null,
                    // creates a ConstantsUC and shows it; a second double-click skips creation and
                    // shows that same instance, with whatever state it kept.
                    case BelvenexDetailProperties.Constants:
                        // The panel receives m_OperationManager once, at creation; later openings
                        // reuse it without setting OperationManager again.
                        if (this.m_ConstantsPanel == null)
                            this.m_ConstantsPanel = new ConstantsUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_ConstantsPanel);
                        break;

                    // Every case follows the same create-if-null, then show pattern, each with its
                    // own field, so panels for different entries never share an instance.
                    case BelvenexDetailProperties.DataStore:
                        if (this.m_DataStorePanel == null)
                            this.m_DataStorePanel = new DataStoreUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_DataStorePanel);
                        break;

                    case BelvenexDetailProperties.IPBlocking:
                        if (this.m_IPBlockingPanel == null)
                            this.m_IPBlockingPanel = new IPBlockingUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_IPBlockingPanel);
                        break;

                    case BelvenexDetailProperties.LoadManagement:
                        if (this.m_LoadManagementPanel == null)
                            this.m_LoadManagementPanel = new LoadManagementUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_LoadManagementPanel);
                        break;

                    case BelvenexDetailProperties.LogManagement:
                        if (this.m_LogManagementPanel == null)
                            this.m_LogManagementPanel = new LogManagementUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_LogManagementPanel);
                        break;

                    case BelvenexDetailProperties.Security:
                        if (this.m_SecurityPanel == null)
                            this.m_SecurityPanel = new SecurityUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_SecurityPanel);
                        break;

                    case BelvenexDetailProperties.SQLConnections:
                        if (this.m_SqlConnectionsPanel == null)
                            this.m_SqlConnectionsPanel = new SqlConnectionsUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_SqlConnectionsPanel);
                        break;

                    case BelvenexDetailProperties.SSL:
                        if (this.m_SSLPanel == null)
                            this.m_SSLPanel = new SSLUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_SSLPanel);
                        break;

                    // Reachable only if MultipleVersioning was enabled when BindData ran, since
                    // otherwise no Staging entry exists to select.
                    case BelvenexDetailProperties.Staging:
                        if (this.m_StagingPanel == null)
                            this.m_StagingPanel = new StagingUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_StagingPanel);
                        break;

                    case BelvenexDetailProperties.Holidays:
                        if (this.m_HolidaysPanel == null)
                            this.m_HolidaysPanel = new HolidaysUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_HolidaysPanel);
                        break;

                    // Reached only after the VersionControlAccess check above has passed.
                    case BelvenexDetailProperties.Versions:
                        if (this.m_VersioningUC == null)
                            this.m_VersioningUC = new VersioningUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_VersioningUC);
                        break;

                    // Opened from the entry whose string key is "Mail".
                    case BelvenexDetailProperties.Notification:
                        if (this.m_NotificationsUC == null)
                            this.m_NotificationsUC = new NotificationsUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_NotificationsUC);
                        break;

                    case BelvenexDetailProperties.Sessions:
                        if (this.m_SessionsUC == null)
                            this.m_SessionsUC = new SessionsUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_SessionsUC);
                        break;

                    case BelvenexDetailProperties.ApiSecurity:
                        if (this.m_APISecurityUC == null)
                            this.m_APISecurityUC = new APISecurityUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_APISecurityUC);
                        break;

                    // Reached only after the CredentialsSettingsAccess check above has passed.
                    case BelvenexDetailProperties.Credentials:
                        if (this.m_CredentialsUC == null)
                            this.m_CredentialsUC = new CredentialsUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_CredentialsUC);
                        break;

                    // Reached only after the VaultConnectionsAccess check above has passed.
                    case BelvenexDetailProperties.VaultConnections:
                        if (this.m_VaultConnectionsUC == null)
                            this.m_VaultConnectionsUC = new VaultConnectionsUC { OperationManager = this.m_OperationManager };
                        this.m_OperationManager.ShowPropertyPanel(this.m_VaultConnectionsUC);
                        break;
                }
            }
        }
    }
}

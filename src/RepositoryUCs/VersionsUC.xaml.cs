/*
 * Shows the revision history of the construct the operation manager currently holds, and lets the
 * user compare, restore, delete or annotate revisions. BindData starts a reload through
 * RequestRevisions, which clears the view and asks for the revision list. The list handler fills
 * the version list and marks the highest Version as the live revision. Selecting one row requests
 * that snapshot and builds a property grid from it by reflection; selecting two rows requests a
 * difference report. Every request subscribes a handler just before the call, and each handler
 * unsubscribes itself on its first call, so each reply is handled once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

using BelveNex.Constructs.v11;
using BelveNex.SMC.GUI.Utilities;
using BelveNex.Utilities.v11;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI.RepositoryUCs
{
    public partial class VersionsUC : PropertyDetailUCBase
    {
        /// <summary>
        /// Builds the control and wires both lists to their collections. The property list is fed
        /// through a CollectionViewSource rather than directly, so the snapshot handler can change
        /// its sorting for each construct kind.
        /// </summary>
        public VersionsUC()
        {
            InitializeComponent();
            m_HelpTopic = HelpTopics.HHRevisionsUC;
            // A major OS version below 6 selects the XP-specific GridView layouts from the
            // control's resources in place of the defaults for both lists.
            if (Environment.OSVersion.Version.Major < 6)
            {
                //XPMode
                GridView SnapshotInfosView = (GridView)this.FindResource("SnapshotInfosViewXP");
                listVersions.View = SnapshotInfosView;

                GridView gridview = (GridView)this.FindResource("PropertiesViewXP");
                listProperties.View = gridview;
            }
            // Sorts newest first by Version, so the live revision, which has the highest Version,
            // appears at the top of the list.
            listVersions.Items.SortDescriptions.Add(new SortDescription("Version", ListSortDirection.Descending));
            listVersions.ItemsSource = this.snapshotInfoCollection;

            // listProperties is bound to the view source rather than to snapshotCollection itself.
            // The trigger and workflow branches clear the view's sort descriptions to keep
            // insertion order, and the process and task branches add a Label sort.
            snapshotCollectionViewSource.Source = snapshotCollection;
            Binding b = new Binding
            {
                Source = this.snapshotCollectionViewSource
            };
            BindingOperations.SetBinding(listProperties, ListView.ItemsSourceProperty, b);
        }
        #region Local Fields
        /// <summary>
        /// Holds one entry per revision of the current construct, filled by the revision-list
        /// handler. The ConstructType of its first entry decides which branch of the snapshot
        /// handler builds the property rows.
        /// </summary>
        private readonly ObservableCollection<SnapshotInfoConstruct> snapshotInfoCollection = new ObservableCollection<SnapshotInfoConstruct>();
        /// <summary>
        /// Rows of the property grid as label/value pairs. Group headings such as "Workflow
        /// Properties" or "Credentials 1" are added with an empty value and true as the third
        /// argument, and their child rows are indented with three spaces.
        /// </summary>
        private readonly ObservableCollection<TagGUIConstruct> snapshotCollection = new ObservableCollection<TagGUIConstruct>();
        private CollectionViewSource snapshotCollectionViewSource = new System.Windows.Data.CollectionViewSource();
        
       
        /// <summary>
        /// Last snapshot received for a single selection. Restore sends this object, so it reflects
        /// whichever revision was loaded last.
        /// </summary>
        private SnapshotConstruct m_snapshot = new SnapshotConstruct();
        /// <summary>
        /// Entry with the highest Version, treated as the live revision. It stays null until a
        /// revision list has arrived. It is used to block delete, restore and comment edits on the
        /// live revision.
        /// </summary>
        private SnapshotInfoConstruct CurrentConstructInfo = null;
        /// <summary>
        /// Non-empty only while a restore is pending. The finished handler uses it to tell a
        /// restore from a delete, and RequestRevisions resets it.
        /// </summary>
        private string m_RestoreItemName = string.Empty;
        /// <summary>
        /// Set when a revision-list request starts and cleared when the list arrives. While it is
        /// true, further calls to RequestRevisions do nothing, so overlapping reloads cannot add
        /// duplicate entries.
        /// </summary>
        private bool m_IsRefreshing = false;
        #endregion
        #region Implemented Events
        /// <summary>
        /// Entry point used by the host as well as by refresh, F5 and comment save. It points the
        /// tab control at the current construct's info and then reloads the revision list.
        /// </summary>
        public override void BindData()
        {
            this.tabControl.DataContext = this.m_OperationManager.CurrentConstructInfo;

            RequestRevisions();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// State for an empty selection: the default comment prompt and the Properties tab.
        /// </summary>
        private void NoSelectionSettings()
        {
            messageComment.Text = R.VersionsUCCommentTabMessage;
            tabProperties.IsSelected = true;
        }
        /// <summary>
        /// selectionNumberChanged is true when the count of added and removed items differs. For
        /// example, clicking a different row while one is selected adds 1 and removes 1, so the
        /// current tab is kept. Going from two rows to one removes 1 and adds 0, so the view jumps
        /// to Properties.
        /// </summary>
        private void OneSelectedSettings(bool selectionNumberChanged)
        {
            tabProperties.IsSelected = selectionNumberChanged || tabProperties.IsSelected;

            // Subscribing before the request ensures the reply cannot be missed. The handler
            // removes itself when it runs.
            m_OperationManager.SnapshotReceived += OperationManager_SnapshotReceived;
            m_OperationManager.RequestSnapshot(((SnapshotInfoConstruct)listVersions.SelectedItem).ID);
            // The comment comes from the revision-list entry, not from the snapshot that is still
            // being fetched.
            txtCommentsDup.Text = ((SnapshotInfoConstruct)listVersions.SelectedItem).Comments;

            // For the live revision only a message is shown. Restore and delete stay disabled, as
            // the selection handler disabled them before calling here.
            if (CheckSelectionContainsCurrentLiveObject())
            {
                messageComment.Text = R.VersionsUCCommentTabMessageLive;
            }
            else
            {
                // For older revisions the comment overlay is hidden. The click-to-edit prompt
                // remains only when there is no comment, and restore and delete become available.
                rectComment.Visibility = Visibility.Collapsed;
                if (string.IsNullOrWhiteSpace(txtCommentsDup.Text))
                {
                    messageComment.Text = R.VersionsUCCommentTabMessageClick;
                }
                else
                {
                    messageComment.Visibility = Visibility.Collapsed;
                }
                btnRestore.IsEnabled = true;
                btnDelete.IsEnabled = true;
            }
        }
        /// <summary>
        /// Collects the selected revision IDs in selection order and requests a difference report.
        /// The "getting differences" text stays in the Differences tab until the diff handler
        /// replaces it.
        /// </summary>
        private void TwoSelectedSettings()
        {
            tabDifference.IsSelected = true;
            System.Collections.Generic.List<string> lstSnapshots = new System.Collections.Generic.List<string>();
            for (int j = 0; j < listVersions.SelectedItems.Count; j++)
            {
                lstSnapshots.Add(((SnapshotInfoConstruct)listVersions.SelectedItems[j]).ID);
            }

            // Delete is allowed only when neither selected revision is the live one.
            btnDelete.IsEnabled = (!CheckSelectionContainsCurrentLiveObject());
            m_OperationManager.DiffReportReceived += OperationManager_DifferneceInfoReceived;
            listDifferences.Text= R.DifferencesUCsVersionsUCGettingDifferences;
            m_OperationManager.GetDifferenceReport(lstSnapshots);
        }
        /// <summary>
        /// With three or more rows selected, neither a snapshot nor a diff is requested; only
        /// deleting is offered, and only if the live revision is not among them.
        /// </summary>
        private void MultipleSelectedSettings()
        {
            tabProperties.IsSelected = true;
            btnDelete.IsEnabled = (!CheckSelectionContainsCurrentLiveObject());
        }

        /// <summary>
        /// Matches on Version rather than on object identity or ID. It returns false before any
        /// revision list has arrived, because CurrentConstructInfo is still null.
        /// </summary>
        private bool CheckSelectionContainsCurrentLiveObject()
        {
            if (CurrentConstructInfo != null)
            {
                return listVersions.SelectedItems.Cast<SnapshotInfoConstruct>().Any(s => s.Version == this.CurrentConstructInfo.Version);
            }
            return false;
        }

        /// <summary>
        /// Makes the comment box editable and shows Save and Cancel. The read-only check makes
        /// repeated mouse-downs while already editing do nothing.
        /// </summary>
        private void EnterCommentEditMode()
        {
            if (txtCommentsDup.IsReadOnly)
            {
                txtCommentsDup.IsReadOnly = false;
                btnSave.Visibility = Visibility.Visible;
                btnCancel.Visibility = Visibility.Visible;
                this.messageComment.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Reverses EnterCommentEditMode. The placeholder message reappears only when the comment
        /// is blank, so an existing comment stays visible without the prompt over it.
        /// </summary>
        private void ExitCommentEditMode()
        {
            if (!txtCommentsDup.IsReadOnly)
            {
                txtCommentsDup.IsReadOnly = true;
                btnSave.Visibility = Visibility.Collapsed;
                btnCancel.Visibility = Visibility.Collapsed;
                if (string.IsNullOrWhiteSpace(txtCommentsDup.Text))
                {
                    this.messageComment.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Empties everything on the right side, including properties, diff text, comment and
        /// content, and leaves edit mode. Callers run this before showing a new selection, so
        /// nothing from the previous revision lingers.
        /// </summary>
        private void ClearRightSideControls()
        {
            snapshotCollection.Clear();
            listDifferences.Text = string.Empty;
            txtCommentsDup.Text = string.Empty;
            txtContent.Text = string.Empty;
            ExitCommentEditMode();
        }

        /// <summary>
        /// Converts a boxed DateTime to local time and formats it with the current culture. It
        /// returns an empty string when the value is not later than InfoManager.GetMinDateTime(),
        /// when the value is null, or when it is not a DateTime. For example, a boxed DateTime
        /// equal to that minimum gives "".
        /// </summary>
        private static string GetGMTLocal(object Date)
        {
            var ValueIn = string.Empty;
            try
            {
                // Unboxing throws for null or for a non-DateTime value. The catch turns either
                // case into the empty result.
                DateTime dttm = (DateTime)Date;
                //Convert datetime format to local datetime format.
                if (dttm > BelveNex.Utilities.v11.InfoManager.GetMinDateTime())
                {
                    // ToLocalTime treats a value of unspecified kind as UTC, so an unspecified
                    // stored time is shifted by the local offset.
                    ValueIn = dttm.ToLocalTime().ToString();
                }
            }
            catch
            {
                return ValueIn;
            }
            return ValueIn;
        }
        #endregion
        #region Handle Events
        /// <summary>
        /// Handles the revision list for the current construct. Dispatcher.Invoke runs the action
        /// on the control's thread and waits for it, so the collection is fully filled before the
        /// live revision is chosen afterwards.
        /// </summary>
        private void OperationManager_SnapshotsInfoReceived(object sender, EventArgs e)
        {
            // Removing with a new delegate instance works because delegates compare equal by
            // target and method, so this detaches the subscription made in RequestRevisions.
            m_OperationManager.SnapshotsInfoReceived -= new EventHandler(OperationManager_SnapshotsInfoReceived);

            SnapshotInfosEventArgs args = (SnapshotInfosEventArgs)e;
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                foreach (SnapshotInfoConstruct construct in args.List)
                {
                    // Replaces the ArchivedBy user ID with that user's name at the first match. An
                    // ID with no matching user is left as it is.
                    foreach (var user in m_OperationManager.Users)
                    {
                        if (user.ID == construct.ArchivedBy)
                        {
                            construct.ArchivedBy = user.Name;
                            break;
                        }
                    }
                    snapshotInfoCollection.Add(construct);
                }
            }));

            // The entry with the maximum Version becomes the live revision. For example, with
            // versions 4, 7 and 5 the entry with 7 is chosen. An empty list gives null, because
            // the predicate, and with it Max, never runs.
            CurrentConstructInfo = snapshotInfoCollection.Where(s => s.Version == snapshotInfoCollection.Max(v => v.Version)).FirstOrDefault();//live version

            // Cleared only now, after the list is in place, so a refresh requested during loading
            // is ignored instead of running a second time.
            m_IsRefreshing = false;
        }
        /// <summary>
        /// Handles the difference report for a two-row selection. A null argument is taken as the
        /// signal to reload the revision list instead of showing a report.
        /// </summary>
        private void OperationManager_DifferneceInfoReceived(object sender, EventArgs e)
        {
            m_OperationManager.DiffReportReceived -= new EventHandler(OperationManager_DifferneceInfoReceived);
            if (e == null)
            {
                RequestRevisions();
            }
            else
            {
                var args = (DiffReportEventArgs)e;
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    // A blank report is shown as the localized "no differences" text rather than
                    // as an empty box.
                    if (string.IsNullOrWhiteSpace(args.DifferenceReport))
                    {
                        listDifferences.Text = R.DifferencesUCsVersionsUCNoDifferences;
                    }
                    else
                    {
                        listDifferences.Text = args.DifferenceReport;
                    }
                    listDifferences.UpdateLayout();
                }));
            }
        }
        /// <summary>
        /// A null argument after a comment update triggers a reload. Otherwise nothing is done
        /// here, because btnSave_Click already calls BindData.
        /// </summary>
        private void OperationManager_SnapshotUpdateReceived(object sender, EventArgs e)
        {
            m_OperationManager.SnapshotUpdateReceived -= new EventHandler(OperationManager_SnapshotUpdateReceived);
            if (e == null)
            {
                RequestRevisions();
            }
        }
        /// <summary>
        /// Handles a single snapshot. The snapshot XML is deserialized into a package on the
        /// calling thread, and then the property rows are rebuilt on the UI thread. Which block
        /// runs depends on both the package contents and the ConstructType of the first revision
        /// entry. Each block reads only the first item of its list.
        /// </summary>
        void OperationManager_SnapshotReceived(object sender, EventArgs e)
        {
            m_OperationManager.SnapshotReceived -= new EventHandler(OperationManager_SnapshotReceived);
            if (e == null)
            {
                RequestRevisions();
            }
            else
            {
                var args = (SnapshotEventArgs)e;
                var package = new PackageConstruct1100();
                // Kept so that btnRestore_Click can send this exact snapshot back to the operation
                // manager.
                m_snapshot = args.Snapshot;
                package.DeserializeFromXmlToThis(m_snapshot.Snapshot);

                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    snapshotCollection.Clear();
                    // Trigger block. Its sort descriptions are cleared and none are added, so rows
                    // appear in insertion order. That order is the alphabetical scalar properties
                    // first, followed by any expanded complex property.
                    if (package.Triggers.Count > 0 && snapshotInfoCollection[0].ConstructType == ConstructType.Trigger)
                    {
                        snapshotCollectionViewSource.SortDescriptions.Clear();
                        List<string> triggerProps = null;
                        // Common trigger settings added to most trigger types. The Key and
                        // Schedule cases do not add them.
                        List<string> baseTriggerProps = new List<string>()
                        {
                            "Wait",
                            "Timeout",
                            "TimeoutUnit",
                            "IgnoreExistingCondition",
                            "TriggerAfter"
                        };
                        // Task-level fields appended to every trigger type, including the default
                        // case.
                        List<string> taskTriggerProps = new List<string>() 
                        { 
                            "RevisionID",
                            "ModifiedOn",                            
                            "RevisionDate",
                            "Notes", "CreatedBy",
                            "CompletionState",
                            "Enabled",
                            "Name",
                            "LockedBy" 
                        };

                        // Picks a whitelist of property names for the trigger type. Only reflected
                        // properties whose names appear in it are shown as rows.
                        switch ((TriggerType)package.Triggers[0].TriggerType)
                        {
                            case TriggerType.Event:
                                triggerProps = new List<string> { "LogType", "EventSource", "EventType", "EventCategory", "EventDescription" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.File:
                                triggerProps = new List<string> { "Include", "Exclude", "Folder", "SubFolders", "WaitForAccess", "PollingInterval", "Wait", "FileAdded", "FileRemoved", "FileModified", "FileCount", "FileSize", "FolderSize", "UserMode", "UserName", "Password", "Domain" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.Delay:
                                triggerProps = new List<string> { "Delay", "Measure" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.Key:
                                // Key triggers show only their own settings, without the base
                                // trigger settings.
                                triggerProps = new List<string> { "KeyType", "Keys", "EraseText", "PassThrough", "Process", "Foreground" };
                                break;
                            case TriggerType.Performance:
                                triggerProps = new List<string> { "MachineName", "CategoryName", "CounterName", "InstanceName", "Amount", "Operator", "TimePeriod", "TimePeriodUnit" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.Process:
                                triggerProps = new List<string> { "Action", "TriggerOnce", "Started", "ProcessName" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.SNMP:
                                triggerProps = new List<string> { "Credentials", "AcceptUnathenticatedTrap", "OIDStringNotation", "TimetickStringNotation", "IPStart", "IPEnd", "Community", "Enterprise", "GenericType", "SpecificType" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.Schedule:
                                // Schedule triggers also skip the base trigger settings.
                                triggerProps = new List<string> { "End", "ScheduleType", "Frequency", "Measure", "Possible", "NextLaunchDate", "Day", "Month", "OnTaskLate", "Reschedule" };
                                break;
                            case TriggerType.Service:
                                triggerProps = new List<string> { "Action", "Started", "ServiceName" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.SystemStart:
                                triggerProps = new List<string> { "ServiceStarts", "User" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.WMI:
                                triggerProps = new List<string> { "WQLQuery", "Namespace", "MachineName", "Username", "Password", "IntervalInSeconds" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.Window:
                                triggerProps = new List<string> { "Delay", "ContainsControls", "WindowControl", "Action", "TriggerOnce", "Title", "Class", "Handle", "ChildWindow", "CheckTitle", "CheckClass", "CheckHandle", "WindowParams" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.Database:
                                triggerProps = new List<string> { "Alter", "Create", "Database", "Delete", "Drop", "Insert", "NotificationPort", "Server", "Table", "Update", "Username", "UseWindowsAuthentication" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.Email:
                                triggerProps = new List<string> { "EmailFilters", "AllowRedirection", "AuthenticationType", "AuthType", "AutoDiscover", "Certificate", "CertificatePath", "CurrentFolder", "DomainName", "EmailAddress", "EWSUseDefault", "ExchangeVersion", "ExternalEWSUrl", "HasMailBoxURL", "HttpProtocol", "IgnoreCertificate", "IgnoreServerCertificate", "Impersonate", "MailBoxURL", "Port", "ProtocolType", "ProxyPort", "ProxyServer", "ProxyType", "ProxyUserName", "Security", "Server", "UserName", "WebDavAuthentication" };
                                triggerProps.AddRange(baseTriggerProps);
                                break;
                            case TriggerType.SharePoint:
                            {
                                triggerProps = new List<string> 
                                { 
                                    "Domain",
                                    "EmailReceived",
                                    "FieldAdded",
                                    "FieldDeleted",
                                    "FieldUpdated",
                                    "GroupAdded",
                                    "GroupDeleted",
                                    "GroupUpdated",
                                    "GroupUserAdded",
                                    "GroupUserDeleted",
                                    "ItemAdded",
                                    "ItemAttachmentAdded",
                                    "ItemAttachmentDeleted",
                                    "ItemCheckedIn",
                                    "ItemCheckedOut",
                                    "ItemDeleted",
                                    "ItemFileMoved",
                                    "ItemUncheckedOut",
                                    "ItemUpdated",
                                    "List",
                                    "ListAdded",
                                    "ListDeleted",
                                    "RoleAssignmentAdded",
                                    "RoleAssignmentDeleted",
                                    "RoleDefinitionAdded",
                                    "RoleDefinitionDeleted",
                                    "RoleDefinitionUpdated",
                                    "Scope",
                                    "SiteURL",
                                    "UserMode",
                                    "UserName",
                                    "WorkflowCompleted",
                                    "WorkflowPostponed",
                                    "WorkflowStarted"                                        
                                };
                                triggerProps.AddRange(baseTriggerProps);

                                break;
                            }
                            // An unknown trigger type shows only the task-level fields appended
                            // below.
                            default:
                                triggerProps = new List<string>();
                                break;                                
                        }
                        triggerProps.AddRange(taskTriggerProps);
                        // Properties are read by reflection and ordered by name, and this ordering
                        // is the display order, since this block has no view sort.
                        var triggerPropertyList = new List<PropertyInfo>(package.Triggers[0].GetType().GetProperties()).OrderBy(pi => pi.Name);
                        // Holds the one complex property to expand after the scalar rows. Each
                        // trigger type's list names at most one of Credentials, WindowControl or
                        // EmailFilters.
                        PropertyInfo deferredProperty = null;
                        foreach (PropertyInfo pi in triggerPropertyList)
                        {
                            if (triggerProps.Contains(pi.Name))
                            {
                                StringBuilder valuesBuilder = new StringBuilder();
                                bool firstTime = true;
                                string splitter = string.Empty;
                                // Joins the User list with ";". The separator starts empty and is
                                // set after the first item, so ["a","b","c"] becomes "a;b;c" with
                                // no leading separator.
                                if (pi.Name == "User")//Special cases deal with arraylist better to string
                                {
                                    ArrayList values = (ArrayList)pi.GetValue(package.Triggers[0], null);
                                    foreach (string str in values)
                                    {
                                        valuesBuilder.Append(splitter + str);
                                        if (firstTime)
                                        {
                                            firstTime = false;
                                            splitter = ";";
                                        }
                                    }
                                }
                                else if (pi.Name == "Day" || pi.Name == "Month")//Special cases deal with arraylist better to string
                                {
                                    ArrayList values = (ArrayList)pi.GetValue(package.Triggers[0], null);
                                    foreach (string str in values)
                                    {
                                        valuesBuilder.Append(splitter + str);
                                        if (firstTime)
                                        {
                                            firstTime = false;
                                            splitter = ",";
                                        }
                                    }
                                }
                                else if (pi.Name == "Credentials")//Special cases deal with complex object type of SNMPCredential
                                {
                                    deferredProperty = pi;
                                    continue;
                                }
                                else if (pi.Name == "WindowControl")//Special cases deal with complex object type WindowControl
                                {
                                    deferredProperty = pi;
                                    continue;
                                }
                                else if (pi.Name == "EmailFilters")//Special cases deal with complex object type EmailFilter
                                {
                                    deferredProperty = pi;
                                    continue;
                                }                                
                                else if (pi.Name == "CreatedBy" || pi.Name == "LockedBy") //have to translate ID because it's as less descriptive
                                {
                                    string createdBy = pi.GetValue(package.Triggers[0], null).ToString();
                                    foreach (var user in m_OperationManager.Users)
                                    {
                                        if(user.ID == createdBy)
                                        {
                                            createdBy = user.Name;
                                            break;
                                        }
                                    }
                                    valuesBuilder.Append(createdBy);
                                }
                                else if (pi.GetValue(package.Triggers[0], null) != null)
                                {
                                    // ModifiedOn goes through GetGMTLocal, so it shows local time,
                                    // or an empty value at or below the minimum date.
                                    if (pi.Name == "ModifiedOn")
                                    {
                                        var dttm = GetGMTLocal(pi.GetValue(package.Triggers[0], null));
                                        valuesBuilder.Append(dttm);
                                    }
                                    else
                                    {
                                        valuesBuilder.Append(pi.GetValue(package.Triggers[0], null).ToString());
                                    }
                                }
                                snapshotCollection.Add(new TagGUIConstruct(pi.Name, valuesBuilder.ToString(), null));
                            }
                            else
                            {
                                // Version and VersionDate are not in the whitelist, but they are
                                // shown under the labels RevisionID and RevisionDate.
                                if (pi.Name == "Version")
                                {
                                    var version = pi.GetValue(package.Triggers[0], null).ToString();
                                    snapshotCollection.Add(new TagGUIConstruct("RevisionID", version, false));
                                }
                                if (pi.Name == "VersionDate")
                                {
                                    var date = GetGMTLocal(pi.GetValue(package.Triggers[0], null));
                                    snapshotCollection.Add(new TagGUIConstruct("RevisionDate", date, false));
                                }
                            }
                        }
                        // Expands the remembered collection into a heading per element, numbered
                        // from 1 (for example "Credentials 1", "Credentials 2"), followed by
                        // indented rows for each property of that element. An empty collection
                        // produces a single heading with an empty value.
                        if (deferredProperty != null)
                        {
                            if(deferredProperty.Name == "Credentials")
                            { 
                                ArrayList credentials = (ArrayList)deferredProperty.GetValue(package.Triggers[0], null);
                                if (credentials.Count == 0)
                                {
                                    snapshotCollection.Add(new TagGUIConstruct("Credentials", string.Empty, true));
                                }
                                int i = 1;
                                // The variable is reused to hold the SNMPCredential properties in
                                // name order for the child rows.
                                triggerPropertyList = new List<PropertyInfo>(typeof(SNMPCredential).GetProperties()).OrderBy(pi => pi.Name);
                                foreach (SNMPCredential credential in credentials)
                                {
                                    snapshotCollection.Add(new TagGUIConstruct(string.Format("{0} {1}", deferredProperty.Name, i), string.Empty, true));
                                    foreach(PropertyInfo pi in triggerPropertyList)
                                    {
                                        if (!pi.Name.Equals("ID"))
                                        {
                                            // Both password properties are shown as the localized
                                            // encrypted-value placeholder instead of their
                                            // contents. ID is skipped entirely.
                                            if (pi.Name.Equals("AuthenticationPassword") || pi.Name.Equals("PrivacyPassword"))
                                            {
                                                snapshotCollection.Add(new TagGUIConstruct("   " + pi.Name, R.EncryptedValue, false));
                                            } 
                                            else
                                            {
                                                snapshotCollection.Add(new TagGUIConstruct("   " + pi.Name, pi.GetValue(credential, null).ToString(), false));
                                            } 
                                        }
                                    }
                                    i += 1;
                                }
                            }
                            else if (deferredProperty.Name == "WindowControl")
                            {
                                ArrayList windowControls = (ArrayList)deferredProperty.GetValue(package.Triggers[0], null);
                                if (windowControls.Count == 0)
                                {
                                    snapshotCollection.Add(new TagGUIConstruct("WindowControl", string.Empty, true));
                                }
                                int i = 1;
                                triggerPropertyList = new List<PropertyInfo>(typeof(WindowControl).GetProperties()).OrderBy(pi => pi.Name);
                                foreach (WindowControl windowControl in windowControls)
                                {
                                    snapshotCollection.Add(new TagGUIConstruct(string.Format("{0} {1}", deferredProperty.Name, i), string.Empty, true));
                                    foreach (PropertyInfo pi in triggerPropertyList)
                                    {
                                        // ID is left out of the WindowControl child rows.
                                        if (pi.Name == "ID") { continue; }
                                        snapshotCollection.Add(new TagGUIConstruct("   " + pi.Name, pi.GetValue(windowControl, null).ToString(), false));
                                    }
                                    i += 1;
                                }
                            }
                            else if (deferredProperty.Name == "EmailFilters")
                            {
                                ObservableCollection<EmailFilter> emailFilters = (ObservableCollection<EmailFilter>)deferredProperty.GetValue(package.Triggers[0], null);
                                if (emailFilters.Count == 0)
                                {
                                    snapshotCollection.Add(new TagGUIConstruct("EmailFilters", string.Empty, true));
                                }
                                int i = 1;
                                triggerPropertyList = new List<PropertyInfo>(typeof(EmailFilter).GetProperties()).OrderBy(pi => pi.Name);
                                foreach (EmailFilter emailFilter in emailFilters)
                                {
                                    snapshotCollection.Add(new TagGUIConstruct(string.Format("{0} {1}", deferredProperty.Name, i), string.Empty, true));
                                    foreach (PropertyInfo pi in triggerPropertyList)
                                    {
                                        // Both ID and EmailTriggerID are left out of the
                                        // EmailFilter child rows.
                                        if (pi.Name == "ID" || pi.Name == "EmailTriggerID") { continue; }
                                        snapshotCollection.Add(new TagGUIConstruct("   " + pi.Name, pi.GetValue(emailFilter, null).ToString(), false));
                                    }
                                    i += 1;
                                }
                            }
                        }
                    }
                    // Process block. Rows are added in reflection order and then sorted by Label
                    // ascending through the view, so insertion order does not matter here.
                    if (package.Processes.Count > 0 && snapshotInfoCollection[0].ConstructType == ConstructType.Process)
                    {
                        snapshotCollectionViewSource.SortDescriptions.Clear();
                        List<string> processProps = new List<string>() 
                        { 
                            "CommandLine",
                            "EnvironmentVariables",
                            "WorkingDirectory",                            
                            "RunProcessAs",
                            "RevisionID",
                            "ModifiedOn",                            
                            "RevisionDate",
                            "Notes", 
                            "CreatedBy",
                            "CompletionState",
                            "Enabled",
                            "Name",
                            "LockedBy"
                        };
                        List<PropertyInfo> pList = new List<PropertyInfo>(package.Processes[0].GetType().GetProperties());
                        foreach (PropertyInfo pi in pList)
                        {
                            if (processProps.Contains(pi.Name))
                            {
                                // Whitelisted values are turned into strings before the special
                                // cases below rework some of them.
                                string PropertyValue = pi.GetValue(package.Processes[0], null).ToString();

                                if (pi.Name == "CreatedBy") //have to translate ID because it's as less descriptive
                                {
                                    foreach (var user in m_OperationManager.Users)
                                    {
                                        if (user.ID == PropertyValue)
                                        {
                                            PropertyValue = user.Name;
                                            break;
                                        }
                                    }
                                }
                                if (pi.Name == "ModifiedOn")
                                {
                                    PropertyValue = GetGMTLocal(pi.GetValue(package.Processes[0], null));
                                }
                                // LockedBy is translated only when it is non-empty, so an unlocked
                                // process shows an empty value rather than a lookup result.
                                if (pi.Name == "LockedBy")
                                {
                                    if (!string.IsNullOrEmpty(PropertyValue))
                                    {
                                        foreach (var user in m_OperationManager.Users)
                                        {
                                            if (user.ID == PropertyValue)
                                            {
                                                PropertyValue = user.Name;
                                                break;
                                            }
                                        }
                                    }
                                }
                                snapshotCollection.Add(new TagGUIConstruct(pi.Name, PropertyValue, false));
                            }
                            else
                            {
                                // Convert.ToString returns an empty string for null, so
                                // non-whitelisted properties can be read without a null check
                                // before the Version and VersionDate renames.
                                string PropertyValue = Convert.ToString(pi.GetValue(package.Processes[0], null));
                                if (pi.Name == "Version")
                                {
                                    snapshotCollection.Add(new TagGUIConstruct("RevisionID", PropertyValue, false));
                                }
                                if (pi.Name == "VersionDate")
                                {
                                    PropertyValue = GetGMTLocal(pi.GetValue(package.Processes[0], null));
                                    snapshotCollection.Add(new TagGUIConstruct("RevisionDate", PropertyValue, false));
                                }
                            }
                        }
                        this.snapshotCollectionViewSource.SortDescriptions.Add(new SortDescription("Label", ListSortDirection.Ascending));
                    }
                    // Task block. It shows the task fields and the task-level property set, sorts
                    // them by Label, and places the task's AML in the content box.
                    if (package.Tasks.Count > 0 && snapshotInfoCollection[0].ConstructType == ConstructType.Task)
                    {
                        snapshotCollectionViewSource.SortDescriptions.Clear();
                        List<string> taskProps = new List<string>() 
                        { 
                            "RevisionID",
                            "ModifiedOn",                            
                            "RevisionDate",
                            "Notes", "CreatedBy",
                            "CompletionState",
                            "Enabled",
                            "Name",
                            "LockedBy"
                        };
                        // Same pattern as the process block: whitelisted fields with user-name and
                        // local-time translation, plus Version and VersionDate renamed.
                        List<PropertyInfo> pList = new List<PropertyInfo>(package.Tasks[0].GetType().GetProperties());
                        foreach (PropertyInfo pi in pList)
                        {
                            if (taskProps.Contains(pi.Name))
                            {
                                string PropertyValue = pi.GetValue(package.Tasks[0], null).ToString();

                                if (pi.Name == "CreatedBy") //have to translate ID because it's as less descriptive
                                {
                                    foreach (var user in m_OperationManager.Users)
                                    {
                                        if (user.ID == PropertyValue)
                                        {
                                            PropertyValue = user.Name;
                                            break;
                                        }
                                    }
                                }
                                if (pi.Name == "ModifiedOn")
                                {
                                    PropertyValue = GetGMTLocal(pi.GetValue(package.Tasks[0], null));
                                }
                                if (pi.Name == "LockedBy")
                                {
                                    if (!string.IsNullOrEmpty(PropertyValue))
                                    {
                                        foreach (var user in m_OperationManager.Users)
                                        {
                                            if (user.ID == PropertyValue)
                                            {
                                                PropertyValue = user.Name;
                                                break;
                                            }
                                        }
                                    }
                                }
                                snapshotCollection.Add(new TagGUIConstruct(pi.Name, PropertyValue, false));
                            }
                            else
                            {
                                if (pi.Name == "Version")
                                {
                                    string PropertyValue = pi.GetValue(package.Tasks[0], null).ToString();
                                    snapshotCollection.Add(new TagGUIConstruct("RevisionID", PropertyValue, false));
                                }
                                if (pi.Name == "VersionDate")
                                {
                                    string PropertyValue = GetGMTLocal(pi.GetValue(package.Tasks[0], null));
                                    snapshotCollection.Add(new TagGUIConstruct("RevisionDate", PropertyValue, false));
                                }
                            }
                        }
                        // Names of task-property fields to show. They are read from the first
                        // TaskProperties entry of the package when one exists; otherwise each row
                        // gets an empty value.
                        List<string> taskPropProps = new List<string>()
                        {
                            "OnLogged",
                            "OnLogoff",
                            "OnLocked",
                            "UseLogonDefault",
                            "LogonUsername",
                            "LogonPassword",
                            "LogonDomain",
                            "RunAsElevated",
                            "TaskFailureAction",
                            "PriorityAction",
                            "MaxTaskInstances",
                            "PriorityWaitTimeOut",
                            "ConcurrencyType",
                            "ErrorNotifyEmailToAddress",
                            "ErrorNotifyEmailFromAddress",
                            "TaskExecutionSpeed" ,
                            "CanStopTask",
                            "IsolationOverride"                           
                        };
                        // A new instance is created only to obtain the property list of the type.
                        // The values still come from package.TaskProperties[0].
                        TaskPropertiesConstruct taskPropConstruct = new TaskPropertiesConstruct();
                        pList = new List<PropertyInfo>(taskPropConstruct.GetType().GetProperties());
                        foreach (PropertyInfo pi in pList)
                        {
                            if (taskPropProps.Contains(pi.Name))
                            {
                                string PropertyValue = string.Empty;
                                if (package.TaskProperties.Count > 0)
                                {
                                    if (pi.Name.Equals("LogonUsername"))
                                    {
                                        // The stored logon user name is decrypted with
                                        // StringManager for display, while the password is
                                        // replaced by the encrypted-value placeholder.
                                        PropertyValue = StringManager.DecryptWithMostAdvanced(pi.GetValue(package.TaskProperties[0], null).ToString());
                                    }
                                    else if (pi.Name.Equals("LogonPassword"))
                                    {
                                        PropertyValue = R.EncryptedValue;
                                    }
                                    else
                                    {
                                        PropertyValue = pi.GetValue(package.TaskProperties[0], null).ToString();
                                    }
                                }
                                snapshotCollection.Add(new TagGUIConstruct(pi.Name, PropertyValue, null));
                            }
                        }
                        this.snapshotCollectionViewSource.SortDescriptions.Add(new SortDescription("Label", ListSortDirection.Ascending));
                        // AML of the first task fills the content box. The other blocks leave it
                        // as cleared by the selection handler.
                        txtContent.Text = package.Tasks[0].AML;
                    }
                    // Workflow block. No sort is added afterwards, so insertion order stays. The
                    // workflow fields come first in name order, then the "Workflow Properties"
                    // heading with its indented rows, then the "Task Properties" heading with its
                    // rows. This keeps each heading directly above its group.
                    if (package.WorkFlows.Count > 0 && snapshotInfoCollection[0].ConstructType == ConstructType.Workflow)
                    {
                        snapshotCollectionViewSource.SortDescriptions.Clear();
                        List<string> workflowProps = new List<string>() 
                        { 
                            "CompletionState",
                            "CreatedBy",
                            "LinkType",
                            "ModifiedOn",
                            "Name",
                            "Notes",
                            "RevisionDate",
                            "RevisionID",
                            "Enabled",
                            "ZoomFactor",
                            "LockedBy"
                        };
                        // Ordered by name, because this order is what the user sees.
                        var pList = new List<PropertyInfo>(package.WorkFlows[0].GetType().GetProperties()).OrderBy(pi => pi.Name);
                        foreach (PropertyInfo pi in pList)
                        {
                            if (workflowProps.Contains(pi.Name))
                            {
                                string PropertyValue = pi.GetValue(package.WorkFlows[0], null).ToString();

                                if (pi.Name == "CreatedBy") //have to translate ID because it's as less descriptive
                                {
                                    foreach (var user in m_OperationManager.Users)
                                    {
                                        if (user.ID == PropertyValue)
                                        {
                                            PropertyValue = user.Name;
                                            break;
                                        }
                                    }
                                }
                                if (pi.Name == "ModifiedOn")
                                {
                                    PropertyValue = GetGMTLocal(pi.GetValue(package.WorkFlows[0], null));
                                }
                                if (pi.Name == "LockedBy")
                                {
                                    if (!string.IsNullOrEmpty(PropertyValue))
                                    {
                                        foreach (var user in m_OperationManager.Users)
                                        {
                                            if (user.ID == PropertyValue)
                                            {
                                                PropertyValue = user.Name;
                                                break;
                                            }
                                        }
                                    }
                                }
                                snapshotCollection.Add(new TagGUIConstruct(pi.Name, PropertyValue, false));
                            }
                            else
                            {
                                if (pi.Name == "Version")
                                {
                                    var val = pi.GetValue(package.WorkFlows[0], null).ToString();
                                    snapshotCollection.Add(new TagGUIConstruct("RevisionID", val, false));
                                }
                                if (pi.Name == "VersionDate")
                                {
                                    var val = GetGMTLocal(pi.GetValue(package.WorkFlows[0], null));
                                    snapshotCollection.Add(new TagGUIConstruct("RevisionDate", val, false));
                                }
                            }
                        }
                        List<string> workflowPropProps = new List<string>()
                        {
                            "DefaultAgentID",
                            "ErrorNotifyEmailToAddress",
                            "ErrorNotifyEmailFromAddress",
                            "ErrorRunTaskName" ,
                            "Timeout",
                            "TimeoutEnabled",
                            "TimeoutUnit"
                        };
                        WorkflowPropertiesConstruct workflowPropConstruct = new WorkflowPropertiesConstruct();
                        pList = new List<PropertyInfo>(workflowPropConstruct.GetType().GetProperties()).OrderBy(pi => pi.Name);
                        // Heading row for the workflow-level settings. The child labels are
                        // prefixed with three spaces so they read as indented beneath it.
                        snapshotCollection.Add(new TagGUIConstruct("Workflow Properties", string.Empty, true));
                        foreach (PropertyInfo pi in pList)
                        {
                            if (workflowPropProps.Contains(pi.Name))
                            {
                                string PropertyValue = string.Empty;
                                if (package.WorkFlowProperties.Count > 0)
                                {
                                    // Values come from the first WorkFlowProperties entry. Without
                                    // one, the rows appear with empty values.
                                    PropertyValue = pi.GetValue(package.WorkFlowProperties[0], null).ToString();
                                }
                                snapshotCollection.Add(new TagGUIConstruct("   " + pi.Name, PropertyValue, null));
                            }
                        }
                        // The same task-property set as the task block, listed separately here
                        // because these rows are shown indented under their own heading.
                        List<string> taskPropProps = new List<string>()
                        {
                            "CanStopTask",
                            "ConcurrencyType",
                            "IsolationOverride",
                            "OnLogged",
                            "OnLogoff",
                            "OnLocked",
                            "UseLogonDefault",
                            "LogonUsername",
                            "LogonPassword",
                            "LogonDomain",
                            "RunAsElevated",
                            "TaskFailureAction",
                            "PriorityAction",
                            "MaxTaskInstances",
                            "PriorityWaitTimeOut",
                            "TaskExecutionSpeed"                            
                        };
                        // As in the task block, the instance only supplies the property list.
                        // Values are taken from package.TaskProperties[0] when present.
                        TaskPropertiesConstruct taskPropConstruct = new TaskPropertiesConstruct();
                        pList = new List<PropertyInfo>(taskPropConstruct.GetType().GetProperties()).OrderBy(pi => pi.Name);
                        snapshotCollection.Add(new TagGUIConstruct("Task Properties", string.Empty, true));
                        foreach (PropertyInfo pi in pList)
                        {
                            if (taskPropProps.Contains(pi.Name))
                            {
                                string PropertyValue = string.Empty;
                                if (package.TaskProperties.Count > 0)
                                {
                                    if (pi.Name.Equals("LogonUsername"))
                                    {
                                        // The logon user name is decrypted for display and the
                                        // password is masked, matching the task block.
                                        PropertyValue = StringManager.DecryptWithMostAdvanced(pi.GetValue(package.TaskProperties[0], null).ToString());
                                    }
                                    else if (pi.Name.Equals("LogonPassword"))
                                    {
                                        PropertyValue = R.EncryptedValue;
                                    }
                                     else
                                    {
                                        PropertyValue = pi.GetValue(package.TaskProperties[0], null).ToString();
                                    }
                                }
                                snapshotCollection.Add(new TagGUIConstruct("   " + pi.Name, PropertyValue, false));
                            }
                        }
                    }

                }));

            }
        }
        /// <summary>
        /// Starts a full reload unless one is already pending. The UI reset runs synchronously on
        /// the control's thread, so the lists are empty before the request is sent. The flag stays
        /// set until the revision-list handler runs, so repeated refreshes before then do nothing.
        /// </summary>
        private void RequestRevisions()
        {
            if (m_IsRefreshing == false)
            { 
                m_IsRefreshing = true;
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    snapshotInfoCollection.Clear();
                    ClearRightSideControls();
                    btnDelete.IsEnabled = false;
                    btnRestore.IsEnabled = false;
                    NoSelectionSettings();

                }));
                m_RestoreItemName = string.Empty;
                // Subscribes before requesting, so the reply for the current construct's ID is
                // always handled. The handler detaches itself.
                m_OperationManager.SnapshotsInfoReceived += new EventHandler(OperationManager_SnapshotsInfoReceived);
                m_OperationManager.RequestSnapshotInfos(m_OperationManager.CurrentConstructInfo.ID);
            }
        }
        /// <summary>
        /// Runs once after a restore or delete completes. A pending restore renames the current
        /// construct info to the restored revision's construct name, and both cases then reload the
        /// list.
        /// </summary>
        private void OperationManager_DeleteRestoreActionFinished(object sender, EventArgs e)
        {
            m_OperationManager.DeleteRestoreActionFinished -= new EventHandler(OperationManager_DeleteRestoreActionFinished);
            if (!string.IsNullOrEmpty(m_RestoreItemName))//This was a restore and not a delete so we set the mainwindow name to the restored construct.
            {
                m_OperationManager.CurrentConstructInfo.Name = m_RestoreItemName;
            }
            RequestRevisions();
        }
        #endregion
        #region Control Events
        /// <summary>
        /// Resets the right side and both action buttons, then sets them up by selection count:
        /// zero, one (snapshot), two (diff) or more (delete only). The menu items mirror the
        /// buttons afterwards, and refresh is offered only when nothing is selected.
        /// </summary>
        private void listVersions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.rectComment.Visibility = Visibility.Visible;
            this.messageComment.Visibility = Visibility.Visible;
            ClearRightSideControls();
            btnDelete.IsEnabled = false;
            btnRestore.IsEnabled = false;
            this.messageComment.Text = R.VersionsUCCommentTabMessage;

            if (listVersions.SelectedItems.Count == 0)//No Selections
            {
                NoSelectionSettings();
            }
            else if (listVersions.SelectedItems.Count == 1)
            {
                // Passes whether the number of selected rows changed, so a row-to-row move keeps
                // the tab the user was on.
                OneSelectedSettings(e.AddedItems.Count != e.RemovedItems.Count);
            }
            else if (listVersions.SelectedItems.Count == 2)
            {
                TwoSelectedSettings();
            }
            else if (listVersions.SelectedItems.Count > 2)
            {
                MultipleSelectedSettings();
            }
            btnMenuRestore.IsEnabled = btnRestore.IsEnabled;
            btnMenuDelete.IsEnabled = btnDelete.IsEnabled;
            btnMenuRefresh.IsEnabled = listVersions.SelectedItems.Count == 0 ? true : false;
        }
        /// <summary>
        /// Restores the single selected revision by sending the last loaded snapshot. The live
        /// revision, compared by ID here, cannot be restored and gets an error box instead. The
        /// name is stored first so the finished handler knows it was a restore.
        /// </summary>
        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            if (listVersions.SelectedItems.Count == 1)
            {
                SnapshotInfoConstruct info = (SnapshotInfoConstruct)listVersions.SelectedItem;
                if (info.ID != this.CurrentConstructInfo.ID)
                {
                    m_RestoreItemName = info.ConstructName;
                    m_OperationManager.DeleteRestoreActionFinished += new EventHandler(OperationManager_DeleteRestoreActionFinished);
                    m_OperationManager.RestoreSnapshot(this.m_snapshot);
                }
                else
                {
                    string msg = R.ErrorDeleteRestoreCurrentSnapShotTitle;
                    string cap = R.ErrorDeleteRestoreCurrentSnapShotTitle;
                    MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Error);
                }   
            } 
        }
        /// <summary>
        /// Deletes every selected revision after a Yes/No confirmation, sending their IDs together
        /// with the ConstructID taken from the last entry in the loop. If the live entry is among
        /// the selected objects, an error box is shown and nothing is deleted.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (listVersions.SelectedItems.Count > 0)
            {
                if (!listVersions.SelectedItems.Contains(this.CurrentConstructInfo))
                {
                    string constructID = string.Empty;
                    System.Collections.Generic.List<string> lstSnapshots = new System.Collections.Generic.List<string>();
                    foreach (SnapshotInfoConstruct info in listVersions.SelectedItems)
                    {
                        lstSnapshots.Add(info.ID);
                        constructID = info.ConstructID;
                    }
    
                    string cap = R.PropertiesVersionsTitle;
                    string msg = R.VersionsUCRevisonsDeletePermanently + Environment.NewLine + R.CommonAreYouSure;
                    // The Windows Forms MessageBox is used for this confirmation, and only a Yes
                    // answer sends the delete request.
                    var result = System.Windows.Forms.MessageBox.Show(msg, cap, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        m_OperationManager.DeleteRestoreActionFinished += new EventHandler(OperationManager_DeleteRestoreActionFinished);
                        m_OperationManager.DeleteSnapshot(lstSnapshots, constructID);
                    }
                }
                else
                {//can't delete current except thru the construct's delete
                    string msg = R.ErrorDeleteCurrentSnapShot;
                    string cap = R.ErrorDeleteRestoreCurrentSnapShotTitle;
                    MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        /// <summary>
        /// Discards an edit by restoring the stored comment of the selected entry. For the live
        /// revision, matched by ID, the box is emptied instead. Edit mode is then left in every
        /// case.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (listVersions.SelectedItems.Count == 1)
            {
                if (((SnapshotInfoConstruct)listVersions.SelectedItem).ID == this.CurrentConstructInfo.ID)
                {
                    txtCommentsDup.Text = string.Empty;
                }
                else
                {
                    txtCommentsDup.Text = ((SnapshotInfoConstruct)listVersions.SelectedItem).Comments;
                }
            }
            ExitCommentEditMode();

        }
        /// <summary>
        /// Writes the edited text into the selected entry and sends it to the operation manager,
        /// except for the live revision, which gets an error box and an emptied comment. Afterwards
        /// it leaves edit mode and reloads through BindData.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (listVersions.SelectedItems.Count == 1)
            {
                SnapshotInfoConstruct info = (SnapshotInfoConstruct)listVersions.SelectedItem;
                if (info.ID != this.CurrentConstructInfo.ID)
                {
                    // The entry is updated before the request, so the list shows the new comment
                    // right away and the same value is sent.
                    info.Comments = txtCommentsDup.Text;
                    m_OperationManager.SnapshotUpdateReceived += OperationManager_SnapshotUpdateReceived;
                    m_OperationManager.UpdateRevision(info.ID, info.Comments, info.ConstructID);
                }
                else
                {//can't edit comments on current snapshot
                    txtCommentsDup.Text = string.Empty;
                    string msg = R.NotableToaddComments;
                    string cap = R.ErrorDeleteRestoreCurrentSnapShotTitle;
                    MessageBox.Show(msg, cap, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            ExitCommentEditMode();
            BindData();
        }
        /// <summary>
        /// Any mouse-down on the comment box switches it to edit mode. EnterCommentEditMode ignores
        /// the call when already editing.
        /// </summary>
        private void txtCommentsDup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            EnterCommentEditMode();
        }
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            BindData();
        }
        /// <summary>
        /// F5 reloads the revisions. Key repeats are ignored, so holding the key starts one reload,
        /// and m_IsRefreshing blocks any overlap.
        /// </summary>
        private void Versions_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                if (!e.IsRepeat)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            BindData();
                        }));
                }
            }
        }
        /// <summary>
        /// Walks up the visual tree from the clicked element looking for a ListViewItem. A click on
        /// empty space finds none and clears the selection, which raises SelectionChanged and
        /// applies the no-selection state.
        /// </summary>
        private void listVersions_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = (ListViewItem)Helpers.GetParentDependencyObjectFromVisualTree((DependencyObject)e.OriginalSource, typeof(ListViewItem));
            if (item == null)
            {
                listVersions.SelectedItems.Clear();
            }
        }
        #endregion
    }
}

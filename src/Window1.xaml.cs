using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// The console's main window: creates the one OperationManager, connects and logs in, shows the
    /// repository tree and opens an object's property list.
    /// </summary>
    public partial class Window1 : Window
    {
        private readonly OperationManager m_OperationManager = new OperationManager();

        public Window1()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Connect();
        }

        /// <summary>
        /// Asks for the server, then for the user until the server accepts the log-in, and shows
        /// the repository; cancelling either dialog leaves the window as it was.
        /// </summary>
        private void Connect()
        {
            ConnectionUC connection = new ConnectionUC { DefaultConnection = m_OperationManager.CurrentConnection?.HostName };
            connection.RememberedHosts.AddRange(m_OperationManager.RememberedHosts.Cast<string>().Union(m_OperationManager.DefaultConnections.Cast<string>()));
            if (!ShowDialog(connection, R.ConnectTitle))
            {
                return;
            }

            if (!m_OperationManager.Connect(connection.SelectedConnection))
            {
                MessageBox.Show(this, string.Format(R.ConnectFailedMessage, connection.SelectedConnection), R.ConnectTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            AuthenticationUC authentication = new AuthenticationUC { Username = m_OperationManager.ActiveUser?.Username };
            while (true)
            {
                if (!ShowDialog(authentication, R.AuthenticationTitle))
                {
                    return;
                }

                authentication.UnbindData();
                if (m_OperationManager.Login(authentication.Username, authentication.Password, authentication.RememberConnection))
                {
                    break;
                }

                authentication.ShowErrorMessage(R.AuthenticationUCErrorLogin);
            }

            FillTree();
            mnuDefaults.IsEnabled = true;
        }

        private bool ShowDialog(UCBase dialog, string title)
        {
            // A dialog shown again is taken out of the window it was shown in before.
            (dialog.Parent as Panel)?.Children.Remove(dialog);
            PresentationWindow window = new PresentationWindow(dialog) { Title = title, Owner = this, SizeToContent = SizeToContent.WidthAndHeight };
            return window.ShowDialog() == true;
        }

        /// <summary>
        /// Builds the tree from TreeContents: each object under the one its ParentID names, and
        /// those whose parent is not listed at the top.
        /// </summary>
        private void FillTree()
        {
            List<AutomationObjectInfoConstruct> contents = m_OperationManager.TreeContents.ToList();
            ILookup<string, AutomationObjectInfoConstruct> children = contents.ToLookup(info => info.ParentID ?? string.Empty);
            HashSet<string> ids = new HashSet<string>(contents.Select(info => info.ID));

            treeRepository.Items.Clear();
            foreach (AutomationObjectInfoConstruct info in contents.Where(info => !ids.Contains(info.ParentID ?? string.Empty)))
            {
                treeRepository.Items.Add(CreateNode(info, children));
            }
        }

        private static TreeViewItem CreateNode(AutomationObjectInfoConstruct info, ILookup<string, AutomationObjectInfoConstruct> children)
        {
            TreeViewItem node = new TreeViewItem { Header = info.Name, Tag = info };
            foreach (AutomationObjectInfoConstruct child in children[info.ID].OrderBy(child => child.Name))
            {
                node.Items.Add(CreateNode(child, children));
            }
            return node;
        }

        private void OpenSelectedNode()
        {
            TreeViewItem node = treeRepository.SelectedItem as TreeViewItem;
            if (node != null)
            {
                m_OperationManager.ShowPropertyListPanel((AutomationObjectInfoConstruct)node.Tag);
            }
        }

        private void treeRepository_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the scroll bar or on empty space opens nothing.
            if (e.OriginalSource is DependencyObject source && ItemsControl.ContainerFromElement(treeRepository, source) != null)
            {
                OpenSelectedNode();
                e.Handled = true;
            }
        }

        private void treeRepository_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OpenSelectedNode();
                e.Handled = true;
            }
        }

        private void mnuConnect_Click(object sender, RoutedEventArgs e)
        {
            Connect();
        }

        private void mnuExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void mnuDefaults_Click(object sender, RoutedEventArgs e)
        {
            m_OperationManager.ShowPropertyListPanel(new AutomationObjectInfoConstruct { ID = "{F910794D-0969-409d-9096-BB9A5BF3D5FE}", Type = ConstructType.Default, Name = R.MainWindowDefaultsTitle });
        }

        private void mnuPreferences_Click(object sender, RoutedEventArgs e)
        {
            m_OperationManager.ShowPreferencesPanel();
        }
    }
}

// Stand-in for the Windows "Data Link Properties" dialog that MSDASC shows: a small WPF dialog,
// built in code, that edits the provider, server, database, user and password of an OLE DB
// connection string. Other keys in the string are kept.
using System;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MSDASC
{
    internal class DataLinkDialog : Window
    {
        private const string ProviderKey = "Provider";
        private const string ServerKey = "Data Source";
        private const string DatabaseKey = "Initial Catalog";
        private const string UserKey = "User ID";
        private const string PasswordKey = "Password";

        private static readonly string[] EditedKeys = { ProviderKey, ServerKey, DatabaseKey, UserKey, PasswordKey };

        /// <summary>
        /// A fixed list; the Windows dialog instead lists the OLE DB providers installed on the
        /// machine.
        /// </summary>
        private static readonly string[] KnownProviders =
        {
            "MSOLEDBSQL",
            "SQLOLEDB",
            "OraOLEDB.Oracle",
            "MSDASQL",
            "Microsoft.ACE.OLEDB.12.0",
        };

        private readonly DbConnectionStringBuilder m_Builder;
        private readonly ComboBox m_Provider = new ComboBox() { IsEditable = true };
        private readonly TextBox m_Server = new TextBox();
        private readonly TextBox m_Database = new TextBox();
        private readonly TextBox m_User = new TextBox();
        private readonly PasswordBox m_Password = new PasswordBox();

        /// <summary>
        /// Shows the values of the builder, the connection string to edit.
        /// </summary>
        public DataLinkDialog(DbConnectionStringBuilder builder)
        {
            m_Builder = builder;

            Title = "Data Link Properties";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;

            foreach (string provider in KnownProviders)
                m_Provider.Items.Add(provider);

            m_Provider.Text = Read(ProviderKey);
            m_Server.Text = Read(ServerKey);
            m_Database.Text = Read(DatabaseKey);
            m_User.Text = Read(UserKey);
            m_Password.Password = Read(PasswordKey);

            Grid grid = new Grid() { Margin = new Thickness(10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(260) });

            AddRow(grid, "Provider:", m_Provider);
            AddRow(grid, "Server name:", m_Server);
            AddRow(grid, "Database:", m_Database);
            AddRow(grid, "User name:", m_User);
            AddRow(grid, "Password:", m_Password);

            // Only OK and Cancel are offered; the Windows dialog also has a Test Connection
            // button.
            Button ok = new Button() { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 6, 0) };
            ok.Click += OK_Click;
            Button cancel = new Button() { Content = "Cancel", IsCancel = true, MinWidth = 75 };

            StackPanel buttons = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 8, 0, 0)
            };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            Grid.SetRow(buttons, grid.RowDefinitions.Count - 1);
            Grid.SetColumnSpan(buttons, 2);
            grid.Children.Add(buttons);

            Content = grid;
            Loaded += (sender, e) => m_Provider.Focus();
        }

        private static void AddRow(Grid grid, string label, Control editor)
        {
            int row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            Label caption = new Label() { Content = label, Target = editor, VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(caption, row);
            grid.Children.Add(caption);

            editor.Margin = new Thickness(0, 2, 0, 2);
            editor.VerticalContentAlignment = VerticalAlignment.Center;
            Grid.SetRow(editor, row);
            Grid.SetColumn(editor, 1);
            grid.Children.Add(editor);
        }

        /// <summary>
        /// The connection string the user confirmed with OK.
        /// </summary>
        public string ConnectionString { get; private set; }

        private static void Add(DbConnectionStringBuilder builder, string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
                builder[key] = value;
        }

        private string Read(string key)
        {
            object value;
            return m_Builder.TryGetValue(key, out value) && value != null ? value.ToString() : string.Empty;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(m_Provider.Text))
            {
                MessageBox.Show(this, "Select or type an OLE DB provider.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                m_Provider.Focus();
                return;
            }

            // The five keys come first, in the usual order and spelling; an empty field leaves its
            // key out. A password is kept as typed, spaces included.
            DbConnectionStringBuilder result = new DbConnectionStringBuilder();
            Add(result, ProviderKey, m_Provider.Text.Trim());
            Add(result, ServerKey, m_Server.Text.Trim());
            Add(result, DatabaseKey, m_Database.Text.Trim());
            Add(result, UserKey, m_User.Text.Trim());
            Add(result, PasswordKey, m_Password.Password);

            foreach (string key in m_Builder.Keys)
            {
                if (!EditedKeys.Any(edited => string.Equals(edited, key, StringComparison.OrdinalIgnoreCase)))
                    result[key] = m_Builder[key];
            }

            ConnectionString = result.ConnectionString;
            DialogResult = true;
        }
    }
}

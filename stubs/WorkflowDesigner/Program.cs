// Stand-in for the workflow designer, the separate program in which a workflow is designed. The
// console starts it on a workflow's Edit with /workflow:, /name: and /host: options and does not
// wait for it. This stand-in only shows a window naming the workflow it was started on, with a
// Close button; it reads and writes nothing else.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.WorkflowDesigner
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // Each option is /name:value; the value may itself hold colons.
            Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                int colon = arg.IndexOf(':');
                if (arg.StartsWith("/") && colon > 1)
                {
                    options[arg.Substring(1, colon - 1)] = arg.Substring(colon + 1);
                }
            }
            if (!options.ContainsKey("workflow"))
            {
                Console.Error.WriteLine("Usage: BelveNex.WorkflowDesigner /workflow:<ID> [/name:<name>] [/host:<host>]");
                return 1;
            }

            string name, host;
            options.TryGetValue("name", out name);
            options.TryGetValue("host", out host);
            TextBlock text = new TextBlock()
            {
                Text = String.Format("Workflow: {0}\nID: {1}\nHost: {2}", name, options["workflow"], host),
                TextWrapping = TextWrapping.Wrap
            };

            Window window = new Window()
            {
                Title = "Workflow Designer",
                Width = 480,
                Height = 240,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            Button close = new Button()
            {
                // A dialog's cancel button closes it.
                Content = "Close",
                IsCancel = true,
                MinWidth = 75,
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 8, 0, 0)
            };

            DockPanel panel = new DockPanel() { Margin = new Thickness(10) };
            DockPanel.SetDock(close, Dock.Bottom);
            panel.Children.Add(close);
            panel.Children.Add(text);
            window.Content = panel;

            window.ShowDialog();
            return 0;
        }
    }
}

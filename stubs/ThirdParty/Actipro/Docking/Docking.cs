// Stand-in for Actipro Docking (ActiproSoftware.Windows.Controls.Docking): a DockSite whose
// SplitContainer lays its panes side by side with splitters between them; a ToolWindowContainer
// shows its open ToolWindows as tabs and hides itself when none is open; a Workspace holds the
// main content.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class DockSite : ContentControl
    {
        /// <summary>
        /// The tool windows of the site's containers, in the order they are laid out.
        /// </summary>
        public ReadOnlyCollection<ToolWindow> ToolWindows
        {
            get
            {
                List<ToolWindow> windows = new List<ToolWindow>();
                Collect(Content, windows);
                return windows.AsReadOnly();
            }
        }

        private static void Collect(object element, List<ToolWindow> windows)
        {
            SplitContainer split = element as SplitContainer;
            if (split != null)
            {
                foreach (object pane in split.Children)
                    Collect(pane, windows);
            }

            ToolWindowContainer container = element as ToolWindowContainer;
            if (container != null)
                windows.AddRange(container.Items.OfType<ToolWindow>());
        }
    }

    /// <summary>
    /// Lays its children out left to right, each pane at its own width and a Workspace in the room
    /// left, with a splitter between two panes. A collapsed pane takes no room.
    /// </summary>
    public class SplitContainer : Grid
    {
        private const double SplitterWidth = 5;
        private const double PaneWidth = 200;

        private readonly Dictionary<ColumnDefinition, GridLength> m_HiddenWidths = new Dictionary<ColumnDefinition, GridLength>();

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            UIElement[] panes = Children.Cast<UIElement>().ToArray();
            Children.Clear();
            ColumnDefinitions.Clear();

            for (int i = 0; i < panes.Length; i++)
            {
                UIElement pane = panes[i];
                if (i > 0)
                {
                    GridSplitter splitter = new GridSplitter()
                    {
                        Width = SplitterWidth,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext,
                    };
                    ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
                    SetColumn(splitter, ColumnDefinitions.Count - 1);
                    Children.Add(splitter);
                }

                ColumnDefinition column = new ColumnDefinition()
                {
                    Width = pane is Workspace ? new GridLength(1, GridUnitType.Star) : new GridLength(PaneWidth)
                };
                ColumnDefinitions.Add(column);
                SetColumn(pane, ColumnDefinitions.Count - 1);
                Children.Add(pane);

                DependencyPropertyDescriptor.FromProperty(VisibilityProperty, typeof(UIElement))
                    .AddValueChanged(pane, (sender, args) => UpdateColumns());
            }

            UpdateColumns();
        }

        /// <summary>
        /// Gives a collapsed pane no room, and shows a splitter only between two shown panes. A
        /// pane shown again gets back the width it had.
        /// </summary>
        private void UpdateColumns()
        {
            // The children alternate: pane, splitter, pane, ...
            List<UIElement> children = Children.Cast<UIElement>().ToList();
            for (int i = 0; i < children.Count; i++)
            {
                UIElement child = children[i];
                if (child is GridSplitter)
                {
                    bool between = children[i - 1].Visibility != Visibility.Collapsed
                        && children[i + 1].Visibility != Visibility.Collapsed;
                    child.Visibility = between ? Visibility.Visible : Visibility.Collapsed;
                    continue;
                }

                ColumnDefinition column = ColumnDefinitions[GetColumn(child)];
                bool shown = child.Visibility != Visibility.Collapsed;
                GridLength width;
                if (!shown && column.Width.IsAbsolute)
                {
                    m_HiddenWidths[column] = column.Width;
                    column.Width = GridLength.Auto;
                }
                else if (shown && m_HiddenWidths.TryGetValue(column, out width))
                {
                    column.Width = width;
                    m_HiddenWidths.Remove(column);
                }
            }
        }
    }

    /// <summary>
    /// Shows its open tool windows as tabs; collapsed while none is open.
    /// </summary>
    public class ToolWindowContainer : TabControl
    {
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            UpdateVisibility();
        }

        internal void UpdateVisibility()
        {
            Visibility = Items.OfType<ToolWindow>().Any(w => w.IsOpen) ? Visibility.Visible : Visibility.Collapsed;

            ToolWindow selected = SelectedItem as ToolWindow;
            if (selected == null || !selected.IsOpen)
                SelectedItem = Items.OfType<ToolWindow>().FirstOrDefault(w => w.IsOpen);
        }
    }

    /// <summary>
    /// A tab of a ToolWindowContainer that the user or the code opens and closes.
    /// </summary>
    public class ToolWindow : TabItem
    {
        public string Title
        {
            get { return Header as string; }
            set { Header = value; }
        }

        /// <summary>
        /// Whether the window shows in its container.
        /// </summary>
        internal bool IsOpen
        {
            get { return Visibility != Visibility.Collapsed; }
        }

        public void Open()
        {
            Visibility = Visibility.Visible;
            IsSelected = true;
            UpdateContainer();
        }

        public void Close()
        {
            Visibility = Visibility.Collapsed;
            IsSelected = false;
            UpdateContainer();
        }

        private void UpdateContainer()
        {
            ToolWindowContainer container = ItemsControl.ItemsControlFromItemContainer(this) as ToolWindowContainer;
            if (container != null)
                container.UpdateVisibility();
        }
    }

    /// <summary>
    /// The main content of a dock site.
    /// </summary>
    public class Workspace : ContentControl
    {
    }
}

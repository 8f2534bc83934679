/*
 * Hosts a dashboard canvas of widgets that can be fed live data and rearranged in an edit mode.
 * Incoming metric or execution-event objects go to BindData, which passes each value to the
 * visible widgets whose type and server source match. StartEdit snapshots every widget, restores
 * the saved docking layout and opens the first tool window, where a tree of widget types can be
 * dragged onto the canvas. EndEdit saves that layout and closes the window again. RevertChanges
 * rebuilds the canvas from the snapshot taken by the last StartEdit, so StartEdit must run first,
 * and IsCanvasDirty records edits made in between.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using BelveNex.Constructs.v11;
using BelveNex.Resources.SMC.GUI;
using BelveNex.SMC.GUI.Constructs;
using BelveNex.SMC.GUI.Utilities;
using ActiproSoftware.Windows.Controls.Docking.Serialization;

namespace BelveNex.SMC.GUI.Dashboard
{
    /// <summary>
    /// Interaction logic for DashboardCanvasUC.xaml
    /// </summary>
    public partial class DashboardCanvasUC : UserControl
    {
        #region Dependency Properties

        public static DependencyProperty IsViewDeletableProperty = DependencyProperty.Register("IsViewDeletable", typeof(bool), typeof(DashboardCanvasUC), new FrameworkPropertyMetadata(true));
        public bool IsViewDeletable
        {
            get { return (bool)GetValue(IsViewDeletableProperty); }
            set { SetValue(IsViewDeletableProperty, value); }
        }


        /// <summary>
        /// Has a private setter, so only StartEdit and EndEdit change it; the mouse handlers check
        /// it, so context-menu targeting and dirty marking happen only while editing.
        /// </summary>
        public static DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(DashboardCanvasUC), new FrameworkPropertyMetadata(false));
        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            private set { SetValue(IsInEditModeProperty, value); }
        }

        /// <summary>
        /// Set to true by drops, context-menu reordering and left presses on the dock panel during
        /// edit mode; cleared by StartEdit, EndEdit and SetCanvasClean, so callers can ask whether
        /// anything changed in the current edit session.
        /// </summary>
        public bool IsCanvasDirty { get; private set; }

        public DragCanvas ViewCanvas { get { return dragCanvas; } }

        # endregion

        /// <summary>
        /// Serialized docking layout bytes, written by SaveToolWindowLayout in EndEdit and read
        /// back by RestoreToolWindowLayout in StartEdit; null means there is no layout to restore.
        /// </summary>
        public byte[] ToolWindowLayout { get; set; }

        /// <summary>
        /// Last pointer position over the canvas, recorded by dragCanvas_DragOver while a valid
        /// widget type is dragged; dragCanvas_Drop places the new widget here, since the drop
        /// handler does not read the position itself.
        /// </summary>
        private Point m_MouseDropPosition = new Point(0, 0);
        /// <summary>
        /// Widget picked by a right-click in edit mode; the bring-to-front and send-to-back menu
        /// items act on it.
        /// </summary>
        private UIElement elementForContextMenu;
        /// <summary>
        /// Copy of the canvas taken by StoreState when editing starts; RevertChanges rebuilds the
        /// canvas from it.
        /// </summary>
        private DashboardViewConstruct m_EditModeSnapShot;
        /// <summary>
        /// True while DoDragDrop is running from the tree, so further mouse-move events during that
        /// drag do not start a second one.
        /// </summary>
        private bool m_DragNDrop = false;


        public DashboardCanvasUC()
        {
            InitializeComponent();

            UCScrollViewer.ScrollToHome();
            IsCanvasDirty = false;

            // One-shot timer, because Timer_Tick stops it on its first tick. The interval is 10000
            // ticks of 100 ns each, which is 1 ms, so the tick runs soon after construction.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(10000);
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;
            timer.Stop();
            timer = null;

            // Closes the first tool window, so the canvas starts out of edit mode with that window
            // hidden until StartEdit opens it. The count check skips this when the dock site has
            // no tool windows.
            if (DockingControl.ToolWindows.Count > 0)
            {
                DockingControl.ToolWindows[0].Close();
            }
        }

        /// <summary>
        /// Fills the tree of draggable widget types under a Counters node and a Lists node. Each
        /// header is the enum name with underscores turned into spaces, so Server_CPU_Usage becomes
        /// "Server CPU Usage". dragCanvas_DragOver and dragCanvas_Drop turn the spaces back into
        /// underscores to parse the name, so the two mappings must stay in step.
        /// </summary>
        private void LoadAllGadgetTypes()
        {
            TreeViewItem counters = new TreeViewItem() { Header = "Counters" };
            TreeViewItem lists = new TreeViewItem() { Header = "Lists" };

            foreach (DashboardItemType itemType in Enum.GetValues(typeof(DashboardItemType)))
            {
                TreeViewItem nodeItem = new TreeViewItem() { Header = itemType.ToString().Replace("_", " ") };

                // An enum value matched by no case, such as Unknown, gets a node that is never
                // added, so it cannot be dragged.
                switch (itemType)
                {
                    case DashboardItemType.Server_CPU_Usage:
                    case DashboardItemType.Connected_Agents:
                    case DashboardItemType.Server_Handles:
                    case DashboardItemType.Lifetime_Workflows:
                    case DashboardItemType.Peak_Workflows:
                    case DashboardItemType.Server_Private_Memory:
                    case DashboardItemType.Queued_Workflows:
                    case DashboardItemType.Server_Threads:
                    case DashboardItemType.Running_Workflows:
                    case DashboardItemType.Server_Workingset_Memory:
                         counters.Items.Add(nodeItem);
                        break;
                    case DashboardItemType.Recent_Tasks:
                    case DashboardItemType.Recent_Workflows:
                        lists.Items.Add(nodeItem);
                        break;
                }
            }

            counters.IsExpanded = true;
            lists.IsExpanded = true;

            treeControls.Items.Add(counters);
            treeControls.Items.Add(lists);
        }

        /// <summary>
        /// Passes one pushed update to the widgets on the canvas. A MetricsDataConstruct feeds one
        /// field to each counter widget, and an ExecutionEventItemGUIConstruct feeds the
        /// recent-task and recent-workflow lists. Null and any other type change nothing, and
        /// hidden children are skipped.
        /// </summary>
        public void BindData(object ReportMetric)
        {
            if (ReportMetric == null)
                return;

            MetricsDataConstruct metric = ReportMetric as MetricsDataConstruct;
            if (metric != null)
            {
                for (int index = 0; index < dragCanvas.Children.Count; index++)
                {
                    if (dragCanvas.Children[index].Visibility == Visibility.Visible)
                    {
                        DashboardUCBase item = dragCanvas.Children[index] as DashboardUCBase;

                        // Server-level counters (CPU, handles, memory, threads) bind only when the
                        // widget's ServerType matches the metric's source, so an Execution widget
                        // ignores management-server metrics. Workflow and agent counters bind
                        // whatever the widget's ServerType is, but only from execution-server
                        // metrics.
                        switch (item.DashboardItemType)
                        {
                            case DashboardItemType.Server_CPU_Usage:
                                if (item.ServerType == ServerType.Execution && metric.MetricsSource == MetricsSource.ExecutionServer)
                                {
                                    item.BindData(metric.ProcessorPercentage);
                                }
                                else if (item.ServerType == ServerType.Management && metric.MetricsSource == MetricsSource.ManagementServer)
                                {
                                    item.BindData(metric.ProcessorPercentage);
                                }
                                break;

                            case DashboardItemType.Connected_Agents:
                                if (metric.MetricsSource == MetricsSource.ExecutionServer)
                                {
                                    item.BindData(metric.ConnectedAgentsCount);
                                }
                                break;

                            case DashboardItemType.Server_Handles:
                                if (item.ServerType == ServerType.Execution && metric.MetricsSource == MetricsSource.ExecutionServer)
                                {
                                    item.BindData(metric.HandleCount);
                                }
                                else if (item.ServerType == ServerType.Management && metric.MetricsSource == MetricsSource.ManagementServer)
                                {
                                    item.BindData(metric.HandleCount);
                                }
                                break;

                            case DashboardItemType.Lifetime_Workflows:
                                if (metric.MetricsSource == MetricsSource.ExecutionServer)
                                {
                                    item.BindData(metric.LifetimeWorkflowInstanceCount);
                                }
                                break;

                            case DashboardItemType.Peak_Workflows:
                                if (metric.MetricsSource == MetricsSource.ExecutionServer)
                                {
                                    item.BindData(metric.PeakWorkflowInstanceCount);
                                }
                                break;

                            case DashboardItemType.Server_Private_Memory:
                                if (item.ServerType == ServerType.Execution && metric.MetricsSource == MetricsSource.ExecutionServer)
                                {
                                    item.BindData(metric.PrivateMemory);
                                }
                                else if (item.ServerType == ServerType.Management && metric.MetricsSource == MetricsSource.ManagementServer)
                                {
                                    item.BindData(metric.PrivateMemory);
                                }
                                break;

                            case DashboardItemType.Queued_Workflows:
                                if (metric.MetricsSource == MetricsSource.ExecutionServer)
                                {
                                    item.BindData(metric.QueuedWorkflowInstanceCount);
                                }
                                break;

                            case DashboardItemType.Server_Threads:
                                if (item.ServerType == ServerType.Execution && metric.MetricsSource == MetricsSource.ExecutionServer)
                                {
                                    item.BindData(metric.ThreadCount);
                                }
                                else if (item.ServerType == ServerType.Management && metric.MetricsSource == MetricsSource.ManagementServer)
                                {
                                    item.BindData(metric.ThreadCount);
                                }
                                break;

                            case DashboardItemType.Running_Workflows:
                                if (metric.MetricsSource == MetricsSource.ExecutionServer)
                                {
                                    item.BindData(metric.WorkflowInstanceCount);
                                }
                                break;

                            case DashboardItemType.Server_Workingset_Memory:
                                if (item.ServerType == ServerType.Execution && metric.MetricsSource == MetricsSource.ExecutionServer)
                                {
                                    item.BindData(metric.WorkingSet);
                                }
                                else if (item.ServerType == ServerType.Management && metric.MetricsSource == MetricsSource.ManagementServer)
                                {
                                    item.BindData(metric.WorkingSet);
                                }
                                break;
                        }
                    }
                }
            }
            else
            {
                ExecutionEventItemGUIConstruct executionEvent = ReportMetric as ExecutionEventItemGUIConstruct;
                if (executionEvent != null)
                {
                    for (int index = 0; index < dragCanvas.Children.Count; index++)
                    {
                        if (dragCanvas.Children[index].Visibility == Visibility.Visible)
                        {
                            DashboardUCBase item = dragCanvas.Children[index] as DashboardUCBase;
                            // The event's construct type picks the list: Task events go to
                            // Recent_Tasks widgets and Workflow events go to Recent_Workflows
                            // widgets, while other types reach neither.
                            switch (item.DashboardItemType)
                            {
                                case DashboardItemType.Recent_Tasks:
                                    if (executionEvent.Type == ConstructType.Task)
                                    {
                                        item.BindData(executionEvent);
                                    }
                                    break;

                                case DashboardItemType.Recent_Workflows:
                                    if (executionEvent.Type == ConstructType.Workflow)
                                    {
                                        item.BindData(executionEvent);
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the current canvas children and recreates each widget from the snapshot, with
        /// its size, settings, four canvas offsets and z-order. It reads m_EditModeSnapShot, which
        /// only StoreState sets, so StartEdit must have been called first. It does not leave edit
        /// mode or clear IsCanvasDirty. It returns the snapshot object itself, not a copy.
        /// </summary>
        public DashboardViewConstruct RevertChanges()
        {
            ViewCanvas.Children.Clear();

            for (int index = 0; index < m_EditModeSnapShot.DashboardViewItems.Count; index++)
            {
                DashboardUCBase control = CreateWidget(m_EditModeSnapShot.DashboardViewItems[index].Type);
                control.ExpandingControlWidth = m_EditModeSnapShot.DashboardViewItems[index].Width;
                control.ExpandingControlHeight = m_EditModeSnapShot.DashboardViewItems[index].Height;
                // A copy, so the widget's later changes leave the snapshot as it was.
                control.ApplySettings(DashboardItemSettings.Duplicate(m_EditModeSnapShot.DashboardViewItems[index].Settings));

                ViewCanvas.Children.Add(control);
                Canvas.SetTop(control, m_EditModeSnapShot.DashboardViewItems[index].Top);
                Canvas.SetLeft(control, m_EditModeSnapShot.DashboardViewItems[index].Left);
                // Right and Bottom are restored too, so an offset captured as unset (NaN) stays
                // unset.
                Canvas.SetRight(control, m_EditModeSnapShot.DashboardViewItems[index].Right);
                Canvas.SetBottom(control, m_EditModeSnapShot.DashboardViewItems[index].Bottom);
                Panel.SetZIndex(control, m_EditModeSnapShot.DashboardViewItems[index].ZIndex);
            }

            return m_EditModeSnapShot;
        }

        /// <summary>
        /// Enters edit mode. The snapshot is taken first so that RevertChanges can return to the
        /// canvas as it was before editing, and the widget tree is built only on the first call.
        /// The docking layout is restored before tool window 0 opens, so the window uses the layout
        /// last saved by EndEdit. Dragging and the canvas context menu are turned on last.
        /// </summary>
        public void StartEdit()
        {
            StoreState();

            if (treeControls.Items.Count == 0)
            {
                LoadAllGadgetTypes();
            }

            IsCanvasDirty = false;
            IsInEditMode = true;
            RestoreToolWindowLayout();
            DockingControl.ToolWindows[0].Open();

            dragCanvas.AllowDragging = true;
            // Assigned only for edit mode; EndEdit sets it back to null.
            dragCanvas.ContextMenu = this.FindResource("dragCanvasMenu") as ContextMenu;
            this.UpdateLayout();
        }

        /// <summary>
        /// Builds m_EditModeSnapShot from every canvas child: its type, its size, a duplicated
        /// settings object, the four attached Canvas offsets and the z-index. Each child is cast to
        /// DashboardUCBase, so the canvas must hold only widgets.
        /// </summary>
        private void StoreState()
        {
            List<DashboardItemConstruct> itemsSnapshot = new List<DashboardItemConstruct>();

            for (int index = 0; index < ViewCanvas.Children.Count; index++)
            {
                DashboardUCBase item = ViewCanvas.Children[index] as DashboardUCBase;
                DashboardItemConstruct itemSnapshot = new DashboardItemConstruct(item.DashboardItemType);
                itemSnapshot.Height = item.ExpandingControlHeight;
                itemSnapshot.Width = item.ExpandingControlWidth;
                // Duplicated so that changes to the live widget's settings during the session do
                // not reach the snapshot.
                itemSnapshot.Settings = DashboardItemSettings.Duplicate(item.Settings);

                itemSnapshot.Top = Canvas.GetTop(item);
                itemSnapshot.Left = Canvas.GetLeft(item);
                itemSnapshot.Right = Canvas.GetRight(item);
                itemSnapshot.Bottom = Canvas.GetBottom(item);
                itemSnapshot.ZIndex = Panel.GetZIndex(item);

                itemsSnapshot.Add(itemSnapshot);
            }

            m_EditModeSnapShot = new DashboardViewConstruct("SavedStateItem", itemsSnapshot);
        }

        /// <summary>
        /// Leaves edit mode. It saves the docking layout before closing tool window 0, so the
        /// window's layout is kept for the next StartEdit, then turns off dragging and removes the
        /// context menu.
        /// </summary>
        public void EndEdit()
        {
            IsCanvasDirty = false;
            IsInEditMode = false;
            SaveToolWindowLayout();
            DockingControl.ToolWindows[0].Close();

            dragCanvas.AllowDragging = false;
            dragCanvas.ContextMenu = null;
        }

        /// <summary>
        /// Lets a caller clear the dirty flag without leaving edit mode.
        /// </summary>
        public void SetCanvasClean()
        {
            IsCanvasDirty = false;
        }

        #region Private Methods

        /// <summary>
        /// Maps a widget type to a new instance of its control class. It returns null for a type
        /// without a case, such as Unknown, and dragCanvas_Drop checks for that null.
        /// </summary>
        public DashboardUCBase CreateWidget(DashboardItemType type)
        {
            DashboardUCBase control = null;

            switch (type)
            {
                case DashboardItemType.Server_CPU_Usage:
                    control = new ServerCpuUsageUC();
                    break;
                case DashboardItemType.Connected_Agents:
                    control = new ConnectedAgentCountUC();
                    break;
                case DashboardItemType.Server_Handles:
                    control = new HandleCountUC();
                    break;
                case DashboardItemType.Lifetime_Workflows:
                    control = new LifetimeWorkflowInstanceCountUC();
                    break;
                case DashboardItemType.Peak_Workflows:
                    control = new PeakWorkflowInstanceCountUC();
                    break;
                case DashboardItemType.Server_Private_Memory:
                    control = new PrivateMemoryUC();
                    break;
                case DashboardItemType.Queued_Workflows:
                    control = new QueuedWorkflowInstanceCountUC();
                    break;
                case DashboardItemType.Recent_Tasks:
                    control = new RecentTasksUC();
                    break;
                case DashboardItemType.Recent_Workflows:
                    control = new RecentWorkflowsUC();
                    break;
                case DashboardItemType.Server_Threads:
                    control = new ThreadCountUC();
                    break;
                case DashboardItemType.Running_Workflows:
                    control = new WorkflowInstanceCountUC();
                    break;
                case DashboardItemType.Server_Workingset_Memory:
                    control = new WorkingsetMemoryUC();
                    break;
            }

            return control;
        }

        /// <summary>
        /// Loads ToolWindowLayout into the dock site. With no saved bytes nothing happens, and if
        /// the bytes cannot be read the exception is swallowed and editing goes on.
        /// </summary>
        private void RestoreToolWindowLayout()
        {
            if (ToolWindowLayout != null)
            {
                MemoryStream ms = null;
                try
                {
                    ms = new MemoryStream(ToolWindowLayout);
                    DockSiteLayoutSerializer dls = new DockSiteLayoutSerializer();
                    dls.LoadFromStream(ms, DockingControl);
                }
                catch { }
                finally
                {
                    //release MemoryStream
                    ms.Close();
                }
            }
        }

        /// <summary>
        /// Serializes the dock site's layout into ToolWindowLayout. On any failure it sets the
        /// property to null, so the next RestoreToolWindowLayout skips restoring rather than
        /// loading old bytes.
        /// </summary>
        private void SaveToolWindowLayout()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                try
                {
                    DockSiteLayoutSerializer dls = new DockSiteLayoutSerializer();
                    dls.SaveToStream(ms, DockingControl);
                    ToolWindowLayout = ms.ToArray();
                }
                catch (Exception)
                {
                    ToolWindowLayout = null;
                }
            }
        }

        # endregion

        #region Events

        /// <summary>
        /// Applies a context-menu command to the widget picked at right-click, and does nothing if
        /// no widget has been picked. A menu item name other than the two matched changes nothing,
        /// yet the canvas is still marked dirty.
        /// </summary>
        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (elementForContextMenu == null)
                return;

            MenuItem selectedMenuItem = e.Source as MenuItem;
            switch (selectedMenuItem.Name)
            {
                case "menuItemBringToFront":
                    dragCanvas.BringToFront(elementForContextMenu);
                    break;

                case "menuItemSendToBack":
                    dragCanvas.SendToBack(elementForContextMenu);
                    break;
            }

            IsCanvasDirty = true;
        }

        /// <summary>
        /// Runs in the preview phase, before the context menu opens, so elementForContextMenu is
        /// already set when a menu item is clicked. A widget being dragged takes priority;
        /// otherwise the canvas child that contains the event source is used.
        /// </summary>
        private void dragCanvas_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsInEditMode)
            {
                if (dragCanvas.ElementBeingDragged != null)
                    elementForContextMenu = dragCanvas.ElementBeingDragged;
                else
                    elementForContextMenu = dragCanvas.FindCanvasChild(e.Source as DependencyObject);
            }
        }

        /// <summary>
        /// Any left press inside the dock panel during edit mode marks the canvas dirty, whether or
        /// not a widget is then moved or resized.
        /// </summary>
        private void DockPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsInEditMode)
            {
                IsCanvasDirty = true;
            }
        }

        /// <summary>
        /// Adds the dropped widget type at the position last recorded by dragCanvas_DragOver. It
        /// ignores data that is null, data that does not parse as an enum name once spaces become
        /// underscores, and types that have no widget class.
        /// </summary>
        private void dragCanvas_Drop(object sender, DragEventArgs e)
        {
            object data = e.Data.GetData(typeof(string));
            DashboardItemType type = DashboardItemType.Unknown;

            if (data != null)
            {
                try
                {
                    type = (DashboardItemType)Enum.Parse(typeof(DashboardItemType), data.ToString().Replace(" ", "_"));
                }
                catch
                {
                    return;
                }

                DashboardUCBase newItem = CreateWidget(type);

                if (newItem != null)
                {
                    dragCanvas.Children.Add(newItem);

                    //find the closest 5x5 resolution point
                    const double gridSpacing = 5.0;
                    double left = (((int)(m_MouseDropPosition.X + (gridSpacing / 2)) / gridSpacing) * gridSpacing);
                    double top = (((int)(m_MouseDropPosition.Y + (gridSpacing / 2)) / gridSpacing) * gridSpacing);

                    Canvas.SetLeft(newItem, left);
                    Canvas.SetTop(newItem, top);

                    IsCanvasDirty = true;
                }
            }
        }

        /// <summary>
        /// Accepts a drag only when its string data names a DashboardItemType, and records the
        /// pointer position for the drop. A category node such as "Counters" fails to parse, and
        /// null data throws at ToString inside the same try, so both end with DragDropEffects.None.
        /// </summary>
        private void dragCanvas_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                object data = e.Data.GetData(typeof(string));
                DashboardItemType type = DashboardItemType.Unknown;

                try
                {
                    type = (DashboardItemType)Enum.Parse(typeof(DashboardItemType), data.ToString().Replace(" ", "_"));

                    m_MouseDropPosition = e.GetPosition(dragCanvas);
                    e.Effects = DragDropEffects.Move;
                }
                catch
                {
                    e.Effects = DragDropEffects.None;
                }

                e.Handled = true;
            }
            catch (Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        /// <summary>
        /// Starts a drag when the left button is held over a tree node, using the node's Header
        /// string as the drag data that DragOver and Drop parse. DoDragDrop blocks until the drag
        /// ends, and m_DragNDrop stays true for that whole time. Dragging a category node also
        /// starts a drag, which DragOver then refuses.
        /// </summary>
        private void treeControls_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                UIElement element = e.MouseDevice.DirectlyOver as UIElement;
                TreeViewItem draggedItem = Helpers.GetParentDependencyObjectFromVisualTree(element, typeof(TreeViewItem)) as TreeViewItem;
                if (draggedItem != null && e.LeftButton == MouseButtonState.Pressed && !m_DragNDrop)
                {
                    m_DragNDrop = true;
                    DragDrop.DoDragDrop(draggedItem, draggedItem.Header, DragDropEffects.Move);
                    m_DragNDrop = false;
                }
            }
            catch (Exception ex)
            {
                BelveNex.Utilities.v11.ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
        }

        # endregion
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BelveNex.SMC.GUI.Constructs;

namespace BelveNex.SMC.GUI.Dashboard
{
    /// <summary>
    /// Shows the user's dashboard views, one DashboardCanvasUC each, fed once a second with the
    /// server's metrics and the execution events of the last month. Edit, Done and Revert edit the shown view's
    /// layout; the views are saved when an edit is done with changes and when the window closes.
    /// </summary>
    public partial class DashboardWindow : Window
    {
        private readonly OperationManager m_OperationManager;
        private readonly DashboardCollectionConstruct m_Views;
        private readonly DispatcherTimer m_Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        /// <summary>
        /// The tab whose canvas is being edited, or null.
        /// </summary>
        private TabItem m_EditedTab;

        /// <summary>
        /// The execution events this window has fetched that ended within the widest scope of a
        /// recent list, a month, oldest first.
        /// </summary>
        private readonly List<ExecutionEventItemGUIConstruct> m_Runs = new List<ExecutionEventItemGUIConstruct>();
        private DateTime m_RunsEnd;

        public DashboardWindow(OperationManager operationManager)
        {
            InitializeComponent();
            m_OperationManager = operationManager;

            m_Views = m_OperationManager.FetchDashboardViews();
            foreach (DashboardViewConstruct view in m_Views)
            {
                DashboardCanvasUC canvas = new DashboardCanvasUC();
                ShowView(canvas, view);
                tabViews.Items.Add(new TabItem { Header = view.ViewLabel, Content = canvas, Tag = view });
            }
            tabViews.SelectedIndex = 0;

            m_Timer.Tick += Timer_Tick;
            m_Timer.Start();
        }

        /// <summary>
        /// Creates and places the view's widgets as the canvas's RevertChanges does.
        /// </summary>
        private static void ShowView(DashboardCanvasUC canvas, DashboardViewConstruct view)
        {
            foreach (DashboardItemConstruct item in view.DashboardViewItems)
            {
                DashboardUCBase control = canvas.CreateWidget(item.Type);
                if (control == null)
                {
                    continue;
                }

                control.ExpandingControlWidth = item.Width;
                control.ExpandingControlHeight = item.Height;
                control.ApplySettings(item.Settings);

                canvas.ViewCanvas.Children.Add(control);
                Canvas.SetTop(control, item.Top);
                Canvas.SetLeft(control, item.Left);
                Canvas.SetRight(control, item.Right);
                Canvas.SetBottom(control, item.Bottom);
                Panel.SetZIndex(control, item.ZIndex);
            }
        }

        /// <summary>
        /// The canvas's widgets as view items, taken as the canvas's StoreState takes them.
        /// </summary>
        private static List<DashboardItemConstruct> ReadView(DashboardCanvasUC canvas)
        {
            List<DashboardItemConstruct> items = new List<DashboardItemConstruct>();
            foreach (DashboardUCBase control in canvas.ViewCanvas.Children)
            {
                items.Add(new DashboardItemConstruct(control.DashboardItemType)
                {
                    Width = control.ExpandingControlWidth,
                    Height = control.ExpandingControlHeight,
                    Settings = DashboardItemSettings.Duplicate(control.Settings),
                    Top = Canvas.GetTop(control),
                    Left = Canvas.GetLeft(control),
                    Right = Canvas.GetRight(control),
                    Bottom = Canvas.GetBottom(control),
                    ZIndex = Panel.GetZIndex(control)
                });
            }
            return items;
        }

        private void SaveViews()
        {
            foreach (TabItem tab in tabViews.Items)
            {
                ((DashboardViewConstruct)tab.Tag).DashboardViewItems = ReadView((DashboardCanvasUC)tab.Content);
            }
            m_OperationManager.SaveDashboardViews(m_Views);
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            List<ExecutionEventItemGUIConstruct> runs = m_OperationManager.FetchNewExecutionEvents(m_RunsEnd);
            if (runs.Count > 0)
            {
                m_RunsEnd = runs[runs.Count - 1].EventTime;
            }
            m_Runs.AddRange(runs);
            m_Runs.RemoveAll(run => run.EventTime < DateTime.Now.AddMonths(-1));

            // Every run goes to the recent lists at every tick, and a list adds those it does not
            // hold: a list added or rebuilt, or given a wider scope, shows the runs within it.
            List<object> data = new List<object>(m_OperationManager.FetchDashboardMetrics());
            data.AddRange(m_Runs);
            foreach (TabItem tab in tabViews.Items)
            {
                foreach (object item in data)
                {
                    ((DashboardCanvasUC)tab.Content).BindData(item);
                }
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            m_EditedTab = tabViews.SelectedItem as TabItem;
            if (m_EditedTab == null)
            {
                return;
            }

            ((DashboardCanvasUC)m_EditedTab.Content).StartEdit();
            btnEdit.IsEnabled = false;
            btnDone.IsEnabled = true;
            btnRevert.IsEnabled = true;
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            DashboardCanvasUC canvas = (DashboardCanvasUC)m_EditedTab.Content;
            if (canvas.IsCanvasDirty)
            {
                SaveViews();
            }
            canvas.EndEdit();
            m_EditedTab = null;
            btnEdit.IsEnabled = true;
            btnDone.IsEnabled = false;
            btnRevert.IsEnabled = false;
        }

        /// <summary>
        /// Puts the layout back as it was when editing started; editing goes on from there.
        /// </summary>
        private void btnRevert_Click(object sender, RoutedEventArgs e)
        {
            DashboardCanvasUC canvas = (DashboardCanvasUC)m_EditedTab.Content;
            canvas.RevertChanges();
            canvas.SetCanvasClean();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            m_Timer.Stop();
            SaveViews();
        }
    }
}

/*
 * PrepareItem gives each container a cached ControlTemplate built from the current brushes, plus
 * the view's ItemTemplate, and OnLookChanged drops that cache so the next prepared item rebuilds
 * it. The first item prepared for a ListView calls Attach, which queues the panel and scroll bar
 * changes and starts watching that ListView's View property. ListView_ViewChanged stops watching
 * and clears those values once another view takes over. m_ListView is the state these steps share.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// A ListView view that lays the items out in ItemsPanel (a wrap panel for the icon, list and
    /// tile layouts) and draws each with ItemTemplate in a rounded box coloured by the Selected…,
    /// SelectedInactive… (selected while the list has no focus) and MouseOver… brushes. While the
    /// view is in use it sets the ListView's ItemsPanel and turns off scrolling across the wrap
    /// direction; it gives both back when the ListView changes to another view.
    /// </summary>
    public class TileView : ViewBase
    {
        public static readonly DependencyProperty SelectedBackgroundProperty = RegisterBrush("SelectedBackground");
        public static readonly DependencyProperty SelectedBorderBrushProperty = RegisterBrush("SelectedBorderBrush");
        public static readonly DependencyProperty SelectedInactiveBackgroundProperty = RegisterBrush("SelectedInactiveBackground");
        public static readonly DependencyProperty SelectedInactiveBorderBrushProperty = RegisterBrush("SelectedInactiveBorderBrush");
        public static readonly DependencyProperty MouseOverBackgroundProperty = RegisterBrush("MouseOverBackground");
        public static readonly DependencyProperty MouseOverBorderBrushProperty = RegisterBrush("MouseOverBorderBrush");
        /// <summary>
        /// No change callback: a new ItemsPanel reaches the ListView only through Attach, which
        /// runs again only after the view was detached and items are prepared anew.
        /// </summary>
        public static readonly DependencyProperty ItemsPanelProperty = DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(TileView), new PropertyMetadata(null));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(TileView), new PropertyMetadata(null, OnLookChanged));

        private static readonly DependencyPropertyDescriptor s_ViewDescriptor = DependencyPropertyDescriptor.FromProperty(ListView.ViewProperty, typeof(ListView));

        /// <summary>
        /// Null means the next PrepareItem must build it; it holds the brush values from when it
        /// was built.
        /// </summary>
        private ControlTemplate m_ItemTemplate;
        private ListView m_ListView;

        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }

        public Brush SelectedBorderBrush
        {
            get { return (Brush)GetValue(SelectedBorderBrushProperty); }
            set { SetValue(SelectedBorderBrushProperty, value); }
        }

        public Brush SelectedInactiveBackground
        {
            get { return (Brush)GetValue(SelectedInactiveBackgroundProperty); }
            set { SetValue(SelectedInactiveBackgroundProperty, value); }
        }

        public Brush SelectedInactiveBorderBrush
        {
            get { return (Brush)GetValue(SelectedInactiveBorderBrushProperty); }
            set { SetValue(SelectedInactiveBorderBrushProperty, value); }
        }

        public Brush MouseOverBackground
        {
            get { return (Brush)GetValue(MouseOverBackgroundProperty); }
            set { SetValue(MouseOverBackgroundProperty, value); }
        }

        public Brush MouseOverBorderBrush
        {
            get { return (Brush)GetValue(MouseOverBorderBrushProperty); }
            set { SetValue(MouseOverBorderBrushProperty, value); }
        }

        public ItemsPanelTemplate ItemsPanel
        {
            get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); }
            set { SetValue(ItemsPanelProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Every brush defaults to Transparent, so an unset brush leaves that state's box
        /// unchanged, and a change discards the cached template through OnLookChanged.
        /// </summary>
        private static DependencyProperty RegisterBrush(string name)
        {
            return DependencyProperty.Register(name, typeof(Brush), typeof(TileView), new PropertyMetadata(Brushes.Transparent, OnLookChanged));
        }

        private static void OnLookChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Items prepared from now on get a template with the new brushes.
            ((TileView)d).m_ItemTemplate = null;
        }

        /// <summary>
        /// Example: after SelectedBackground changes, the next prepared item rebuilds
        /// m_ItemTemplate and later ones reuse it, while containers prepared earlier keep the old
        /// template until they are prepared again.
        /// </summary>
        protected override void PrepareItem(ListViewItem item)
        {
            base.PrepareItem(item);

            if (m_ItemTemplate == null)
                m_ItemTemplate = CreateItemTemplate();

            item.Template = m_ItemTemplate;
            item.ContentTemplate = ItemTemplate;

            // The owning ListView is found through the container; comparing with m_ListView means
            // Attach, and so the View handler, runs once per attachment.
            ListView listView = ItemsControl.ItemsControlFromItemContainer(item) as ListView;
            if (listView != null && listView != m_ListView)
                Attach(listView);
        }

        protected override void ClearItem(ListViewItem item)
        {
            item.ClearValue(Control.TemplateProperty);
            item.ClearValue(ContentControl.ContentTemplateProperty);
            base.ClearItem(item);
        }

        private void Attach(ListView listView)
        {
            m_ListView = listView;
            s_ViewDescriptor.AddValueChanged(listView, ListView_ViewChanged);

            // Panel changes regenerate the containers, so they wait until this pass is over.
            listView.Dispatcher.BeginInvoke(new System.Action(delegate
            {
                // Checked again because the View may have changed before this queued call runs;
                // the panel would otherwise go to a ListView showing another view.
                if (listView.View != this)
                    return;

                listView.ItemsPanel = ItemsPanel;
                // LoadContent builds a throwaway panel only to read its Orientation; a root that
                // is no WrapPanel gives null. Example: a vertical WrapPanel fills columns and
                // wraps sideways, so vertical scrolling is turned off; a horizontal one, another
                // panel or none turns off horizontal scrolling.
                WrapPanel panel = (ItemsPanel != null) ? ItemsPanel.LoadContent() as WrapPanel : null;
                if (panel != null && panel.Orientation == Orientation.Vertical)
                    ScrollViewer.SetVerticalScrollBarVisibility(listView, ScrollBarVisibility.Disabled);
                else
                    ScrollViewer.SetHorizontalScrollBarVisibility(listView, ScrollBarVisibility.Disabled);
            }));
        }

        private void ListView_ViewChanged(object sender, System.EventArgs e)
        {
            ListView listView = (ListView)sender;
            if (listView.View == this)
                return;

            // Undoes Attach: clearing m_ListView lets a later return to this view attach again,
            // and both scroll bar values are cleared because which one was set depends on the
            // orientation.
            s_ViewDescriptor.RemoveValueChanged(listView, ListView_ViewChanged);
            m_ListView = null;
            listView.ClearValue(ItemsControl.ItemsPanelProperty);
            listView.ClearValue(ScrollViewer.HorizontalScrollBarVisibilityProperty);
            listView.ClearValue(ScrollViewer.VerticalScrollBarVisibilityProperty);
        }

        /// <summary>
        /// The setters take the brush objects held at this moment, so a later brush change shows
        /// only through a rebuilt template.
        /// </summary>
        private ControlTemplate CreateItemTemplate()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border), "border");
            // Transparent rather than null so the whole box takes mouse hits, which lets
            // IsMouseOver cover the padding too.
            border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            border.SetValue(Border.BorderBrushProperty, Brushes.Transparent);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));
            border.SetValue(Border.PaddingProperty, new Thickness(2));
            // Per side: 1 margin, 1 border, 2 padding, so content sits 4 pixels inside its slot
            // and neighbouring borders are 2 apart.
            border.SetValue(FrameworkElement.MarginProperty, new Thickness(1));

            FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            border.AppendChild(presenter);

            ControlTemplate template = new ControlTemplate(typeof(ListViewItem));
            template.VisualTree = border;

            // Later triggers win, so a selected item under the mouse still shows as selected.
            template.Triggers.Add(CreateTrigger(UIElement.IsMouseOverProperty, MouseOverBackground, MouseOverBorderBrush));
            template.Triggers.Add(CreateTrigger(ListBoxItem.IsSelectedProperty, SelectedBackground, SelectedBorderBrush));

            // Added last so that a selected item whose list has no active selection shows the
            // inactive brushes instead of the selected ones.
            MultiTrigger inactive = new MultiTrigger();
            inactive.Conditions.Add(new Condition(ListBoxItem.IsSelectedProperty, true));
            inactive.Conditions.Add(new Condition(Selector.IsSelectionActiveProperty, false));
            inactive.Setters.Add(new Setter(Border.BackgroundProperty, SelectedInactiveBackground, "border"));
            inactive.Setters.Add(new Setter(Border.BorderBrushProperty, SelectedInactiveBorderBrush, "border"));
            template.Triggers.Add(inactive);

            template.Seal();
            return template;
        }

        private static Trigger CreateTrigger(DependencyProperty property, Brush background, Brush borderBrush)
        {
            Trigger trigger = new Trigger { Property = property, Value = true };
            trigger.Setters.Add(new Setter(Border.BackgroundProperty, background, "border"));
            trigger.Setters.Add(new Setter(Border.BorderBrushProperty, borderBrush, "border"));
            return trigger;
        }
    }
}

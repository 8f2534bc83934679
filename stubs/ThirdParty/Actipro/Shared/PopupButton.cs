// Stand-in for Actipro Shared's PopupButton: a split button. Its main part shows the content and
// raises Click; its arrow part opens the PopupMenu below the button.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ActiproSoftware.Windows.Controls
{
    public enum PopupButtonDisplayMode
    {
        /// <summary>A button part that clicks and an arrow part that opens the popup menu.</summary>
        Split,
    }

    public class PopupButton : ContentControl
    {
        private const string ButtonPartName = "PART_Button";
        private const string ArrowPartName = "PART_Arrow";

        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupButton));

        public static readonly DependencyProperty DisplayModeProperty =
            DependencyProperty.Register("DisplayMode", typeof(PopupButtonDisplayMode), typeof(PopupButton),
                new PropertyMetadata(PopupButtonDisplayMode.Split));

        public static readonly DependencyProperty PopupMenuProperty =
            DependencyProperty.Register("PopupMenu", typeof(ContextMenu), typeof(PopupButton));

        public PopupButton()
        {
            // The template is set as a local value, so a Style that sets Template has no effect on
            // this stub. In Actipro's control, the look comes from its themed default style.
            Template = CreateTemplate();
        }

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Nothing in this stub reads DisplayMode, and Split is its only value, so the button
        /// always has a separate arrow part. Actipro's PopupButtonDisplayMode offers other modes,
        /// such as Merged.
        /// </summary>
        public PopupButtonDisplayMode DisplayMode
        {
            get { return (PopupButtonDisplayMode)GetValue(DisplayModeProperty); }
            set { SetValue(DisplayModeProperty, value); }
        }

        public ContextMenu PopupMenu
        {
            get { return (ContextMenu)GetValue(PopupMenuProperty); }
            set { SetValue(PopupMenuProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ButtonBase button = GetTemplateChild(ButtonPartName) as ButtonBase;
            if (button != null)
                button.Click += (sender, e) => RaiseEvent(new RoutedEventArgs(ClickEvent, this));

            ButtonBase arrow = GetTemplateChild(ArrowPartName) as ButtonBase;
            if (arrow != null)
                arrow.Click += (sender, e) => OpenPopupMenu();
        }

        private void OpenPopupMenu()
        {
            ContextMenu menu = PopupMenu;
            if (menu == null)
                return;

            menu.PlacementTarget = this;
            menu.Placement = PlacementMode.Bottom;
            menu.IsOpen = true;
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button), ButtonPartName);
            button.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(ContentProperty));
            button.SetValue(Control.PaddingProperty, new TemplateBindingExtension(PaddingProperty));

            FrameworkElementFactory arrow = new FrameworkElementFactory(typeof(Button), ArrowPartName);
            arrow.SetValue(ContentControl.ContentProperty, "\u25BE");
            arrow.SetValue(Control.PaddingProperty, new Thickness(3, 0, 3, 0));

            FrameworkElementFactory root = new FrameworkElementFactory(typeof(StackPanel));
            root.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            root.AppendChild(button);
            root.AppendChild(arrow);

            return new ControlTemplate(typeof(PopupButton)) { VisualTree = root };
        }
    }
}

// Stand-in for Actipro Ribbon's menu controls (ActiproSoftware.Windows.Controls.Ribbon.Controls):
// a ContextMenu that hosts ribbon items as they are, a Menu that stacks them, and a Button with
// a label and a check mark whose Click carries ExecuteRoutedEventArgs and closes its menu.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    /// <summary>
    /// Arguments of a ribbon control's Click.
    /// </summary>
    public class ExecuteRoutedEventArgs : RoutedEventArgs
    {
        public ExecuteRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        protected override void InvokeEventHandler(Delegate genericHandler, object genericTarget)
        {
            ((EventHandler<ExecuteRoutedEventArgs>)genericHandler)(genericTarget, this);
        }
    }

    /// <summary>
    /// A context menu whose ribbon items (buttons, menus) are shown as they are rather than
    /// wrapped in menu items.
    /// </summary>
    public class ContextMenu : System.Windows.Controls.ContextMenu
    {
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is UIElement;
        }
    }

    /// <summary>
    /// A list of ribbon items stacked one under the other.
    /// </summary>
    public class Menu : System.Windows.Controls.ItemsControl
    {
    }

    public class Button : MenuItemBase
    {
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble,
                typeof(EventHandler<ExecuteRoutedEventArgs>), typeof(Button));

        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(Button),
                new PropertyMetadata(false, (d, e) => ((Button)d).CheckGlyph.Text = (bool?)e.NewValue == true ? "\u2713" : string.Empty));

        public Button()
        {
            Focusable = true;
        }

        public event EventHandler<ExecuteRoutedEventArgs> Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (IsEnabled)
            {
                e.Handled = true;
                OnClick();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (IsEnabled && (e.Key == Key.Enter || e.Key == Key.Space))
            {
                e.Handled = true;
                OnClick();
            }
        }

        private void OnClick()
        {
            RaiseEvent(new ExecuteRoutedEventArgs(ClickEvent, this));

            // The click is the user's choice, so the menu that shows the button closes.
            for (DependencyObject parent = VisualTreeHelper.GetParent(this); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                System.Windows.Controls.ContextMenu menu = parent as System.Windows.Controls.ContextMenu;
                if (menu != null)
                {
                    menu.IsOpen = false;
                    break;
                }
            }
        }
    }
}

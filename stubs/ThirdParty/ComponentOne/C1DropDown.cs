// Stand-in for ComponentOne's C1.WPF.C1DropDown: a toggle button showing the Header that opens a
// popup below it showing the Content. Keys pressed inside the popup belong to the content and never
// reach the drop-down's own KeyDown handlers.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace C1.WPF
{
    public class C1DropDown : HeaderedContentControl
    {
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(C1DropDown),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged));

        private static readonly ControlTemplate ButtonTemplate = CreateTemplate();

        private readonly Popup popup;

        public C1DropDown()
        {
            Template = ButtonTemplate;

            ContentPresenter presenter = new ContentPresenter();
            presenter.SetBinding(ContentPresenter.ContentProperty, new Binding("Content") { Source = this });
            Border frame = new Border
            {
                Background = SystemColors.WindowBrush,
                BorderBrush = SystemColors.ActiveBorderBrush,
                BorderThickness = new Thickness(1),
                Child = presenter,
            };
            frame.SetBinding(FrameworkElement.MinWidthProperty, new Binding("ActualWidth") { Source = this });
            // The popup always opens below the drop-down here. ComponentOne's C1DropDown chooses
            // the side through its DropDownDirection property.
            popup = new Popup
            {
                PlacementTarget = this,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                Child = frame,
            };
            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsDropDownOpen") { Source = this, Mode = BindingMode.TwoWay });
        }

        public event EventHandler<PropertyChangedEventArgs<bool>> IsDropDownOpenChanged;

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A click on the header takes the focus, so the keys that follow reach KeyDown.
            if (!IsInPopup(e.OriginalSource))
            {
                Focus();
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Runs before the KeyDown handlers: a key the popup's content already had is marked
            // handled here, should it bubble on from the popup to the drop-down.
            if (IsInPopup(e.OriginalSource))
            {
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        private bool IsInPopup(object element)
        {
            Visual visual = element as Visual;
            return visual != null && popup.Child.IsAncestorOf(visual);
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1DropDown dropDown = (C1DropDown)d;
            if (dropDown.IsDropDownOpenChanged != null)
            {
                dropDown.IsDropDownOpenChanged(dropDown, new PropertyChangedEventArgs<bool>((bool)e.NewValue));
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            // The toggle follows IsDropDownOpen; while the popup is open it ignores the mouse, so
            // the click that closes the popup does not open it again.
            FrameworkElementFactory toggle = new FrameworkElementFactory(typeof(ToggleButton));
            toggle.SetValue(UIElement.FocusableProperty, false);
            toggle.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch);
            toggle.SetValue(Control.PaddingProperty, new Thickness(2));
            toggle.SetBinding(ToggleButton.IsCheckedProperty,
                new Binding("IsDropDownOpen") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            toggle.SetBinding(UIElement.IsHitTestVisibleProperty,
                new Binding("IsDropDownOpen") { RelativeSource = RelativeSource.TemplatedParent, Converter = new NotConverter() });

            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
            FrameworkElementFactory arrow = new FrameworkElementFactory(typeof(TextBlock));
            arrow.SetValue(TextBlock.TextProperty, "\u25BE");
            arrow.SetValue(DockPanel.DockProperty, Dock.Right);
            arrow.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 2, 0));
            arrow.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            FrameworkElementFactory header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            header.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            panel.AppendChild(arrow);
            panel.AppendChild(header);
            toggle.AppendChild(panel);

            ControlTemplate template = new ControlTemplate(typeof(C1DropDown)) { VisualTree = toggle };
            template.Seal();
            return template;
        }

        private sealed class NotConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(bool)value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(bool)value;
            }
        }
    }
}

// Stand-in for Actipro Ribbon's control primitives: the base of the items a ribbon Menu or
// ContextMenu shows, a row with a check column and a label, highlighted under the mouse.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives
{
    public abstract class MenuItemBase : ContentControl
    {
        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(MenuItemBase),
                new PropertyMetadata(null, (d, e) => ((MenuItemBase)d).m_Label.Text = (string)e.NewValue));

        private readonly TextBlock m_Label = new TextBlock() { VerticalAlignment = VerticalAlignment.Center };

        protected MenuItemBase()
        {
            CheckGlyph = new TextBlock()
            {
                Width = 20,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };

            StackPanel row = new StackPanel() { Orientation = Orientation.Horizontal };
            row.Children.Add(CheckGlyph);
            row.Children.Add(m_Label);

            Content = row;
            Padding = new Thickness(2, 3, 12, 3);
            Background = Brushes.Transparent;
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        /// <summary>
        /// The text shown in the check column.
        /// </summary>
        protected TextBlock CheckGlyph { get; }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            Background = SystemColors.HighlightBrush;
            Foreground = SystemColors.HighlightTextBrush;
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Background = Brushes.Transparent;
            ClearValue(ForegroundProperty);
        }
    }
}

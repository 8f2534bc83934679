using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// A text box for a whole number with up and down buttons. The buttons and the Up/Down keys
    /// step the value by one; typed text is taken on Enter or when the box loses focus, and text
    /// that is no number puts the last value back. The value never goes below 0; callers check
    /// their own upper limits.
    /// </summary>
    public class NumericUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(decimal), typeof(NumericUpDown), new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        private readonly TextBox m_TextBox;

        public NumericUpDown()
        {
            m_TextBox = new TextBox { Text = "0", VerticalContentAlignment = VerticalAlignment.Center };
            m_TextBox.PreviewKeyDown += TextBox_PreviewKeyDown;
            m_TextBox.LostKeyboardFocus += TextBox_LostKeyboardFocus;

            RepeatButton upButton = CreateButton("\u25B2", 0);
            upButton.Click += delegate { Value = Value + 1; };
            RepeatButton downButton = CreateButton("\u25BC", 1);
            downButton.Click += delegate { Value = Value - 1; };

            Grid buttons = new Grid();
            buttons.RowDefinitions.Add(new RowDefinition());
            buttons.RowDefinitions.Add(new RowDefinition());
            buttons.Children.Add(upButton);
            buttons.Children.Add(downButton);
            Grid.SetColumn(buttons, 1);

            Grid root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition());
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.Children.Add(m_TextBox);
            root.Children.Add(buttons);
            Content = root;

            // Focus() on the control lands in the text box; Tab goes straight to the text box.
            Focusable = true;
            IsTabStop = false;
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static RepeatButton CreateButton(string glyph, int row)
        {
            RepeatButton button = new RepeatButton
            {
                Content = glyph,
                FontSize = 6,
                Width = 16,
                Padding = new Thickness(0),
                Focusable = false
            };
            Grid.SetRow(button, row);
            return button;
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            decimal number = decimal.Round((decimal)value, 0);
            return number < 0 ? 0m : number;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown control = (NumericUpDown)d;
            control.m_TextBox.Text = ((decimal)e.NewValue).ToString(CultureInfo.CurrentCulture);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this)
            {
                m_TextBox.Focus();
                m_TextBox.SelectAll();
            }
        }

        private void CommitText()
        {
            decimal number;
            if (decimal.TryParse(m_TextBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
                Value = number;

            // Shows the value as kept, also when the text was refused or coerced.
            m_TextBox.Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    CommitText();
                    break;
                case Key.Up:
                    CommitText();
                    Value = Value + 1;
                    e.Handled = true;
                    break;
                case Key.Down:
                    CommitText();
                    Value = Value - 1;
                    e.Handled = true;
                    break;
            }
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitText();
        }
    }
}

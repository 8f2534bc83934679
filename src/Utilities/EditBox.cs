using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// Shows Value as text and edits it in place. StartEdit swaps the text for a text box; Enter
    /// or leaving the box ends the edit, stores the trimmed text in NewValue and raises
    /// FinishedEditing, while Escape or CancelEdit ends it without a new value. Value itself is
    /// never changed here: the handler of FinishedEditing decides what NewValue becomes.
    /// </summary>
    public class EditBox : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(EditBox), new FrameworkPropertyMetadata(null, OnValueChanged));

        public static readonly RoutedEvent FinishedEditingEvent = EventManager.RegisterRoutedEvent("FinishedEditing", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EditBox));

        private readonly TextBlock m_TextBlock;
        private readonly TextBox m_TextBox;
        private bool m_IsEditing;

        public EditBox()
        {
            m_TextBlock = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
            m_TextBox = new TextBox { Visibility = Visibility.Collapsed };
            m_TextBox.KeyDown += TextBox_KeyDown;
            m_TextBox.LostKeyboardFocus += TextBox_LostKeyboardFocus;

            Grid root = new Grid();
            root.Children.Add(m_TextBlock);
            root.Children.Add(m_TextBox);
            Content = root;

            Focusable = true;
            IsTabStop = false;
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The text of the last finished edit.
        /// </summary>
        public string NewValue { get; private set; }

        public event RoutedEventHandler FinishedEditing
        {
            add { AddHandler(FinishedEditingEvent, value); }
            remove { RemoveHandler(FinishedEditingEvent, value); }
        }

        /// <summary>
        /// Opens the text box on the current Value, with the text selected.
        /// </summary>
        public void StartEdit()
        {
            m_TextBox.Text = Convert.ToString(Value);
            m_TextBlock.Visibility = Visibility.Hidden;
            m_TextBox.Visibility = Visibility.Visible;
            m_IsEditing = true;
            m_TextBox.Focus();
            m_TextBox.SelectAll();
        }

        /// <summary>
        /// Closes the text box and drops what was typed; FinishedEditing is not raised.
        /// </summary>
        public void CancelEdit()
        {
            m_IsEditing = false;
            m_TextBox.Visibility = Visibility.Collapsed;
            m_TextBlock.Visibility = Visibility.Visible;
        }

        private void FinishEdit()
        {
            if (!m_IsEditing)
                return;

            NewValue = m_TextBox.Text.Trim();
            CancelEdit();
            RaiseEvent(new RoutedEventArgs(FinishedEditingEvent, this));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EditBox)d).m_TextBlock.Text = Convert.ToString(e.NewValue);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this && m_IsEditing)
                m_TextBox.Focus();
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                FinishEdit();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                CancelEdit();
                e.Handled = true;
            }
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            FinishEdit();
        }
    }
}

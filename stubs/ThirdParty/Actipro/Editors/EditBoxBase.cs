// Stand-in for Actipro Editors' edit box primitives: a TextBox that shows a typed value in a
// format and reads the typed text back when the user presses Enter or leaves the box.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Editors.Primitives
{
    public abstract class EditBoxBase : TextBox
    {
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(string), typeof(EditBoxBase),
                new PropertyMetadata(null, (d, e) => ((EditBoxBase)d).RefreshText()));

        /// <summary>
        /// The .NET format string the value is shown with.
        /// </summary>
        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// The value as text, in Format.
        /// </summary>
        protected abstract string FormatValue();

        /// <summary>
        /// Sets the value from the typed text; false when the text cannot be read.
        /// </summary>
        protected abstract bool TryCommitText(string text);

        protected void RefreshText()
        {
            Text = FormatValue();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Commit();
                SelectAll();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                RefreshText();
                SelectAll();
                e.Handled = true;
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            Commit();
        }

        private void Commit()
        {
            // Text that cannot be read, or a value the box corrects, shows the value again.
            TryCommitText(Text.Trim());
            RefreshText();
        }
    }
}

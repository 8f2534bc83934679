/*
 * Displays text and gives every case-insensitive occurrence of a search string a yellow
 * background. Changing Text copies it into the inner txtBlock and reapplies the highlight;
 * changing MatchText only reapplies it. HighlightText rebuilds the TextBlock's inlines from that
 * block's current Text, so the text must be set before highlighting, and UpdateText does the steps
 * in that order.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Interaction logic for HighlightingTextBlock.xaml
    /// </summary>
    public partial class HighlightingTextBlock : UserControl
    {
        public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(HighlightingTextBlock), new UIPropertyMetadata(new PropertyChangedCallback(HighlightingTextBlock.TextChangedHandler)));

        public static readonly DependencyProperty MatchTextProperty =
            DependencyProperty.Register("MatchText", typeof(string), typeof(HighlightingTextBlock), new UIPropertyMetadata(new PropertyChangedCallback(HighlightingTextBlock.MatchTextChangedHandler)));

        /// <summary>
        /// WPF runs these change callbacks only when the value actually changes, and each one
        /// re-renders the instance that changed.
        /// </summary>
        public static void TextChangedHandler(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HighlightingTextBlock sampleControl = (HighlightingTextBlock)sender;
            sampleControl.UpdateText();
        }
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static void MatchTextChangedHandler(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            HighlightingTextBlock sampleControl = (HighlightingTextBlock)sender;
            sampleControl.UpdateHighlight();
        }
        public string MatchText
        {
            get { return (string)GetValue(MatchTextProperty); }
            set { SetValue(MatchTextProperty, value); }
        }

        private void HighlightText(object target, string text)
        {
            // empty: no match text takes the highlight away (the branch below)
            if (text == null)
                text = string.Empty;

            // A null target, or any target other than a TextBlock, leaves everything unchanged.
            if (target == null)
                return;

            if (target is TextBlock)
            {
                // The escaped match text is matched literally, and the capturing group makes Split
                // keep the matched pieces: with text "Foo bar foo" and match "foo" the pieces are
                // "", "Foo", " bar ", "foo", "", and the two matches become yellow runs.
                Regex regExp = new Regex("(" + Regex.Escape(text) + ")", RegexOptions.IgnoreCase);
                TextBlock txt = target as TextBlock;
                // With no match text, the inlines are replaced by one plain copy of the text,
                // which removes any earlier highlights.
                if (text.Length == 0)
                {
                    string s = txt.Text;
                    txt.Inlines.Clear();
                    txt.Inlines.Add(s);
                    return;
                }

                string[] str = regExp.Split(txt.Text);
                txt.Inlines.Clear();

                foreach (var s in str)
                {
                    if (regExp.Match(s).Success)
                    {
                        Run run = new Run(s);
                        run.Background = Brushes.Yellow;
                        txt.Inlines.Add(run);
                    }
                    else
                    {
                        txt.Inlines.Add(s);
                    }
                }
            }
        }

        public void UpdateText()
        {
            txtBlock.Text = Text;
            UpdateHighlight();
        }

        public void UpdateHighlight()
        {
            HighlightText(txtBlock, MatchText);
        }

        public HighlightingTextBlock()
        {
            InitializeComponent();
        }
    }
}

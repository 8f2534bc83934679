// Stand-in for DevExpress.Xpf.Core's ThemeManager and Theme: a theme name set on a control gives it
// the theme's background and foreground.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public static class ThemeManager
    {
        /// <summary>
        /// DevExpress registers ThemeName as an inherited property that restyles the controls below
        /// the element; this stub's property does not inherit and only sets the brushes of the
        /// Control it is set on.
        /// </summary>
        public static readonly DependencyProperty ThemeNameProperty =
            DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager),
                new PropertyMetadata(null, OnThemeNameChanged));

        public static void SetThemeName(DependencyObject element, string value)
        {
            element.SetValue(ThemeNameProperty, value);
        }

        private static void OnThemeNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = d as Control;
            Theme theme = Theme.Find((string)e.NewValue);
            if (control == null)
            {
                return;
            }
            if (theme == null)
            {
                control.ClearValue(Control.BackgroundProperty);
                control.ClearValue(Control.ForegroundProperty);
            }
            else
            {
                control.Background = theme.Background;
                control.Foreground = theme.Foreground;
            }
        }
    }

    public class Theme
    {
        public const string Office2016BlackName = "Office2016Black";

        private static readonly List<Theme> Themes = new List<Theme>
        {
            new Theme(Office2016BlackName, Color.FromRgb(0x26, 0x26, 0x26), Color.FromRgb(0xF0, 0xF0, 0xF0)),
        };

        private Theme(string name, Color background, Color foreground)
        {
            Name = name;
            Background = new SolidColorBrush(background);
            Background.Freeze();
            Foreground = new SolidColorBrush(foreground);
            Foreground.Freeze();
        }

        internal string Name { get; private set; }
        internal Brush Background { get; private set; }
        internal Brush Foreground { get; private set; }

        internal static Theme Find(string name)
        {
            return Themes.FirstOrDefault(t => t.Name == name);
        }
    }
}

// Stand-in for MahApps.Metro's MetroWindow: a plain WPF Window whose title bar can be hidden.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty ShowTitleBarProperty =
            DependencyProperty.Register("ShowTitleBar", typeof(bool), typeof(MetroWindow),
                new PropertyMetadata(true, OnShowTitleBarChanged));

        /// <summary>
        /// False takes the title bar (and the window border with it) away.
        /// </summary>
        public bool ShowTitleBar
        {
            get { return (bool)GetValue(ShowTitleBarProperty); }
            set { SetValue(ShowTitleBarProperty, value); }
        }

        private static void OnShowTitleBarChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MetroWindow window = (MetroWindow)d;
            window.WindowStyle = (bool)e.NewValue ? WindowStyle.SingleBorderWindow : WindowStyle.None;
        }
    }
}

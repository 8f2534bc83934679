// Stand-in for DevExpress.Xpf.Editors.ListBoxEdit and its style settings: a WPF ListBox that can hide
// its border and, with RadioListBoxEditStyleSettings, shows its items as radio buttons.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace DevExpress.Xpf.Editors
{
    public class ListBoxEdit : ListBox
    {
        private bool showBorder = true;
        private ListBoxEditStyleSettings styleSettings;

        public bool ShowBorder
        {
            get
            {
                return showBorder;
            }
            set
            {
                showBorder = value;
                if (value)
                {
                    ClearValue(BorderThicknessProperty);
                }
                else
                {
                    BorderThickness = new Thickness(0);
                }
            }
        }

        public ListBoxEditStyleSettings StyleSettings
        {
            get
            {
                return styleSettings;
            }
            set
            {
                styleSettings = value;
                if (value == null)
                {
                    ClearValue(ItemContainerStyleProperty);
                }
                else
                {
                    ItemContainerStyle = value.CreateItemContainerStyle();
                }
            }
        }
    }

    /// <summary>
    /// Decides how a ListBoxEdit presents its items.
    /// </summary>
    public abstract class ListBoxEditStyleSettings
    {
        internal abstract Style CreateItemContainerStyle();
    }

    public class RadioListBoxEditStyleSettings : ListBoxEditStyleSettings
    {
        internal override Style CreateItemContainerStyle()
        {
            // Each item is a radio button checked while its item is selected; checking it selects
            // the item, and the list's single selection unchecks the others.
            FrameworkElementFactory radio = new FrameworkElementFactory(typeof(RadioButton));
            radio.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
            radio.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(ContentControl.ContentProperty));
            radio.SetValue(ContentControl.ContentTemplateProperty, new TemplateBindingExtension(ContentControl.ContentTemplateProperty));
            radio.SetBinding(ToggleButton.IsCheckedProperty,
                new Binding("IsSelected") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });

            Style style = new Style(typeof(ListBoxItem));
            style.Setters.Add(new Setter(Control.TemplateProperty, new ControlTemplate(typeof(ListBoxItem)) { VisualTree = radio }));
            return style;
        }
    }
}

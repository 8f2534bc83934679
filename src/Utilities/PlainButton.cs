/*
 * Builds one button look in code and shares it: a Border bound to the button's Background and
 * Padding around a ContentPresenter, plus a trigger for the disabled state. Each constructor
 * assigns that template and sets the values it binds to.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// A button drawn without chrome: only its content shows, in the link colour, with a hand
    /// cursor. The override/inherit links and the conflict choices use it. A disabled button shows
    /// its content in the grey text colour.
    /// </summary>
    public class PlainButton : Button
    {
        /// <summary>
        /// Built once, when the type is first used, and shared by every instance; Seal in
        /// CreateTemplate makes it read-only, which lets it be shared.
        /// </summary>
        private static readonly ControlTemplate s_PlainTemplate = CreateTemplate();

        public PlainButton()
        {
            Template = s_PlainTemplate;
            Cursor = Cursors.Hand;
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);
            Padding = new Thickness(0);
            HorizontalContentAlignment = HorizontalAlignment.Left;
            // A resource reference, not a fixed brush, so the colour follows changes of the
            // system's hot-track colour; the presenter's text inherits it.
            SetResourceReference(ForegroundProperty, SystemColors.HotTrackBrushKey);
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.PaddingProperty, new TemplateBindingExtension(PaddingProperty));

            FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ContentPresenter), "presenter");
            // Lets an underscore in string content mark an access key, as on a standard button.
            presenter.SetValue(ContentPresenter.RecognizesAccessKeyProperty, true);
            presenter.SetValue(FrameworkElement.HorizontalAlignmentProperty, new TemplateBindingExtension(HorizontalContentAlignmentProperty));
            presenter.SetValue(FrameworkElement.VerticalAlignmentProperty, new TemplateBindingExtension(VerticalContentAlignmentProperty));
            border.AppendChild(presenter);

            ControlTemplate template = new ControlTemplate(typeof(PlainButton));
            template.VisualTree = border;

            Trigger disabled = new Trigger { Property = IsEnabledProperty, Value = false };
            // Targets the presenter by its name and overrides the hot-track foreground its content
            // inherits, only while IsEnabled is false.
            disabled.Setters.Add(new Setter(TextElement.ForegroundProperty, SystemColors.GrayTextBrush, "presenter"));
            template.Triggers.Add(disabled);

            template.Seal();
            return template;
        }
    }
}

/*
 * Holds one immutable entry of a property list: display text, an optional secondary text, a
 * grouping key, up to two image keys, a tooltip and the detail-property value that says which
 * panel the entry opens. The property lists build these while binding data, group them by the
 * Group property, and on double-click read BelvenexDetailProperty back to pick the panel to show.
 * All values come in through the constructors and are exposed only through getters.
 */
using System.Windows;

namespace BelveNex.SMC.GUI
{
    #region Structs

    public class PropertyGUIConstruct
    {
        private string _label;
        private string _subString;
        private string _group;
        private string _image;
        private string _image2;
        private string _toolTip;
        private BelvenexDetailProperties _belvenexDetailProperty;

        public string Label
        {
            get { return _label; }
        }

        public string SubString
        {
            get { return _subString; }
        }

        public string Group
        {
            get { return _group; }
        }

        public string Image
        {
            get { return _image; }
        }

        public string Image2
        {
            get { return _image2; }
        }

        public string ToolTip
        {
            get { return _toolTip; }
        }

        public BelvenexDetailProperties BelvenexDetailProperty
        {
            get { return _belvenexDetailProperty; }
        }

        /// <summary>
        /// Short form: SubString and Image2 become empty strings and the tooltip repeats the label.
        /// </summary>
        public PropertyGUIConstruct(string label, string group, string image, BelvenexDetailProperties belvenexDetailProperty)
        {
            _label = label;
            _group = group;
            _image = image;
            _subString = string.Empty;
            _image2 = string.Empty;
            _toolTip = label;
            _belvenexDetailProperty = belvenexDetailProperty;
        }

        /// <summary>
        /// Same as the short form, except the tooltip gets its own text.
        /// </summary>
        public PropertyGUIConstruct(string label, string group, string image, string tooltipDescription, BelvenexDetailProperties belvenexDetailProperty)
        {
            _label = label;
            _group = group;
            _image = image;
            _subString = string.Empty;
            _image2 = string.Empty;
            _toolTip = tooltipDescription;
            _belvenexDetailProperty = belvenexDetailProperty;
        }

        /// <summary>
        /// Carries a secondary text and a second image, and the tooltip falls back to the label;
        /// subString comes before group here, unlike the first two overloads.
        /// </summary>
        public PropertyGUIConstruct(string label, string subString, string group, string image, string image2, BelvenexDetailProperties belvenexDetailProperty)
        {
            _label = label;
            _subString = subString;
            _group = group;
            _image = image;
            _image2 = image2;
            _toolTip = label;
            _belvenexDetailProperty = belvenexDetailProperty;
        }

        /// <summary>
        /// Full form with secondary text, second image and a separate tooltip, in the order label,
        /// subString, group, image, image2, tooltip.
        /// </summary>
        public PropertyGUIConstruct(string label, string subString, string group, string image, string image2, string tooltipDescription, BelvenexDetailProperties belvenexDetailProperty)
        {
            _label = label;
            _subString = subString;
            _group = group;
            _image = image;
            _image2 = image2;
            _toolTip = tooltipDescription;
            _belvenexDetailProperty = belvenexDetailProperty;
        }
    }

    #endregion
}

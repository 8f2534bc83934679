/*
 * Builds a two-column form from a TriggerBinder and reads it back. Load copies the binder's
 * setting types and list item types, then adds one labelled row for each setting, with the field
 * CreateField picks from the setting's type (Nullable unwrapped by EditType), and records that
 * field by name in m_Fields. CreateBinder runs every recorded field through ReadField, which
 * converts text with the invariant culture, and wraps the results in a new TriggerBinder.
 * Subclasses hook in through CreateField, GetField and CreateBinder. Until Load runs, CreateBinder
 * yields a binder with no settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using BelveNex.Triggers.Stock.UI;

namespace BelveNex.Triggers.Stock.UI.Editors
{
    /// <summary>
    /// Edits a trigger's settings: one row a setting, with a check box for a flag, a list for an
    /// enum, a text box for text, numbers and dates, the items joined by commas for a list of
    /// text, and a grid for a list of items (SNMP credentials, window controls, mail filters).
    /// </summary>
    public class TriggerEditor : UserControl
    {
        /// <summary>
        /// Column 0 holds the labels and column 1 the fields, with one auto-height row for each
        /// setting.
        /// </summary>
        private readonly Grid m_Grid = new Grid();
        /// <summary>
        /// The field of each setting by name. Load fills it, and GetField and CreateBinder read it,
        /// so after Load its keys are those of m_Types.
        /// </summary>
        private readonly Dictionary<string, FrameworkElement> m_Fields = new Dictionary<string, FrameworkElement>();
        /// <summary>
        /// Load replaces these with copies of the binder's dictionaries. m_ItemTypes decides, in
        /// both CreateField and ReadField, whether a setting is a list.
        /// </summary>
        private Dictionary<string, Type> m_Types = new Dictionary<string, Type>();
        private Dictionary<string, Type> m_ItemTypes = new Dictionary<string, Type>();

        public TriggerEditor()
        {
            m_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            m_Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Wrapped in a scroll viewer because a type can have dozens of settings; SharePoint,
            // for example, has over thirty.
            Content = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = m_Grid };
        }

        /// <summary>
        /// Shows the binder's settings, in the order of the trigger type's settings.
        /// </summary>
        public void Load(TriggerBinder binder)
        {
            // Children, rows and fields are all cleared so a second Load starts again at row 0.
            // Without this, settings of the previous trigger type would still be read back by
            // CreateBinder.
            m_Grid.Children.Clear();
            m_Grid.RowDefinitions.Clear();
            m_Fields.Clear();
            m_Types = new Dictionary<string, Type>(binder.Types);
            m_ItemTypes = new Dictionary<string, Type>(binder.ItemTypes);

            foreach (string name in m_Types.Keys)
            {
                object value;
                // A setting with no value leaves value null. Each CreateField branch accepts null:
                // an unchecked box, no selection, an empty list or empty text.
                binder.Values.TryGetValue(name, out value);

                // EditType unwraps a nullable type, so an int? setting gets the same text box as
                // an int.
                FrameworkElement field = CreateField(name, EditType(m_Types[name]), value);
                field.Margin = new Thickness(0, 2, 0, 2);

                // "NextLaunchDate" is labelled "Next Launch Date".
                TextBlock label = new TextBlock { Text = Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " "), Margin = new Thickness(0, 2, 10, 2), VerticalAlignment = VerticalAlignment.Center };

                // The new row's index is the row count before it is added, so the label and the
                // field share that row.
                int row = m_Grid.RowDefinitions.Count;
                m_Grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(label, row);
                Grid.SetRow(field, row);
                Grid.SetColumn(field, 1);
                m_Grid.Children.Add(label);
                m_Grid.Children.Add(field);
                m_Fields[name] = field;
            }
        }

        /// <summary>
        /// A binder holding the settings as edited. Throws FormatException or OverflowException
        /// naming the setting whose text does not fit its type.
        /// </summary>
        public virtual TriggerBinder CreateBinder()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, FrameworkElement> field in m_Fields)
            {
                // This passes the declared type, which may be nullable, so that ReadField can let
                // a blank nullable setting read as null.
                values[field.Key] = ReadField(field.Key, m_Types[field.Key], field.Value);
            }

            return new TriggerBinder(m_Types, values);
        }

        /// <summary>
        /// The field that edits the setting, or null when the type has no such setting.
        /// </summary>
        protected FrameworkElement GetField(string name)
        {
            FrameworkElement field;
            return m_Fields.TryGetValue(name, out field) ? field : null;
        }

        protected virtual FrameworkElement CreateField(string name, Type type, object value)
        {
            if (type == typeof(bool))
            {
                // Anything but a boxed true, including null, shows unchecked.
                return new CheckBox { IsChecked = value is bool && (bool)value, VerticalAlignment = VerticalAlignment.Center };
            }

            if (type.IsEnum)
            {
                // Distinct drops repeated values that come from enum members sharing a number. A
                // null value leaves nothing selected.
                return new ComboBox { ItemsSource = Enum.GetValues(type).Cast<object>().Distinct().ToList(), SelectedItem = value };
            }

            Type itemType;
            if (m_ItemTypes.TryGetValue(name, out itemType))
            {
                if (itemType == typeof(string))
                {
                    // A list of text is shown joined as "a, b, c", and ReadField splits it back on
                    // the commas.
                    return new TextBox { Text = string.Join(", ", ((IList)value ?? new ArrayList()).Cast<object>()) };
                }

                // The grid edits a list of the item type, so it can add rows.
                IList rows = (IList)Activator.CreateInstance(typeof(System.Collections.ObjectModel.ObservableCollection<>).MakeGenericType(itemType));
                // The items are copied into an ObservableCollection, so rows added or deleted in
                // the grid leave the binder's list as it was.
                foreach (object item in (IList)value ?? new ArrayList())
                {
                    rows.Add(item);
                }
                return new DataGrid { ItemsSource = rows, AutoGenerateColumns = true, CanUserAddRows = true, CanUserDeleteRows = true, MinHeight = 80 };
            }

            // Formatted with the invariant culture to match ReadField's parsing, so 1.5 shows as
            // "1.5" whatever the user's locale.
            return new TextBox { Text = Convert.ToString(value, CultureInfo.InvariantCulture) };
        }

        private object ReadField(string name, Type propertyType, FrameworkElement field)
        {
            Type type = EditType(propertyType);

            CheckBox checkBox = field as CheckBox;
            if (checkBox != null)
            {
                // An indeterminate (null) check reads as false.
                return checkBox.IsChecked == true;
            }

            ComboBox comboBox = field as ComboBox;
            if (comboBox != null)
            {
                // Only a subclass's editable combo box, such as HolidayCountry, is not an enum;
                // its typed text is the value.
                if (!type.IsEnum)
                {
                    return comboBox.Text;
                }
                // With nothing selected, this gives the enum's zero value.
                return comboBox.SelectedItem ?? Enum.ToObject(type, 0);
            }

            DataGrid grid = field as DataGrid;
            if (grid != null)
            {
                // Commits the row being edited so that its changes are in the items read below.
                grid.CommitEdit(DataGridEditingUnit.Row, true);
                // Needs a parameterless constructor on the declared list type. The items go into
                // that fresh list.
                IList list = (IList)Activator.CreateInstance(propertyType);
                foreach (object item in (IList)grid.ItemsSource)
                {
                    list.Add(item);
                }
                return list;
            }

            // Every field not handled above is a TextBox.
            string text = ((TextBox)field).Text;
            if (m_ItemTypes.ContainsKey(name))
            {
                // "a, ,b" becomes ["a", "b"], and empty text becomes an empty list.
                return new ArrayList(text.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0).ToList());
            }

            if (type == typeof(string))
            {
                return text;
            }

            // Blank text gives null only for a nullable setting. For a non-nullable one the parse
            // below throws FormatException.
            if (string.IsNullOrWhiteSpace(text) && type != propertyType)
            {
                return null;
            }

            try
            {
                // TimeSpan is parsed here because Convert.ChangeType has no conversion from string
                // to TimeSpan; "01:30:00" gives 1 hour 30 minutes.
                if (type == typeof(TimeSpan))
                {
                    return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                }

                if (type == typeof(DateTime))
                {
                    return DateTime.Parse(text, CultureInfo.InvariantCulture);
                }

                // Numbers and other convertible types, for example "42" as int. "3000000000" for
                // an int throws OverflowException.
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                // Rethrown with the text and the setting name so that TriggerEditPane.Validate can
                // report which setting is wrong.
                throw new FormatException(string.Format("'{0}' is not a valid value for {1}.", text, name));
            }
            catch (OverflowException)
            {
                throw new OverflowException(string.Format("'{0}' is out of range for {1}.", text, name));
            }
        }

        private static Type EditType(Type type)
        {
            // int? gives int; a non-nullable type comes back unchanged.
            return Nullable.GetUnderlyingType(type) ?? type;
        }
    }
}

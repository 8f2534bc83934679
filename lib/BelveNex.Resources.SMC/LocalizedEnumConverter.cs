using System;
using System.Reflection;
using System.Text;
using BelveNex.Utilities.Attributes;

namespace BelveNex.Resources.SMC
{
    /// <summary>
    /// Turns an enum member into the text the console shows for it: the R string named by the
    /// member's EnumMemberAttribute.NameResourceName, or else the member's name split into words
    /// ("AgentGroup" becomes "Agent Group", "Report_Agent" becomes "Report Agent").
    /// </summary>
    public static class LocalizedEnumConverter
    {
        /// <summary>
        /// Flags such as Enabled show as Yes or No.
        /// </summary>
        public static string GetLocalizedFieldName(bool value)
        {
            return value ? R.CommonYes : R.CommonNo;
        }

        public static string GetLocalizedFieldName(Enum value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            FieldInfo field = FindField(value);
            if (field == null)
            {
                // Not a declared member (an undefined number or a combination of flags).
                return value.ToString();
            }

            EnumMemberAttribute attribute = (EnumMemberAttribute)Attribute.GetCustomAttribute(field, typeof(EnumMemberAttribute));
            if (attribute != null && !string.IsNullOrEmpty(attribute.NameResourceName))
            {
                string text = R.ResourceManager.GetString(attribute.NameResourceName, R.Culture);
                if (text != null)
                {
                    return text;
                }
            }

            return SplitWords(field.Name);
        }

        /// <summary>
        /// Members that share a value (aliases) are told apart by the attribute: a member that
        /// carries one is preferred, otherwise the first declared.
        /// </summary>
        private static FieldInfo FindField(Enum value)
        {
            FieldInfo first = null;
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (!value.Equals(field.GetValue(null)))
                {
                    continue;
                }
                if (field.IsDefined(typeof(EnumMemberAttribute), false))
                {
                    return field;
                }
                if (first == null)
                {
                    first = field;
                }
            }
            return first;
        }

        private static string SplitWords(string name)
        {
            StringBuilder text = new StringBuilder(name.Length + 8);
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '_')
                {
                    if (text.Length > 0 && text[text.Length - 1] != ' ')
                    {
                        text.Append(' ');
                    }
                    continue;
                }
                if (i > 0 && char.IsUpper(c) && text.Length > 0 && text[text.Length - 1] != ' ')
                {
                    char previous = name[i - 1];
                    bool nextIsLower = i + 1 < name.Length && char.IsLower(name[i + 1]);
                    // A new word starts after a lower-case letter or digit, or where an acronym
                    // ends ("SQLConnection" becomes "SQL Connection").
                    if (char.IsLower(previous) || char.IsDigit(previous) || (char.IsUpper(previous) && nextIsLower))
                    {
                        text.Append(' ');
                    }
                }
                text.Append(c);
            }
            return text.ToString().Trim();
        }
    }
}

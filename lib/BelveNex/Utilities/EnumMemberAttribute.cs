using System;

namespace BelveNex.Utilities.Attributes
{
    /// <summary>
    /// Marks an enum member with the name of the resource string that gives its display text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumMemberAttribute : Attribute
    {
        public string NameResourceName { get; set; }
    }
}

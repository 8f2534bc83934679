using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace BelveNex.SMC.GUI
{
    /// <summary>
    /// Turns a GroupStyle into a GroupStyleSelector, so a Style setter can give the property lists
    /// their group style (ItemsControl.GroupStyle is a collection, not a dependency property).
    /// GlobalResources.xaml uses it for the lists of PropertyGUIConstruct rows.
    /// </summary>
    public class GroupStyleSelectorExtension : MarkupExtension
    {
        public GroupStyleSelectorExtension()
        {
        }

        public GroupStyleSelectorExtension(GroupStyle groupStyle)
        {
            GroupStyle = groupStyle;
        }

        public GroupStyle GroupStyle { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            GroupStyle groupStyle = GroupStyle;

            return new GroupStyleSelector(delegate(CollectionViewGroup group, int level)
            {
                // The list asks without a group whether to group at all. Groups of other rows get
                // null, so a list keeps its own GroupStyle for them.
                if (group == null || (group.ItemCount > 0 && group.Items[0] is PropertyGUIConstruct))
                    return groupStyle;

                return null;
            });
        }
    }
}

using System.Windows.Media;
using BelveNex.Constructs.v11;

namespace BelveNex.Triggers
{
    /// <summary>
    /// A kind of trigger (condition) the trigger library offers: its type, name, description
    /// and picture.
    /// </summary>
    public class Trigger
    {
        public Trigger(TriggerType triggerType, string name, string description, Drawing picture)
        {
            TriggerType = triggerType;
            Name = name;
            Description = description;
            Picture = picture;
        }

        public TriggerType TriggerType { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public Drawing Picture { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}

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
        private Drawing m_Picture;

        public Trigger(TriggerType triggerType, string name, string description)
        {
            TriggerType = triggerType;
            Name = name;
            Description = description;
        }

        public TriggerType TriggerType { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// A blank placeholder (no artwork ships with the library), made when first asked for, so
        /// the list of triggers can be read where no WPF runs.
        /// </summary>
        public Drawing Picture
        {
            get
            {
                if (m_Picture == null)
                {
                    DrawingGroup picture = new DrawingGroup();
                    picture.Freeze();
                    m_Picture = picture;
                }
                return m_Picture;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

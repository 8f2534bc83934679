using BelveNex.Constructs.v11;

namespace BelveNex.Triggers
{
    /// <summary>
    /// Carries a trigger's settings between a trigger construct and its editor.
    /// </summary>
    public interface IBinder
    {
        /// <summary>
        /// Writes the settings into the trigger construct.
        /// </summary>
        void Save(TriggerConstruct trigger);
    }
}

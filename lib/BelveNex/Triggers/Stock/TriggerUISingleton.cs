using System;
using System.Collections.Generic;
using System.Windows.Media;
using BelveNex.Constructs.v11;
using BelveNex.Triggers.Stock.UI.Editors;
using BelveNex.Triggers.UI;

namespace BelveNex.Triggers.Stock.UI
{
    /// <summary>
    /// The trigger library's one entry point for the console: the triggers it offers, their
    /// pictures, new trigger constructs, editors and binders.
    /// </summary>
    public sealed class TriggerUISingleton
    {
        private static readonly Lazy<TriggerUISingleton> s_Instance = new Lazy<TriggerUISingleton>(() => new TriggerUISingleton());

        private readonly List<Trigger> m_Triggers = new List<Trigger>();

        private TriggerUISingleton()
        {
        }

        public static TriggerUISingleton Instance
        {
            get { return s_Instance.Value; }
        }

        /// <summary>
        /// Loads the triggers the library ships with; until then none is loaded. Loading again
        /// changes nothing.
        /// </summary>
        public void Initialize()
        {
            lock (m_Triggers)
            {
                if (m_Triggers.Count == 0)
                {
                    m_Triggers.AddRange(StockTriggers.Create());
                }
            }
        }

        /// <summary>
        /// The triggers loaded by Initialize.
        /// </summary>
        public IList<Trigger> GetLoadedTriggers()
        {
            return m_Triggers.AsReadOnly();
        }

        /// <summary>
        /// A new brush of the trigger's picture each call, so the caller may change it (its
        /// opacity, for example).
        /// </summary>
        public Brush GetTriggerDrawingBrush(Trigger trigger)
        {
            return new DrawingBrush(trigger.Picture);
        }

        /// <summary>
        /// Whether the licence lets the trigger be used. The licence grants no feature, so no
        /// trigger is active.
        /// </summary>
        public bool IsTriggerActive(Trigger trigger)
        {
            return IsTriggerConstructActive(trigger.TriggerType);
        }

        /// <summary>
        /// Whether the licence lets triggers of the type be used. The licence grants no feature,
        /// so the answer is always no.
        /// </summary>
        public bool IsTriggerConstructActive(TriggerType triggerType)
        {
            return false;
        }

        /// <summary>
        /// A new, enabled construct of the trigger's type, named after the trigger.
        /// </summary>
        public TriggerConstruct CreateTriggerConstruct(Trigger trigger)
        {
            TriggerConstruct construct = new TriggerConstruct();
            construct.ID = Guid.NewGuid().ToString();
            construct.Name = trigger.Name;
            construct.TriggerType = trigger.TriggerType;
            construct.Enabled = true;
            return construct;
        }

        /// <summary>
        /// An edit pane with the editor of the construct's trigger type.
        /// </summary>
        public ITriggerEditPane GetEditor(TriggerConstruct trigger)
        {
            TriggerEditor editor = trigger.TriggerType == TriggerType.Schedule ? new ScheduleEditor() : new TriggerEditor();
            return new TriggerEditPane(editor);
        }

        /// <summary>
        /// A binder holding the settings of the construct's type, as the construct has them.
        /// </summary>
        public IBinder CreateAndInitializeBinder(TriggerConstruct trigger)
        {
            return TriggerBinder.From(trigger);
        }
    }
}

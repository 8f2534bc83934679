// Stand-in for the automation server: the event streams a console session is subscribed to.
using BelveNex.Constructs.v11;

namespace BelveNex.ServerStandIn
{
    public partial class AutomationServer
    {
        public EventSubscriptionTypes GeneralEventSubscription { get; private set; }
        public EventSubscriptionTypes ExecutionEventSubscription { get; private set; }
        public EventSubscriptionTypes AuditEventSubscription { get; private set; }

        /// <summary>
        /// Sets which general, execution and audit events this session is sent.
        /// </summary>
        public void Subscribe(EventSubscriptionTypes general, EventSubscriptionTypes execution, EventSubscriptionTypes audit)
        {
            GeneralEventSubscription = general;
            ExecutionEventSubscription = execution;
            AuditEventSubscription = audit;
        }
    }
}

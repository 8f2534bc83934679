namespace BelveNex.Utilities.v11
{
    public static class InfoManagerConstants
    {
        /// <summary>
        /// The redirection target of the product's updates page (appended to the redirection
        /// address).
        /// </summary>
        public const string BPA_LINKTOWEBSITE_TARGET_UPDATES = "updates";

        /// <summary>
        /// Off: execution reports measure each event by its own start, end and duration and keep
        /// only events of objects in the repository. On: they group events by transaction and
        /// measure an instance by the spread of its events' start times.
        /// </summary>
        public const bool MASTER_SWITCH = false;
    }
}

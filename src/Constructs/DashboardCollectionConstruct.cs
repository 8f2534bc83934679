/*
 * Stores a list of dashboard views, saves and restores that list through DataContractSerializer,
 * and turns dashboard enum values into display text. RestoreViews and SerializeViews are the two
 * ends of one round trip: a stream written by SerializeViews is the input RestoreViews expects,
 * and both catch serializer exceptions instead of passing them to the caller. The
 * GetLocalizedFieldName overloads share one pattern: a switch picks the matching string from R,
 * and any value without a case yields an empty string.
 */
namespace BelveNex.SMC.GUI.Constructs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.IO;

    using BelveNex.Resources.SMC.GUI;

    [Serializable()]
    public class DashboardCollectionConstruct : List<DashboardViewConstruct>
    {
        /// <summary>
        /// Deserializes a Dashboard Collection Construct from a Stream.
        /// </summary>
        /// <param name="stream">Stream to be deserialized</param>
        /// <returns>DashboardCollectionConstruct of views</returns>
        public static DashboardCollectionConstruct RestoreViews(Stream stream)
        {
            // The serializer is created inside the try, so a failure while building it for this
            // type also ends in the null return below.
            DataContractSerializer serializer = null;

            // Any exception, such as malformed or truncated data or a root element of another
            // type, ends in a null return, so callers must check for null before using the result.
            try
            {
                // Restore 'views' from serialized stream
                serializer = new DataContractSerializer(typeof(DashboardCollectionConstruct));
                // ReadObject reads from the stream's current position. The caller owns the stream,
                // and this method neither closes nor rewinds it.
                return (DashboardCollectionConstruct)serializer.ReadObject(stream);
            }
            catch (Exception)
            {
                // Safely handle restore failure scenario
                return null;
            }

        }

        /// <summary>
        /// Writes this list, with every view and item it holds, as XML to the given stream at its
        /// current position, and leaves the stream open for the caller.
        /// </summary>
        public void SerializeViews(Stream stream)
        {
            DataContractSerializer serializer = null;

            // Exceptions from the serializer or the stream are caught and the method returns
            // normally, so the caller gets no signal that the write failed.
            try
            {
                // Save Dashboard Collection 'views' in serialized stream
                serializer = new DataContractSerializer(typeof(DashboardCollectionConstruct));
                serializer.WriteObject(stream, this);
                return;
            }
            catch
            {
                // Safely handle save failure scenario
                stream = null;
                return;
            }
        }

        /// <summary>
        /// Maps a list time range to its display text. Each of the four named ranges has a string,
        /// and any other value returns an empty string.
        /// </summary>
        public static string GetLocalizedFieldName(ListScope listScope)
        {
            string returnValue = string.Empty;

            switch (listScope)
            {
                case ListScope.Last_Hour:
                    returnValue = R.DashboardListsLastHour;
                    break;

                case ListScope.Last_Day:
                    returnValue = R.DashboardListsLastDay;
                    break;

                case ListScope.Last_Week:
                    returnValue = R.DashboardListsLastWeek;
                    break;

                case ListScope.Last_Month:
                    returnValue = R.DashboardListsLastMonth;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Maps a gauge style to its display text. Any value outside the five handled styles
        /// returns an empty string.
        /// </summary>
        public static string GetLocalizedFieldName(CounterControlType counterControlType)
        {
            string returnValue = string.Empty;

            switch (counterControlType)
            {
                case CounterControlType.CircularGauge:
                    returnValue = R.DashboardCountersGaugeCircular;
                    break;

                case CounterControlType.Digital:
                    returnValue = R.DashboardCountersGaugeDigital;
                    break;

                case CounterControlType.LinearGauge:
                    returnValue = R.DashboardCountersGaugeLinear;
                    break;

                case CounterControlType.SemiCircularGauge:
                    returnValue = R.DashboardCountersGaugeSemiCircular;
                    break;

                case CounterControlType.Timeline:
                    returnValue = R.DashboardCountersGaugeTimeLine;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Uses the common colour names from R for Blue, Gray, Green, Red and White. Any other
        /// value gives an empty string.
        /// </summary>
        public static string GetLocalizedFieldName(DashboardThemesColor dashboardThemesColor)
        {
            string returnValue = string.Empty;

            switch (dashboardThemesColor)
            {
                case DashboardThemesColor.Blue:
                    returnValue = R.CommonColorBlue;
                    break;

                case DashboardThemesColor.Gray:
                    returnValue = R.CommonColorGray;
                    break;

                case DashboardThemesColor.Green:
                    returnValue = R.CommonColorGreen;
                    break;

                case DashboardThemesColor.Red:
                    returnValue = R.CommonColorRed;
                    break;

                case DashboardThemesColor.White:
                    returnValue = R.CommonColorWhite;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Maps a counter theme shape to display text. Three shapes are handled, and any other
        /// value returns an empty string.
        /// </summary>
        public static string GetLocalizedFieldName(DashboardThemesType dashboardThemesType)
        {
            string returnValue = string.Empty;

            switch (dashboardThemesType)
            {
                case DashboardThemesType.Circular:
                    returnValue = R.DashboardCountersThemeCircular;
                    break;

                case DashboardThemesType.Clipped_Rectangle:
                    returnValue = R.DashboardCountersThemeClippedRectangle;
                    break;

                case DashboardThemesType.Rounded_Rectangle:
                    returnValue = R.DashboardCountersThemeRoundedRectangle;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Maps a server type to display text. Only Execution and Management have strings, so any
        /// other value yields an empty string.
        /// </summary>
        public static string GetLocalizedFieldName(ServerType serverType)
        {
            string returnValue = string.Empty;

            switch (serverType)
            {
                case ServerType.Execution:
                    returnValue = R.DashboardCountersServerTypeExecution;
                    break;

                case ServerType.Management:
                    returnValue = R.DashboardCountersServerTypeManagement;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Maps each of the twelve dashboard item types handled below to its display title. A type
        /// without a case here returns an empty string, so a newly added item type needs its own
        /// case to show a title.
        /// </summary>
        public static string GetLocalizedFieldName(DashboardItemType dashboardItemType)
        {
            string returnValue = string.Empty;

            switch (dashboardItemType)
            {
                case DashboardItemType.Server_CPU_Usage:
                    returnValue = R.DashboardItemTypeServerCPUUsage;
                    break;

                case DashboardItemType.Connected_Agents:
                    returnValue = R.DashboardItemTypeConnectedAgents;
                    break;

                case DashboardItemType.Server_Handles:
                    returnValue = R.DashboardItemTypeServerHandles;
                    break;

                case DashboardItemType.Lifetime_Workflows:
                    returnValue = R.DashboardItemTypeLifetimeWorkflows;
                    break;

                case DashboardItemType.Peak_Workflows:
                    returnValue = R.DashboardItemTypePeakWorkflows;
                    break;

                case DashboardItemType.Server_Private_Memory:
                    returnValue = R.DashboardItemTypeServerPrivateMemory;
                    break;

                case DashboardItemType.Queued_Workflows:
                    returnValue = R.DashboardItemTypeQueuedWorkflows;
                    break;

                case DashboardItemType.Recent_Tasks:
                    returnValue = R.DashboardItemTypeRecentTasks;
                    break;

                case DashboardItemType.Recent_Workflows:
                    returnValue = R.DashboardItemTypeRecentWorkflows;
                    break;

                case DashboardItemType.Server_Threads:
                    returnValue = R.DashboardItemTypeServerThreads;
                    break;

                case DashboardItemType.Running_Workflows:
                    returnValue = R.DashboardItemTypeRunningWorkflows;
                    break;

                case DashboardItemType.Server_Workingset_Memory:
                    returnValue = R.DashboardItemTypeServerWorkingsetMemory;
                    break;
            }

            return returnValue;
        }
    }
}

using System.Diagnostics;

namespace BelveNex.Utilities.v11
{
    public static class HelpManager
    {
        /// <summary>
        /// The redirection target of the product's help pages.
        /// </summary>
        private const string HelpTarget = "help";

        /// <summary>
        /// Opens the help page of the topic in the user's browser: the product's redirection
        /// address with the help target and the topic's name.
        /// </summary>
        public static void OpenTopic(HelpTopics topic)
        {
            string url = InfoManager.GetBaseRedirectionUrl() + HelpTarget + "&topic=" + topic.ToString();

            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }
    }
}

// Stand-in for Actipro Docking's DockSiteLayoutSerializer: saves which tool windows of a dock
// site are open, by name, as a small XML document, and opens and closes them again from it.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    public class DockSiteLayoutSerializer
    {
        private const string RootName = "DockSiteLayout";
        private const string WindowName = "ToolWindow";

        public void SaveToStream(Stream stream, DockSite dockSite)
        {
            XElement root = new XElement(RootName,
                dockSite.ToolWindows.Select((window, index) => new XElement(WindowName,
                    new XAttribute("Name", NameOf(window, index)),
                    new XAttribute("IsOpen", window.IsOpen))));

            new XDocument(root).Save(stream);
        }

        /// <summary>
        /// Opens and closes the site's tool windows as the layout says. Windows the layout does
        /// not name are left as they are.
        /// </summary>
        public void LoadFromStream(Stream stream, DockSite dockSite)
        {
            XElement root = XDocument.Load(stream).Root;
            if (root == null || root.Name != RootName)
                throw new InvalidDataException("The stream does not hold a dock site layout.");

            var windows = dockSite.ToolWindows;
            for (int i = 0; i < windows.Count; i++)
            {
                string name = NameOf(windows[i], i);
                XElement saved = root.Elements(WindowName).FirstOrDefault(e => (string)e.Attribute("Name") == name);
                if (saved == null)
                    continue;

                if ((bool)saved.Attribute("IsOpen"))
                    windows[i].Open();
                else
                    windows[i].Close();
            }
        }

        /// <summary>
        /// A window without a name is known by its place in the site.
        /// </summary>
        private static string NameOf(ToolWindow window, int index)
        {
            return string.IsNullOrEmpty(window.Name) ? "#" + index.ToString(System.Globalization.CultureInfo.InvariantCulture) : window.Name;
        }
    }
}

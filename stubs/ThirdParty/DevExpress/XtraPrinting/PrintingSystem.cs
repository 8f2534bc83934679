// Stand-in for DevExpress.XtraPrinting.PrintingSystem: holds the pages a link built and tells
// listeners when they are ready.
using System;
using System.Windows.Documents;

namespace DevExpress.XtraPrinting
{
    public class PrintingSystem
    {
        public event EventHandler AfterBuildPages;

        internal FixedDocument Document { get; private set; }
        internal string DocumentName { get; private set; }
        internal bool Landscape { get; private set; }

        internal void SetDocument(FixedDocument document, string documentName, bool landscape)
        {
            Document = document;
            DocumentName = documentName;
            Landscape = landscape;
            if (AfterBuildPages != null)
            {
                AfterBuildPages(this, EventArgs.Empty);
            }
        }
    }
}

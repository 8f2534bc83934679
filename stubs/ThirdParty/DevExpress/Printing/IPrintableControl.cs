// Stand-in for DevExpress.Xpf.Printing.IPrintableControl: a control that can lay its own content
// out on printed pages for a PrintableControlLink.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Xpf.Printing
{
    public interface IPrintableControl
    {
        /// <summary>
        /// Returns one element per page, each filling at most the given printable area.
        /// </summary>
        IList<FrameworkElement> CreatePrintPages(Size area);
    }
}

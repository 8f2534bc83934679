// Stand-in for DevExpress.Xpf.Printing.PrintableControlLink: prints a control that lays itself out
// on pages (IPrintableControl), such as a grid's TableView.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Xpf.Printing
{
    public class PrintableControlLink : LinkBase
    {
        private readonly IPrintableControl control;

        public PrintableControlLink(IPrintableControl control)
        {
            this.control = control;
        }

        internal override IList<FrameworkElement> CreatePages(Size area)
        {
            return control.CreatePrintPages(area);
        }
    }
}

// Stand-in for DevExpress.Xpf.Printing.SimpleLink and CreateAreaEventArgs: prints DetailCount
// details, each the data a CreateDetail handler supplies, shown through DetailTemplate (whose
// DataContext offers that data as Content) and flowed down the pages.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Printing
{
    public class SimpleLink : LinkBase
    {
        public event EventHandler<CreateAreaEventArgs> CreateDetail;

        public int DetailCount { get; set; }

        public DataTemplate DetailTemplate { get; set; }

        internal override IList<FrameworkElement> CreatePages(Size area)
        {
            List<FrameworkElement> pages = new List<FrameworkElement>();
            StackPanel page = null;
            double used = 0;

            for (int i = 0; i < DetailCount; i++)
            {
                CreateAreaEventArgs args = new CreateAreaEventArgs();
                if (CreateDetail != null)
                {
                    CreateDetail(this, args);
                }

                ContentPresenter detail = new ContentPresenter { Content = new DetailData(args.Data), ContentTemplate = DetailTemplate };
                detail.Measure(area);
                double height = detail.DesiredSize.Height;

                if (page == null || (used > 0 && used + height > area.Height))
                {
                    page = new StackPanel();
                    pages.Add(page);
                    used = 0;
                }
                page.Children.Add(detail);
                used += height;
            }

            if (pages.Count == 0)
            {
                pages.Add(new StackPanel());
            }
            return pages;
        }

        /// <summary>
        /// What a detail template binds to.
        /// </summary>
        private sealed class DetailData
        {
            public DetailData(object content)
            {
                Content = content;
            }

            public object Content { get; private set; }
        }
    }

    public class CreateAreaEventArgs : EventArgs
    {
        internal CreateAreaEventArgs()
        {
        }

        /// <summary>
        /// The data a detail shows; the handler sets it.
        /// </summary>
        public object Data { get; set; }
    }
}

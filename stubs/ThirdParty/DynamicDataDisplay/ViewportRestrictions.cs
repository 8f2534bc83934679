// Stand-in for DynamicDataDisplay's viewport restrictions
// (Microsoft.Research.DynamicDataDisplay.ViewportRestrictions): the rules that turn the bounds
// of a plotter's data into the area it shows.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.ViewportRestrictions
{
    /// <summary>
    /// Shows the data with the value axis starting at zero (or below, for negative values) and a
    /// little room above the highest value. Bounds without width or height get some.
    /// </summary>
    public class DataBoundsRestriction
    {
        private const double TopMargin = 0.05;

        public Rect Apply(Rect dataBounds)
        {
            double left = dataBounds.Left;
            double right = dataBounds.Right;
            if (right <= left)
            {
                left -= 1;
                right += 1;
            }

            double bottom = System.Math.Min(0, dataBounds.Top);
            double top = System.Math.Max(0, dataBounds.Bottom);
            if (top <= bottom)
                top = bottom + 1;
            top += (top - bottom) * TopMargin;

            return new Rect(new Point(left, bottom), new Point(right, top));
        }
    }
}

/*
 * Exposes chart option lists for binding: all Bar2DLabelPosition values and DevExpress's
 * predefined Bar2DKind entries.
 */
using System.Collections.Generic;
using System.Linq;

using BelveNex.SMC.GUI.Properties;

using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;

namespace BelveNex.SMC.GUI.Utilities
{
    class ChartUtilities
    {
        public IEnumerable<Bar2DLabelPosition> Bar2DLabelPositions
        {
            // GetValues returns an untyped Array, and Cast gives the typed sequence.
            get { return System.Enum.GetValues(typeof(Bar2DLabelPosition)).Cast<Bar2DLabelPosition>(); }
        }

        public IEnumerable<Bar2DKind> PredefinedBar2DKinds
        {
            get { return Bar2DModel.GetPredefinedKinds(); }
        }
    }
}

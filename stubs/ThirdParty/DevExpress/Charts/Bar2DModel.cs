// Stand-in for DevExpress.Xpf.Charts' bar options listed by the console: the positions a bar's label
// can take and the predefined kinds of bar model.
using System.Collections.Generic;

namespace DevExpress.Xpf.Charts
{
    public enum Bar2DLabelPosition
    {
        Outside,
        Center,
        Inside,
    }

    /// <summary>
    /// A named kind of bar model.
    /// </summary>
    public class Bar2DKind
    {
        private readonly string name;

        internal Bar2DKind(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public abstract class Bar2DModel
    {
        public static IEnumerable<Bar2DKind> GetPredefinedKinds()
        {
            return new[]
            {
                new Bar2DKind("Simple"),
                new Bar2DKind("Bordered"),
                new Bar2DKind("Flat"),
                new Bar2DKind("Gradient"),
                new Bar2DKind("Glass"),
            };
        }
    }
}

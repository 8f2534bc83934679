// Stand-in for Actipro's Unit (ActiproSoftware.Windows.Data): a size given as a percentage of
// the size of the element it belongs to, so that it holds when the element is resized.
namespace ActiproSoftware.Windows.Data
{
    public struct Unit
    {
        private Unit(double value)
        {
            Value = value;
        }

        /// <summary>The percentage.</summary>
        public double Value { get; }

        public static Unit Percentage(double value)
        {
            return new Unit(value);
        }
    }
}

namespace BelveNex.SMC.GUI.Constructs
{
    /// <summary>
    /// The executions of one object, summed up for the execution charts: how many ended in each
    /// result, and the shortest, longest and average run in seconds over Count runs. Minimum and
    /// Maximum start at double.MaxValue and double.MinValue, so the first run sets both.
    /// </summary>
    public class ChartViewExecutionsConstruct
    {
        public ChartViewExecutionsConstruct()
        {
            Name = string.Empty;
            Minimum = double.MaxValue;
            Maximum = double.MinValue;
        }

        /// <summary>
        /// The object's path and name; the chart's argument.
        /// </summary>
        public string Name { get; set; }

        public int Success { get; set; }

        public int Failure { get; set; }

        public int Stopped { get; set; }

        public int Aborted { get; set; }

        public int TimedOut { get; set; }

        public double Minimum { get; set; }

        public double Maximum { get; set; }

        public double Average { get; set; }

        public int Count { get; set; }
    }
}

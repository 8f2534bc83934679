namespace BelveNex.SMC.GUI.Dashboard
{
    /// <summary>
    /// The choices of a counter widget's cboGaugeMax, by item index: Automatic scales to the value,
    /// the others fix the scale's maximum. The values must stay equal to the combo indexes.
    /// </summary>
    public enum DashboardGaugeMax
    {
        Automatic = 0,
        TenMax = 1,
        FiftyMax = 2,
        HundredMax = 3,
        FiveHundredMax = 4
    }
}

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// Imported with "using static" by GenericViewModel; nothing in the console calls a member of
    /// it, so it holds none.
    /// </summary>
    public static class Check
    {
    }
}

namespace LanlaZa.Mobile.DataStructures.Settings
{
    /// <summary>
    /// How far back cases are kept.
    /// </summary>
    public enum CutOffDate
    {
        Week,
        TwoWeeks,
        Month,
        TwoMonths,
        TwoYears
    }
}

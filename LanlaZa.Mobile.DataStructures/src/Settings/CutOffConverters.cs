namespace LanlaZa.Mobile.DataStructures.Settings
{
    /// <summary>
    /// A cut-off date and its position in the cut-off lists (CutoffsArray), which follow the enum's order.
    /// </summary>
    public static class CutOffConverters
    {
        public static int CutoffDateToInt(this CutOffDate cutoff) => (int)cutoff;

        public static CutOffDate IntToCutoffDate(this int position) => (CutOffDate)position;
    }
}

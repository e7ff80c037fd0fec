/*
 * Two sort directions. Descending is 0, so it is the default value.
 */
namespace LanlaZa.Mobile.Managers
{
    public enum SortingOrder
    {
        Descending = 0x0,
        Ascending = 0x1
    }
}

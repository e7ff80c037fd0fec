namespace LanlaZa.Mobile.DataStructures.ThreeD
{
    /// <summary>
    /// Mark on a vertex or facet; FacetModel does not store it.
    /// </summary>
    public enum GeometryMark
    {
        None
    }
}

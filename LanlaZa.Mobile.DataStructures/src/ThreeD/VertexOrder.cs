namespace LanlaZa.Mobile.DataStructures.ThreeD
{
    /// <summary>
    /// Which corner of a facet a vertex is.
    /// </summary>
    public enum VertexOrder
    {
        vOrder0,
        vOrder1,
        vOrder2
    }
}

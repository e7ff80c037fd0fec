namespace LanlaZa.Mobile.DataStructures.ThreeD
{
    using Algebra;

    /// <summary>
    /// The mesh calls a reader makes to fill a model.
    /// </summary>
    public interface IFacetModel
    {
        int VertexCount { get; }
        void Clear();
        int VertexCreate(Vector3f point);
        int FacetCreate(int v0, int v1, int v2);
    }

    /// <summary>
    /// Data attached to vertices of a mesh.
    /// </summary>
    public interface IAttachedVertexData<T>
    {
        T GetT();
    }

    /// <summary>
    /// Data attached to facets of a mesh.
    /// </summary>
    public interface IAttachedFacetData<T>
    {
    }

    public interface IVertexHandle
    {
    }

    public interface IFacetHandle
    {
    }

    public interface IMinimalVertex
    {
    }

    public interface IMinimalFacet
    {
    }

    public interface IHasNormal
    {
    }

    public interface IHasMark
    {
    }
}

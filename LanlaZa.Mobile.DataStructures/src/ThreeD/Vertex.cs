/*
 * Mesh vertex that records, for each facet using it, which corner (0, 1 or 2) it is in that facet.
 * It also keeps the connected facet IDs in the order they were added.
 */
namespace LanlaZa.Mobile.DataStructures.ThreeD
{
    using Algebra;
    using System.Collections.Generic;

    public class Vertex : IVertexHandle, IMinimalVertex, IHasMark
    {
        public Vertex()
        {
            VertexOrders = new Dictionary<int, VertexOrder>();
            ConnectedFacetIDs = new List<int>();
        }
        public Vector3f Pt { get; set; }
        public Dictionary<int, VertexOrder> VertexOrders;
        public List<int> ConnectedFacetIDs { get; set; }

        public VertexOrder GetVertexOrderForFacetID(int facetID)
        {
            // Throws KeyNotFoundException for a facet that does not use this vertex.
            return VertexOrders[facetID];
        }

        /// <summary>
        /// Adding the same facet ID twice throws ArgumentException from Dictionary.Add before
        /// ConnectedFacetIDs changes.
        /// </summary>
        public void AddVertexOrderForFacetID(VertexOrder vertexFacetRelation, int facetID)
        {
            VertexOrders.Add(facetID, vertexFacetRelation);
            ConnectedFacetIDs.Add(facetID);
        }

        public T GetData<T>(IAttachedVertexData<T> att)
        {
            return att.GetT();
        }

        public void SetData<T>(IAttachedVertexData<T> att, T value)
        {

        }

        public GeometryMark Mark { get; set; }
    }
}

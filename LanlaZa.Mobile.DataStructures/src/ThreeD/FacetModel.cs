/*
 * Indexed triangle mesh. Verts holds positions, Tris holds facets that name three vertex indices,
 * and Normals holds one normal per vertex at the same index as in Verts. Every way of adding a
 * vertex appends to Verts and Normals together. FacetCreate stores the facet, records each corner
 * in a lazily created Vertex in VertexByFacetIndex, and adds the facet normal into the three
 * vertex normals. NormalizeAllNormals then turns those sums into unit normals.
 */
namespace LanlaZa.Mobile.DataStructures.ThreeD
{
    using Algebra;
    using System.Collections.Generic;

    /// <summary>
    /// One triangle: V0Idx to V2Idx index into FacetModel.Verts, and the order of the corners sets
    /// which way Normal points.
    /// </summary>
    public class Facet : IFacetHandle, IMinimalFacet, IHasNormal, IHasMark
    {
        /// <summary>
        /// Facet id (internal, 0-based index in Tris)
        /// </summary>
        public int Index { get; set; }

        public int V0Idx { get; set; }
        public int V1Idx { get; set; }
        public int V2Idx { get; set; }

        public Vector2f UV0 { get; set; }
        public Vector2f UV1 { get; set; }
        public Vector2f UV2 { get; set; }

        public T GetData<T>(IAttachedFacetData<T> att)
        {
            return default(T);
        }

        public void SetData<T>(IAttachedFacetData<T> att, T value)
        {
        }

        public Vector3f Normal { get; set; }
        public GeometryMark Mark { get; set; }
    }

    public class FacetModel : IFacetModel
    {
        public List<Facet> Tris { get; set; }
        public List<Vector3f> Verts { get; set; }
        public List<Vector3f> Normals { get; set; }
        /// <summary>
        /// Keyed by vertex index into Verts; an entry exists only once some facet uses that index.
        /// </summary>
        public Dictionary<int, Vertex> VertexByFacetIndex { get; set; }
        public List<TextureContainer> TextureObjects { get; set; }
        public List<Spline> Splines { get; set; }

        public IEnumerable<Vertex> Vertices { get { return VertexByFacetIndex.Values; } }
        public List<Facet> Facets { get { return Tris; } }

        public bool HasTexture { get; private set; }
        /// <summary>
        /// Verts is presized from vertexCount, and TextureObjects stays null until AddTextureObject
        /// runs.
        /// </summary>
        public FacetModel(int facetCount, int vertexCount)
        {
            Tris = new List<Facet>();
            VertexByFacetIndex = new Dictionary<int, Vertex>();
            Verts = new List<Vector3f>(vertexCount);
            Normals = new List<Vector3f>(facetCount);
            Splines = new List<Spline>();
        }

        /// <summary>
        /// Throws KeyNotFoundException for a vertex that no facet references yet, even if it exists
        /// in Verts.
        /// </summary>
        public Vertex GetVertex(int id)
        {
            return this.VertexByFacetIndex[id];
        }

        public Facet GetFacet(int id)
        {
            return this.Tris[id];
        }

        public int VertexCount => Verts.Count;

        public int FacetCount { get { return Tris.Count; } }

        /// <summary>
        /// Setting Capacity to 0 after Clear releases the backing arrays; Splines, TextureObjects
        /// and HasTexture are left as they are.
        /// </summary>
        public void Clear()
        {
            Tris.Clear();
            Tris.Capacity = 0;
            Verts.Clear();
            Verts.Capacity = 0;
            Normals.Clear();
            Normals.Capacity = 0;
            VertexByFacetIndex.Clear();
        }

        public Vector3f CenterOfMassList { get; set; }

        /// <summary>
        /// Adding a zero normal alongside keeps Normals aligned with Verts, which FacetCreate needs
        /// when it sums normals by vertex index. With five vertices already present, the new one
        /// gets index 5.
        /// </summary>
        public int VertexCreate(Vector3f point)
        {
            Verts.Add(point);
            Normals.Add(new Vector3f(0, 0, 0));
            return Verts.Count - 1;
        }

        public int VertexCreate(Vector3f point, GeometryMark mark)
        {
            return this.VertexCreate(point);
        }

        /// <summary>
        /// v0, v1 and v2 must be existing indices into Verts and Normals; otherwise a list indexer
        /// throws after the facet is already in Tris.
        /// </summary>
        public int FacetCreate(int v0, int v1, int v2)
        {
            var f = new Facet();
            // Index is read before the add, so the first facet gets 0.
            f.Index = Tris.Count;
            f.V0Idx = v0;
            f.V1Idx = v1;
            f.V2Idx = v2;
            Tris.Add(f);

            Vertex vert0;
            // Reuses the Vertex for an index that an earlier facet already used; otherwise it
            // builds one from a copy of the position.
            if (this.VertexByFacetIndex.ContainsKey(v0))
                vert0 = this.VertexByFacetIndex[v0];
            else
            {
                vert0 = new Vertex();
                vert0.Pt = new Vector3f(Verts[v0].X, Verts[v0].Y, Verts[v0].Z);
            }
            vert0.AddVertexOrderForFacetID(VertexOrder.vOrder0, f.Index);

            Vertex vert1;
            if (this.VertexByFacetIndex.ContainsKey(v1))
                vert1 = this.VertexByFacetIndex[v1];
            else
            {
                vert1 = new Vertex();
                vert1.Pt = new Vector3f(Verts[v1].X, Verts[v1].Y, Verts[v1].Z);
            }
            vert1.AddVertexOrderForFacetID(VertexOrder.vOrder1, f.Index);

            Vertex vert2;
            if (this.VertexByFacetIndex.ContainsKey(v2))
                vert2 = this.VertexByFacetIndex[v2];
            else
            {
                vert2 = new Vertex();
                vert2.Pt = new Vector3f(Verts[v2].X, Verts[v2].Y, Verts[v2].Z);
            }
            vert2.AddVertexOrderForFacetID(VertexOrder.vOrder2, f.Index);

            // New Vertex objects are stored only here, after all three corners are recorded.
            if (!VertexByFacetIndex.ContainsKey(v0))
            {
                this.VertexByFacetIndex.Add(v0, vert0);
            }
            if (!VertexByFacetIndex.ContainsKey(v1))
            {
                this.VertexByFacetIndex.Add(v1, vert1);
            }
            if (!VertexByFacetIndex.ContainsKey(v2))
            {
                this.VertexByFacetIndex.Add(v2, vert2);
            }

            // The facet normal is the normalized cross product of the edges leaving v0. For
            // (0,0,0), (1,0,0) and (0,1,0) it is (0,0,1), and swapping v1 and v2 gives (0,0,-1).
            Vector3f v0_v1 = new Vector3f(this.Verts[v1].X - this.Verts[v0].X, this.Verts[v1].Y - this.Verts[v0].Y, this.Verts[v1].Z - this.Verts[v0].Z);
            Vector3f v0_v2 = new Vector3f(this.Verts[v2].X - this.Verts[v0].X, this.Verts[v2].Y - this.Verts[v0].Y, this.Verts[v2].Z - this.Verts[v0].Z);
            var normal = v0_v1.Cross(v0_v2);
            normal.NormalizeThis();
            f.Normal = normal;

            // Each corner's normal gains the unit facet normal, so a vertex shared by three facets
            // holds the sum of three normals until NormalizeAllNormals runs.
            if (this.Normals != null)
            {
                this.Normals[v0].X = this.Normals[v0].X + normal.X;
                this.Normals[v0].Y = this.Normals[v0].Y + normal.Y;
                this.Normals[v0].Z = this.Normals[v0].Z + normal.Z;
                Normals[v1].X = this.Normals[v1].X + normal.X;
                Normals[v1].Y = this.Normals[v1].Y + normal.Y;
                Normals[v1].Z = this.Normals[v1].Z + normal.Z;
                Normals[v2].X = this.Normals[v2].X + normal.X;
                Normals[v2].Y = this.Normals[v2].Y + normal.Y;
                Normals[v2].Z = this.Normals[v2].Z + normal.Z;
            }

            return f.Index;
        }


        /// <summary>
        /// Both overloads drop the mark, and the next one also drops the given normal, recomputing
        /// it from the positions.
        /// </summary>
        public int FacetCreate(int v0, int v1, int v2, GeometryMark mark)
        {
            return this.FacetCreate(v0, v1, v2);
        }

        public int FacetCreate(int v0, int v1, int v2, GeometryMark mark, Vector3f normal)
        {
            return this.FacetCreate(v0, v1, v2);
        }

        public void AddTextureObject(TextureContainer textureContainer)
        {
            if (this.TextureObjects == null)
                this.TextureObjects = new List<TextureContainer>();

            this.TextureObjects.Add(textureContainer);
            this.HasTexture = true;
        }

        /// <summary>
        /// Call this after all facets exist so that each accumulated sum becomes a unit normal; it
        /// walks Verts.Count entries of Normals.
        /// </summary>
        public void NormalizeAllNormals()
        {
            if (this.Normals != null && this.Verts.Count > 0)
            {
                for (int i = 0; i < this.Verts.Count; i++)
                {
                    this.Normals[i].Normalize();
                }
            }
        }

        /// <summary>
        /// Each source facet gets three fresh vertices with no sharing. Two source facets that
        /// share an edge add six vertices and two facets, and each new vertex normal comes from its
        /// single facet only.
        /// </summary>
        public void Append(FacetModel model)
        {
            var facets = model.Facets;
            for (int i = 0; i < facets.Count; i++)
            {
                int v0 = facets[i].V0Idx;
                int v1 = facets[i].V1Idx;
                int v2 = facets[i].V2Idx;
                Vector3f vert0 = model.Verts[v0];
                Vector3f vert1 = model.Verts[v1];
                Vector3f vert2 = model.Verts[v2];

                int newV0 = this.AddVertexCoord(vert0);
                int newV1 = this.AddVertexCoord(vert1);
                int newV2 = this.AddVertexCoord(vert2);
                FacetCreate(newV0, newV1, newV2);
            }
        }

        /// <summary>
        /// Appends all positions, then one zero normal per position, keeping the two lists aligned;
        /// the first new index is the VertexCount from before the call.
        /// </summary>
        public void AddVertexCoords(List<Vector3f> verts)
        {
            for (int i = 0; i < verts.Count; i++)
            {
                Verts.Add(verts[i]);
            }

            for (int i = 0; i < verts.Count; i++)
            {
                Normals.Add(new Vector3f(0, 0, 0));
            }
        }


        public int AddVertexCoord(Vector3f vert)
        {
            Verts.Add(vert);
            Normals.Add(new Vector3f(0, 0, 0));
            return Verts.Count - 1;
        }
    }

    /// <summary>
    /// Texture coordinates for a facet's three corners, read by index 0 to 2; any other index
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public struct FacetTextureCoordinates
    {
        public Vector2f UV0;
        public Vector2f UV1;
        public Vector2f UV2;

        public Vector2f this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return UV0;
                    case 1:
                        return UV1;
                    case 2:
                        return UV2;
                    default:
                        throw new System.ArgumentOutOfRangeException("Texture coordinates are given in 3D");
                }
            }
        }
    }
}

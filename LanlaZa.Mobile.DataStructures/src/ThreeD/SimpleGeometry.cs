namespace LanlaZa.Mobile.DataStructures.ThreeD
{
    using System;
    using Algebra;

    /// <summary>
    /// Simple meshes built from points, e.g. the tubes a margin line is drawn with.
    /// </summary>
    public static class SimpleGeometry
    {
        /// <summary>
        /// Open tube of the given radius from one point to another, with slices facets around;
        /// closed with a fan at each end when caps is set. Throws on a zero-length axis.
        /// </summary>
        public static FacetModel ConstructCylinder(Vector3f from, Vector3f to, float radius, int slices, bool caps)
        {
            var axis = to - from;
            if (axis.Length() <= LinearAlgebraBasic.EpsilonSingleWeak || slices < 3)
                throw new ArgumentException("A cylinder needs two distinct points and at least three slices");

            var u = LinearAlgebraLib.MakeOrthogonalVector(axis).Normalize();
            var v = axis.Cross(u).Normalize();
            var model = new FacetModel(2 * slices, 2 * slices);
            for (int i = 0; i < slices; i++)
            {
                var angle = 2 * Math.PI * i / slices;
                var c = (float)(Math.Cos(angle) * radius);
                var s = (float)(Math.Sin(angle) * radius);
                var offset = new Vector3f(u.X * c + v.X * s, u.Y * c + v.Y * s, u.Z * c + v.Z * s);
                model.VertexCreate(new Vector3f(from.X + offset.X, from.Y + offset.Y, from.Z + offset.Z));
                model.VertexCreate(new Vector3f(to.X + offset.X, to.Y + offset.Y, to.Z + offset.Z));
            }

            for (int i = 0; i < slices; i++)
            {
                int b0 = 2 * i, t0 = b0 + 1;
                int b1 = 2 * ((i + 1) % slices), t1 = b1 + 1;
                model.FacetCreate(b0, b1, t1);
                model.FacetCreate(b0, t1, t0);
            }

            if (caps)
            {
                int bottom = model.VertexCreate(new Vector3f(from.X, from.Y, from.Z));
                int top = model.VertexCreate(new Vector3f(to.X, to.Y, to.Z));
                for (int i = 0; i < slices; i++)
                {
                    int next = (i + 1) % slices;
                    model.FacetCreate(bottom, 2 * next, 2 * i);
                    model.FacetCreate(top, 2 * i + 1, 2 * next + 1);
                }
            }

            return model;
        }
    }
}

using LanlaZa.Mobile.DataStructures.Algebra;
using Silk.NET.Maths;

namespace LanlaZa.Mobile.ThreeD.Converters
{
    /// <summary>
    /// Conversions between the model data's types and Silk.NET.Maths.
    /// </summary>
    public static class GLMTypeConversions
    {
        /// <summary>
        /// Same layout as the affine matrix (Mrc = Erc): the linear part in the upper 3x3 and the
        /// translation in column 4 (M14..M34), last row 0,0,0,1.
        /// </summary>
        public static Matrix4X4<float> ToMatrix4(MatrixAffine4x4f m)
        {
            return new Matrix4X4<float>(
                m.E00, m.E01, m.E02, m.E03,
                m.E10, m.E11, m.E12, m.E13,
                m.E20, m.E21, m.E22, m.E23,
                0, 0, 0, 1);
        }

        /// <summary>
        /// Unit axis and angle in radians of a rotation quaternion; no rotation gives the x axis
        /// and angle 0.
        /// </summary>
        public static void ToAxisAngle(Quaternion<float> q, out Vector3D<float> axis, out float angle)
        {
            q = Quaternion<float>.Normalize(q);
            angle = 2 * MathF.Acos(Math.Clamp(q.W, -1f, 1f));
            var s = MathF.Sqrt(Math.Max(0f, 1 - q.W * q.W));
            axis = s < 1e-6f ? new Vector3D<float>(1, 0, 0) : new Vector3D<float>(q.X / s, q.Y / s, q.Z / s);
        }
    }
}

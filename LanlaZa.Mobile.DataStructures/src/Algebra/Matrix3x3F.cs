/*
 * Stores a 3x3 single-precision matrix whose property names give the row and then the column,
 * builds it as a rotation about an axis, and applies it to vectors.
 */
namespace LanlaZa.Mobile.DataStructures.Algebra {
    public class Matrix3x3f {
        public float E00 { get; set; }
        public float E10 { get; set; }
        public float E20 { get; set; }
        public float E01 { get; set; }
        public float E11 { get; set; }
        public float E21 { get; set; }
        public float E02 { get; set; }
        public float E12 { get; set; }
        public float E22 { get; set; }

        public Matrix3x3f() {
        }

        /// <summary>
        /// Fills the matrix from the axis-angle rotation formula, computed in double and then cast
        /// to float. The result is a rotation only when the axis has unit length, and the angle is
        /// in radians, as Math.Sin expects. Example: axis (0,0,1) with angle π/2 gives E00 = 0, E01
        /// = -1 and E10 = 1, so Transform maps (1,0,0) to (0,1,0).
        /// </summary>
        public Matrix3x3f(Vector3f axis, double angle) {
            var s = System.Math.Sin(angle);
            var c = System.Math.Cos(angle);
            var ci = 1 - c;
            E00 = (float)(axis.X * axis.X * ci + c);
            E01 = (float)(axis.X * axis.Y * ci - axis.Z * s);
            E02 = (float)(axis.X * axis.Z * ci + axis.Y * s);
            E10 = (float)(axis.X * axis.Y * ci + axis.Z * s);
            E11 = (float)(axis.Y * axis.Y * ci + c);
            E12 = (float)(axis.Y * axis.Z * ci - axis.X * s);
            E20 = (float)(axis.X * axis.Z * ci - axis.Y * s);
            E21 = (float)(axis.Y * axis.Z * ci + axis.X * s);
            E22 = (float)(axis.Z * axis.Z * ci + c);
        }

        public Vector3f Transform(Vector3f v) {
            return new Vector3f(E00 * v.X + E01 * v.Y + E02 * v.Z,
                                E10 * v.X + E11 * v.Y + E12 * v.Z,
                                E20 * v.X + E21 * v.Y + E22 * v.Z);
        }
    }
}

/*
 * Represents an affine 3D transform as a 3x3 linear part plus a translation column, and Det
 * assumes an implicit bottom row of 0 0 0 1. Instances are built from columns, from a linear
 * matrix and a translation, or as a rotation about an axis through a point. TransformAffine
 * applies the full map to points and TransformLinear applies only the linear part. Invert builds
 * the inverse map from the determinant.
 */
namespace LanlaZa.Mobile.DataStructures.Algebra
{
    public class MatrixAffine4x4f
    {
        public float E00 { get; set; }
        public float E10 { get; set; }
        public float E20 { get; set; }
        public float E01 { get; set; }
        public float E11 { get; set; }
        public float E21 { get; set; }
        public float E02 { get; set; }
        public float E12 { get; set; }
        public float E22 { get; set; }
        public float E03 { get; set; }
        public float E13 { get; set; }
        public float E23 { get; set; }

        public MatrixAffine4x4f() {
        }

        /// <summary>
        /// Builds a fresh matrix on every access, so a caller can change the result without
        /// affecting later reads.
        /// </summary>
        public static MatrixAffine4x4f Identity
        {
            get
            {
                return new MatrixAffine4x4f(new Vector3f(1, 0, 0),
                                            new Vector3f(0, 1, 0),
                                            new Vector3f(0, 0, 1),
                                            new Vector3f(0, 0, 0));
            }
        }

        /// <summary>
        /// Each vector fills one column: col0 goes to E00, E10 and E20, and offset becomes the
        /// translation column E03, E13 and E23.
        /// </summary>
        public MatrixAffine4x4f(Vector3f col0, Vector3f col1, Vector3f col2, Vector3f offset)
        {
            E00 = col0.X; E10 = col0.Y; E20 = col0.Z;
            E01 = col1.X; E11 = col1.Y; E21 = col1.Z;
            E02 = col2.X; E12 = col2.Y; E22 = col2.Z;
            E03 = offset.X; E13 = offset.Y; E23 = offset.Z;
        }

        public MatrixAffine4x4f(Matrix3x3f lin, Vector3f translation)
        {
            SetupAffineTransformationMatrix(lin, translation);
        }

        private void SetupAffineTransformationMatrix(Matrix3x3f lin, Vector3f translation)
        {
            E00 = lin.E00; E01 = lin.E01; E02 = lin.E02;
            E10 = lin.E10; E11 = lin.E11; E12 = lin.E12;
            E20 = lin.E20; E21 = lin.E21; E22 = lin.E22;
            E03 = translation.X; E13 = translation.Y; E23 = translation.Z;
        }

        /// <summary>
        /// Rotates about a line through axisPoint. The translation p - R·p makes the map send
        /// axisPoint to itself, since R·p + p - R·p = p. axisDirection is passed to the rotation
        /// constructor unchanged.
        /// </summary>
        public MatrixAffine4x4f(Vector3f axisPoint, Vector3f axisDirection, double angle) {
            var lin = new Matrix3x3f(axisDirection, angle);
            var translation = axisPoint - lin.Transform(axisPoint);
            SetupAffineTransformationMatrix(lin, translation);
        }

        public Vector3f TransformAffine(Vector3f v)
        {
            return new Vector3f(E00 * v.X + E01 * v.Y + E02 * v.Z + E03,
                                E10 * v.X + E11 * v.Y + E12 * v.Z + E13,
                                E20 * v.X + E21 * v.Y + E22 * v.Z + E23);
        }

        /// <summary>
        /// Leaves out the translation, which suits directions rather than points.
        /// </summary>
        public Vector3f TransformLinear(Vector3f v)
        {
            return new Vector3f(E00 * v.X + E01 * v.Y + E02 * v.Z,
                                E10 * v.X + E11 * v.Y + E12 * v.Z,
                                E20 * v.X + E21 * v.Y + E22 * v.Z);
        }

        /// <summary>
        /// Inverts the linear part as its adjugate divided by the determinant. It then sets the
        /// translation to minus the inverse linear part times the old translation, so the result
        /// undoes TransformAffine. A determinant of zero makes fdet infinite, and the entries
        /// become infinite or NaN.
        /// </summary>
        public MatrixAffine4x4f Invert() {
            var res = new MatrixAffine4x4f();
            var fdet = Det();
            fdet = 1.0 / fdet;
            res.E00 = (float)(fdet * (E11 * E22 - E12 * E21));
            res.E01 = (float)(fdet * (E21 * E02 - E01 * E22));
            res.E02 = (float)(fdet * (E01 * E12 - E02 * E11));
            res.E10 = (float)(fdet * (E12 * E20 - E10 * E22));
            res.E11 = (float)(fdet * (E00 * E22 - E02 * E20));
            res.E12 = (float)(fdet * (E02 * E10 - E12 * E00));
            res.E20 = (float)(fdet * (E10 * E21 - E11 * E20));
            res.E21 = (float)(fdet * (E20 * E01 - E21 * E00));
            res.E22 = (float)(fdet * (E00 * E11 - E01 * E10));
            // Reads the new linear entries, so these three lines must run after the nine above
            // them.
            res.E03 = -(res.E00 * E03 + res.E01 * E13 + res.E02 * E23);
            res.E13 = -(res.E10 * E03 + res.E11 * E13 + res.E12 * E23);
            res.E23 = -(res.E20 * E03 + res.E21 * E13 + res.E22 * E23);
            return res;
        }

        /// <summary>
        /// Expands along the first row of the 4x4 matrix whose last row is 0 0 0 1. Every term
        /// multiplied by 0 vanishes, so the result equals the determinant of the 3x3 linear part,
        /// and the translation has no effect.
        /// </summary>
        public double Det() {
            return E00 * (E11 * (E22 * 1 - E23 * 0) - E12 * (E21 * 1 - E23 * 0) + E13 * (E21 * 0 - E22 * 0))
                 - E01 * (E10 * (E22 * 1 - E23 * 0) - E12 * (E20 * 1 - E23 * 0) + E13 * (E20 * 0 - E22 * 0))
                 + E02 * (E10 * (E21 * 1 - E23 * 0) - E11 * (E20 * 1 - E23 * 0) + E13 * (E20 * 0 - E21 * 0))
                 - E03 * (E10 * (E21 * 0 - E22 * 0) - E11 * (E20 * 0 - E22 * 0) + E12 * (E20 * 0 - E21 * 0));
        }
    }
}

/*
 * Holds tolerance constants and two vector helpers: a dot product over equal-length lists of
 * doubles, and a builder for a vector perpendicular to a given 3D vector.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanlaZa.Mobile.DataStructures.Algebra {
    public class LinearAlgebraBasic {
        public const double EpsilonDouble = 1e-14;
        public const double EpsilonSingle = 1e-8;
        public const double EpsilonSingleWeak = 1e-6;
        public const double EpsilonDoubleWeak = 1e-11;
        public const double EpsilonDoubleThird = 1e-21;
        public const double EpsilonSingleThird = 1e-12;
    }

    public static class LinearAlgebraLib {
        /// <summary>
        /// Sums the pairwise products; lists of different lengths throw, and two empty lists give
        /// 0.
        /// </summary>
        public static double Dot(List<double> v0, List<double> v1) {
            if (v0.Count != v1.Count) {
                throw new Exception("Vectors not same size");
            }

            var dot = 0.0;

            for (var i = 0; i < v0.Count; i++) {
                dot += v0[i] * v1[i];
            }

            return dot;
        }

        /// <summary>
        /// Sets the component with the smallest magnitude to zero, then swaps the other two and
        /// negates one of them, so the dot product with v is zero. Example: (1,2,3) gives (0,-3,2),
        /// and 0-6+6 = 0. Ties fall through to later branches, so (1,1,1) gives (-1,1,0).
        /// </summary>
        public static Vector3f MakeOrthogonalVector(Vector3f v) {
            var res = new Vector3f();
            if (Math.Abs(v.X) < Math.Abs(v.Y) && Math.Abs(v.X) < Math.Abs(v.Z)) {
                res.X = 0;
                res.Y = -v.Z;
                res.Z = v.Y;
            } else if (Math.Abs(v.Y) < Math.Abs(v.Z)) {
                res.X = -v.Z;
                res.Y = 0;
                res.Z = v.X;
            } else {
                res.X = -v.Y;
                res.Y = v.X;
                res.Z = 0;
            }
            return res;
        }
    }
}

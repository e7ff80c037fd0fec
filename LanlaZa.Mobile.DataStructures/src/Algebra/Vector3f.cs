namespace LanlaZa.Mobile.DataStructures.Algebra
{
    using System;

    /// <summary>
    /// Mutable 3D vector; a class, so meshes share and change the same instance.
    /// </summary>
    public class Vector3f
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }

        public Vector3f()
        {
        }

        public Vector3f(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3f operator -(Vector3f a, Vector3f b)
        {
            return new Vector3f(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public Vector3f Cross(Vector3f v)
        {
            return new Vector3f(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        /// <summary>
        /// Scales this vector to unit length in place and returns it; a zero vector stays zero.
        /// </summary>
        public Vector3f Normalize()
        {
            var length = Length();
            if (length > 0)
            {
                X /= length;
                Y /= length;
                Z /= length;
            }
            return this;
        }

        public void NormalizeThis()
        {
            Normalize();
        }
    }
}

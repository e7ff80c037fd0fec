using Silk.NET.Maths;
using LanlaZa.Mobile.DataStructures.Algebra;
using System;
using System.Collections.Generic;

namespace LanlaZa.Mobile.ThreeD.Models
{
    /// <summary>
    /// This class represents a bounding volume for the dental models on the table.
    /// </summary>
    public class BoundingVolume
    {
        public Vector3D<float> MinBound => _minBound;
        public Vector3D<float> MaxBound => _maxBound;

        private Vector3D<float> _minBound;
        private Vector3D<float> _maxBound;

        public BoundingVolume()
        {
            // The start is inverted, min at MaxValue and max at MinValue, so IsEmpty is true until
            // a point is added and the first Add sets both corners to that point.
            _maxBound = new Vector3D<float>(float.MinValue, float.MinValue, float.MinValue);
            _minBound = new Vector3D<float>(float.MaxValue, float.MaxValue, float.MaxValue);
        }

        /// <summary>
        /// This method unions together two bounding volumes.
        /// </summary>
        public void Union(BoundingVolume volume)
        {
            // Adding the other volume's two corners is enough, because min and max are taken per
            // axis.
            Add(volume.MinBound);
            Add(volume.MaxBound);
        }

        /// <summary>
        /// This method updates the bounding volume based on the contents of point.
        /// </summary>
        public void Add(List<Vector3D<float>> points)
        {
            foreach (var point in points)
            {
                Add(point);
            }
        }

        /// <summary>
        /// This method updates the bounding volume based on the contents of point.
        /// </summary>
        public void Add(Vector3D<float> point)
        {
            _minBound.X = Math.Min(MinBound.X, point.X);
            _minBound.Y = Math.Min(MinBound.Y, point.Y);
            _minBound.Z = Math.Min(MinBound.Z, point.Z);

            _maxBound.X = Math.Max(MaxBound.X, point.X);
            _maxBound.Y = Math.Max(MaxBound.Y, point.Y);
            _maxBound.Z = Math.Max(MaxBound.Z, point.Z);
        }

        /// <summary>
        /// This method returns the center of the bounding volume.
        /// </summary>
        public Vector3D<float> Center()
        {
            // An empty volume would average MaxValue and MinValue, so it throws instead of
            // returning that.
            if (IsEmpty())
                throw new Exception("is empty");

            return Vector3D.Multiply(Vector3D.Add(MaxBound, MinBound), 0.5f);
        }

        /// <summary>
        /// This method returns the length of the bounding volume along the Z axis.
        /// </summary>
        public float LengthZ()
        {
            // Gives a negative value while the volume is still empty, since min starts above max.
            return MaxBound.Z - MinBound.Z;
        }

        public float LengthX()
        {
            return MaxBound.X - MinBound.X;
        }

        public float LengthY()
        {
            return MaxBound.Y - MinBound.Y;
        }

        /// <summary>
        /// This method check if the bounding volume is empty or not.
        /// </summary>
        /// <returns>True if empty (no model), False otherwise.</returns>
        public bool IsEmpty()
        {
            return MinBound.X > MaxBound.X || MinBound.Y > MaxBound.Y || MinBound.Z > MaxBound.Z;
        }
    }
}

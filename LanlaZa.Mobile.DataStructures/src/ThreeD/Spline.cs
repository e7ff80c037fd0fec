/*
 * Polyline of 3D control points with tube and ball radii, a cyclic flag, a name and a Misc value.
 */
using System.Collections.Generic;
using LanlaZa.Mobile.DataStructures.Algebra;

namespace LanlaZa.Mobile.DataStructures.ThreeD
{
    public class Spline
    {
        public List<Vector3f> ControlPoints { get; set; }
        public bool IsCyclic { get; set; }
        public float BallRadius { get; set; }
        public float TubeRadius { get; set; }
        public string Name { get; set; }
        public int Misc { get; set; }

        public Spline()
        {
            this.ControlPoints = new List<Vector3f>();
            IsCyclic = false;
            BallRadius = 0.1f;
            TubeRadius = 0.07f;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when there are no control points.
        /// </summary>
        public Vector3f GetEndPoint()
        {
            return this.ControlPoints[this.ControlPoints.Count - 1];
        }

        public int Count()
        {
            return this.ControlPoints.Count;
        }


        /// <summary>
        /// Copies every setting and builds a new control-point list with the same elements. Adding
        /// or removing points on the clone leaves this spline's list untouched.
        /// </summary>
        public Spline Clone()
        {
            var newSpline = new Spline();
            newSpline.IsCyclic = IsCyclic;
            newSpline.BallRadius = BallRadius;
            newSpline.TubeRadius = TubeRadius;
            newSpline.Name = Name;
            newSpline.Misc = Misc;
            var newControlPoints = new List<Vector3f>();
            foreach (var vector3F in ControlPoints)
            {
                newControlPoints.Add(vector3F);
            }

            newSpline.ControlPoints = newControlPoints;
            return newSpline;
        }
    }
}

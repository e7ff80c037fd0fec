/*
 * Turns splines into tube meshes. It joins a cylinder for each pair of consecutive control points,
 * plus one from the last point back to the first, into a single FacetModel.
 */
namespace LanlaZa.Mobile.DataStructures.ThreeD
{
    using Algebra;
    using System;
    using System.Collections.Generic;

    public class SplineModel
    {
        /// <summary>
        /// Builds a new model on every call. Splines with fewer than three points get their control
        /// points cleared, which changes the caller's spline, and they add no geometry.
        /// </summary>
        public static FacetModel CreateOrUpdateSplinesFacetModel(HashSet<Spline> splines)
        {

            var model = new FacetModel(0, 0);
            foreach (var spline in splines)
            {
                if (spline.ControlPoints.Count < 3)
                    spline.ControlPoints.Clear();

                CreateOrUpdateSplineFacetModel(model, spline);
            }

            return model;
        }

        public static void CreateOrUpdateSplineFacetModel(FacetModel facetModel, Spline spline, int cylinderSlices = 32)
        {
            if (spline.Count() > 2)
            {
                UpdateWithSpline(facetModel, spline, cylinderSlices);
            }
        }

        private static void UpdateWithSpline(FacetModel facetModel, Spline spline, int cylinderSlices)
        {
            if (spline.Count() < 3)
                return;

            float size = spline.TubeRadius;
            var splinePoints = spline.ControlPoints;
            Vector3f prevPoint = splinePoints[0];

            FacetModel cylinderFacetModel = null;
            // With four points this appends three segment cylinders and then the closing one, four
            // in all, each with radius TubeRadius.
            for (int i = 1; i < splinePoints.Count; i++)
            {
                try
                {
                    cylinderFacetModel = SimpleGeometry.ConstructCylinder(prevPoint, splinePoints[i], size, cylinderSlices, false);
                }
                catch (Exception)
                {
                    // A failing segment stops this spline: the segments already appended stay, and
                    // the closing cylinder is not built.
                    return;
                }
                    
                facetModel.Append(cylinderFacetModel);
                prevPoint = splinePoints[i];
            }

            prevPoint = splinePoints[splinePoints.Count - 1];
            cylinderFacetModel = SimpleGeometry.ConstructCylinder(prevPoint, splinePoints[0], size, cylinderSlices, false);
            facetModel.Append(cylinderFacetModel);
        }
    }
}

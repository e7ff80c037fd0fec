using LanlaZa.Mobile.ThreeD.Models;
using Silk.NET.Maths;

namespace LanlaZa.Mobile.ThreeD.ThreeDHandlers
{
    /// <summary>
    /// View and projection of the model table. The camera looks down -z at the centre of the fitted
    /// bounds from far enough away for their enclosing sphere to fill the view; gestures turn the
    /// models about that centre and zoom and pan the picture. Gestures are measured from the state
    /// at InteractionBegan. Matrices are for row vectors (v * Model * View * Projection).
    /// </summary>
    public class CameraController
    {
        private const float FieldOfView = MathF.PI / 4;

        private Vector3D<float> _target;
        private float _radius = 1;
        private float _distance = 1 / 0.38268343f;
        private float _aspect = 1;
        private Quaternion<float> _rotation = Quaternion<float>.Identity;
        private float _zoom = 1;
        private Vector2D<float> _pan;

        private Quaternion<float> _startRotation = Quaternion<float>.Identity;
        private float _startZoom = 1;
        private Vector2D<float> _startPan;
        private Vector2D<float> _zoomPan;
        private Vector2D<float> _translation;

        public Matrix4X4<float> View { get; private set; } = Matrix4X4<float>.Identity;
        public Matrix4X4<float> Projection { get; private set; } = Matrix4X4<float>.Identity;

        public CameraController()
        {
            Update();
        }

        /// <summary>
        /// An empty volume keeps the last centre and size; resetPosition also undoes rotation,
        /// zoom and pan.
        /// </summary>
        public void Fit(float viewWidth, float viewHeight, BoundingVolume volume, bool resetPosition)
        {
            _aspect = viewWidth > 0 && viewHeight > 0 ? viewWidth / viewHeight : 1;
            if (!volume.IsEmpty())
            {
                _target = volume.Center();
                _radius = MathF.Max(Vector3D.Distance(volume.MinBound, volume.MaxBound) / 2, 1e-3f);
            }

            // The narrower of the two view angles decides, so a tall view fits the width.
            var halfAngle = MathF.Min(FieldOfView / 2, MathF.Atan(MathF.Tan(FieldOfView / 2) * _aspect));
            _distance = _radius / MathF.Sin(halfAngle);
            if (resetPosition)
            {
                _rotation = Quaternion<float>.Identity;
                _zoom = 1;
                _pan = default;
            }
            Update();
        }

        public void Scale(float scale)
        {
            _zoom *= scale;
            Update();
        }

        public void InteractionBegan()
        {
            _startRotation = _rotation;
            _startZoom = _zoom;
            _startPan = _pan;
            _zoomPan = default;
            _translation = default;
        }

        /// <summary>
        /// A drag of (x, y) pixels since the interaction began turns the models by
        /// length * radPerPixel about the screen axis across the drag (right turns about up).
        /// </summary>
        public void Rotate3D(float x, float y, float radPerPixel)
        {
            var length = MathF.Sqrt(x * x + y * y);
            _rotation = length == 0
                ? _startRotation
                : Quaternion<float>.Concatenate(_startRotation, Quaternion<float>.CreateFromAxisAngle(new Vector3D<float>(y / length, x / length, 0), length * radPerPixel));
            Update();
        }

        /// <summary>
        /// Turns the models about a view axis by angle * scale radians since the interaction began.
        /// </summary>
        public void Rotate2D(float axisX, float axisY, float axisZ, float angle, float scale)
        {
            var axis = Vector3D.Normalize(new Vector3D<float>(axisX, axisY, axisZ));
            _rotation = Quaternion<float>.Concatenate(_startRotation, Quaternion<float>.CreateFromAxisAngle(axis, angle * scale));
            Update();
        }

        /// <summary>
        /// Zooms by factor since the interaction began, keeping the point under (x, y) in place;
        /// x and y run from -1 to 1 across the view, y downwards.
        /// </summary>
        public void ZoomCenter(float x, float y, float factor)
        {
            var point = new Vector2D<float>(x, -y);
            _zoom = _startZoom * factor;
            _zoomPan = point - (point - _startPan) * factor - _startPan;
            _pan = _startPan + _zoomPan + _translation;
            Update();
        }

        /// <summary>
        /// Moves the picture by (x, y) * scale view half-widths since the interaction began, y
        /// downwards.
        /// </summary>
        public void Translation(float centerX, float centerY, float x, float y, float scale)
        {
            _translation = new Vector2D<float>(x * scale, -y * scale);
            _pan = _startPan + _zoomPan + _translation;
            Update();
        }

        private void Update()
        {
            View = Matrix4X4.CreateTranslation(-_target)
                   * Matrix4X4.CreateFromQuaternion(_rotation)
                   * Matrix4X4.CreateTranslation(new Vector3D<float>(0, 0, -_distance));
            var near = MathF.Max(_distance - 2 * _radius, _distance * 0.01f);
            var zoomPan = Matrix4X4<float>.Identity;
            zoomPan.M11 = _zoom;
            zoomPan.M22 = _zoom;
            zoomPan.M41 = _pan.X;
            zoomPan.M42 = _pan.Y;
            Projection = Matrix4X4.CreatePerspectiveFieldOfView(FieldOfView, _aspect, near, _distance + 2 * _radius) * zoomPan;
        }
    }
}

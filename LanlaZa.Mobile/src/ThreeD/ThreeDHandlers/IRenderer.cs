namespace LanlaZa.Mobile.ThreeD.ThreeDHandlers
{
    /// <summary>
    /// What the view drives: redraw requests and the gestures that move the camera.
    /// </summary>
    public interface IRenderer
    {
        bool UpdateRendering { get; set; }

        /// <summary>
        /// Draws when an update was asked for; true means it drew and the buffers should be swapped.
        /// </summary>
        bool Render();

        void InteractionBegan();
        void Rotate3D(float x, float y, float radPerPixel);
        void Rotate2D(float axisX, float axisY, float axisZ, float angle, float scale);
        void ZoomCenter(float x, float y, float factor);
        void Translation(float centerX, float centerY, float x, float y, float scale);
    }
}

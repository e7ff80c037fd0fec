/*
 * Holds a CameraController and passes every gesture call to it unchanged; none of those calls sets
 * UpdateRendering, so a caller must ask for a redraw itself. Each drawn frame calls every model's
 * Render twice, once with true and once with false. Render() returns whether it drew.
 */
using LanlaZa.Mobile.ThreeD.Models;
using Silk.NET.OpenGLES;

namespace LanlaZa.Mobile.ThreeD.ThreeDHandlers
{
    /// <summary>
    /// Draws the current render models with its camera: opaque ones first, then the see-through
    /// ones blended over them without writing depth. It draws only when an update was asked for.
    /// </summary>
    public class Renderer : IRenderer
    {
        /// <summary>
        /// Starts empty, so a draw before any list arrives only clears to white.
        /// </summary>
        private List<RenderModel> _renderModels = new List<RenderModel>();

        public GL gl { get; set; }
        public bool UpdateRendering { get; set; }
        public CameraController Camera { get; } = new CameraController();

        /// <summary>
        /// Takes the models to draw at the next Render().
        /// </summary>
        public void Render(List<RenderModel> renderModels)
        {
            // The list is kept by reference, so later edits by the caller show in the next draw,
            // but they don't request one.
            _renderModels = renderModels;
            UpdateRendering = true;
        }

        public bool Render()
        {
            // With no GL yet the flag stays set, so the first frame after gl is assigned still
            // draws.
            if (!UpdateRendering || gl == null)
                return false;
            UpdateRendering = false;

            gl.ClearColor(1, 1, 1, 1);
            gl.Clear((uint)(GLEnum.ColorBufferBit | GLEnum.DepthBufferBit));
            gl.Enable(GLEnum.DepthTest);
            gl.Disable(GLEnum.Blend);
            gl.DepthMask(true);
            foreach (var model in _renderModels)
                model.Render(Camera, true);

            gl.Enable(GLEnum.Blend);
            gl.BlendFunc(GLEnum.SrcAlpha, GLEnum.OneMinusSrcAlpha);
            // See-through surfaces are still depth-tested against the opaque pass but leave depth
            // unchanged, so overlapping ones all blend in.
            gl.DepthMask(false);
            foreach (var model in _renderModels)
                model.Render(Camera, false);
            // glClear honours the depth mask, so leaving it false would stop the next frame's
            // depth clear.
            gl.DepthMask(true);
            gl.Disable(GLEnum.Blend);
            return true;
        }

        public void FitCamera(float viewWidth, float viewHeight, BoundingVolume volume, bool resetPosition)
        {
            Camera.Fit(viewWidth, viewHeight, volume, resetPosition);
        }

        public void Scale(float scale)
        {
            Camera.Scale(scale);
        }

        public void InteractionBegan()
        {
            Camera.InteractionBegan();
        }

        public void Rotate3D(float x, float y, float radPerPixel)
        {
            Camera.Rotate3D(x, y, radPerPixel);
        }

        public void Rotate2D(float axisX, float axisY, float axisZ, float angle, float scale)
        {
            Camera.Rotate2D(axisX, axisY, axisZ, angle, scale);
        }

        public void ZoomCenter(float x, float y, float factor)
        {
            Camera.ZoomCenter(x, y, factor);
        }

        public void Translation(float centerX, float centerY, float x, float y, float scale)
        {
            Camera.Translation(centerX, centerY, x, y, scale);
        }
    }
}

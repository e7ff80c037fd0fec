using LanlaZa.Mobile.ThreeD.ThreeDHandlers;
using Silk.NET.Maths;
using Silk.NET.OpenGLES;

namespace LanlaZa.Mobile.ThreeD.Materials
{
    /// <summary>
    /// The shader program, colour, opacity, textures and GL buffers one model is drawn with.
    /// Vertex attributes: 0 position, 1 normal, 2 texture coordinate.
    /// </summary>
    public class Material
    {
        public struct GLModelObjects
        {
            public uint VertexBuffer;
            public uint VertexIndexBuffer;
            public int NumberOfElements;
        }

        private readonly GL _gl;
        private readonly uint _program;
        private readonly Vector3D<float> _color;
        private uint[] _textures = new uint[0];
        private float _initialOpacity = 1;

        public GLModelObjects OpenGLModelObjects { get; set; }
        public float Opacity { get; set; } = 1;

        /// <summary>
        /// Also sets the current opacity.
        /// </summary>
        public float InitialOpacity
        {
            set
            {
                _initialOpacity = value;
                Opacity = value;
            }
        }

        public bool HasModelTexture => _textures.Length > 0;
        public bool ShowTextureIfAvailable { get; set; } = true;

        internal Material(GL gl, uint program, Vector3D<float> color)
        {
            _gl = gl;
            _program = program;
            _color = color;
        }

        internal void SetTextures(uint[] textures)
        {
            _textures = textures;
        }

        public void ResetToInitialOpacity()
        {
            Opacity = _initialOpacity;
        }

        /// <summary>
        /// Binds the program and sets the model, view and projection matrices, colour, opacity and
        /// (when shown) the first texture.
        /// </summary>
        public void ActivateMaterial(CameraController camera, Matrix4X4<float> modelProjection)
        {
            _gl.UseProgram(_program);
            SetMatrix("u_model", modelProjection);
            SetMatrix("u_view", camera.View);
            SetMatrix("u_projection", camera.Projection);
            _gl.Uniform3(_gl.GetUniformLocation(_program, "u_color"), _color.X, _color.Y, _color.Z);
            _gl.Uniform1(_gl.GetUniformLocation(_program, "u_opacity"), Opacity);
            var textured = HasModelTexture && ShowTextureIfAvailable;
            _gl.Uniform1(_gl.GetUniformLocation(_program, "u_textured"), textured ? 1 : 0);
            if (textured)
            {
                _gl.ActiveTexture(GLEnum.Texture0);
                _gl.BindTexture(GLEnum.Texture2D, _textures[0]);
                _gl.Uniform1(_gl.GetUniformLocation(_program, "u_texture"), 0);
            }
        }

        /// <summary>
        /// Frees the program and textures; the buffers are freed by the render model.
        /// </summary>
        public void Dealloc()
        {
            foreach (var texture in _textures)
                _gl.DeleteTexture(texture);
            _textures = new uint[0];
            _gl.DeleteProgram(_program);
        }

        private void SetMatrix(string name, Matrix4X4<float> m)
        {
            // Row-vector matrices read column by column are the column-vector ones GLSL multiplies.
            ReadOnlySpan<float> values = new[]
            {
                m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44
            };
            _gl.UniformMatrix4(_gl.GetUniformLocation(_program, name), 1, false, values);
        }
    }
}

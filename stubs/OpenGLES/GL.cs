// Stand-in for Silk.NET.OpenGLES's GL API: the calls and enum values the 3D code makes. No GPU is
// reached and nothing is drawn; buffers, textures, shaders and programs get fresh names and
// uniforms stable locations, so the code that creates and binds them runs as on a device. What a
// frame would draw (each model's opacity and the camera) is kept for the start to print.
using System;
using System.Collections.Generic;
using System.Globalization;
using Silk.NET.Core.Contexts;

namespace Silk.NET.OpenGLES
{
    public enum GLEnum
    {
        Triangles = 0x0004,
        SrcAlpha = 0x0302,
        OneMinusSrcAlpha = 0x0303,
        DepthTest = 0x0B71,
        Blend = 0x0BE2,
        Texture2D = 0x0DE1,
        UnsignedByte = 0x1401,
        UnsignedInt = 0x1405,
        Float = 0x1406,
        Rgba = 0x1908,
        Linear = 0x2601,
        TextureMagFilter = 0x2800,
        TextureMinFilter = 0x2801,
        DepthBufferBit = 0x0100,
        ColorBufferBit = 0x4000,
        Texture0 = 0x84C0,
        ArrayBuffer = 0x8892,
        ElementArrayBuffer = 0x8893,
        StaticDraw = 0x88E4,
        FragmentShader = 0x8B30,
        VertexShader = 0x8B31
    }

    public enum VertexAttribPointerType
    {
        Float = GLEnum.Float
    }

    public enum PrimitiveType
    {
        Triangles = GLEnum.Triangles
    }

    public enum DrawElementsType
    {
        UnsignedInt = GLEnum.UnsignedInt
    }

    public class GL
    {
        private uint _lastName;
        private readonly Dictionary<(uint Program, string Name), int> _uniforms = new Dictionary<(uint, string), int>();
        private readonly Dictionary<int, float[]> _values = new Dictionary<int, float[]>();
        private readonly List<string> _drawn = new List<string>();
        private uint _program;

        /// <summary>What the last frame drew: each model's opacity, the camera's view matrix, and the width to height its projection frames.</summary>
        public static string LastFrame { get; private set; }

        private string Values(string name) => string.Join(" ", Array.ConvertAll(Value(name), v => ((float)Math.Round(v, 2) + 0f).ToString("0.00", CultureInfo.InvariantCulture)));

        private string Aspect() => Value("u_projection") is { Length: 16 } p ? (p[5] / p[0]).ToString("0.00", CultureInfo.InvariantCulture) : "none";

        private float[] Value(string name) => _uniforms.TryGetValue((_program, name), out var location) && _values.TryGetValue(location, out var value) ? value : new float[0];

        /// <summary>
        /// The context is ignored here, unlike Silk.NET, which loads the GL entry points through
        /// it.
        /// </summary>
        public static GL GetApi(INativeContext context)
        {
            return new GL();
        }

        private uint NewName()
        {
            return ++_lastName;
        }

        /// <summary>
        /// Only one name is written, whatever n is, unlike GL, which fills n names.
        /// </summary>
        public void GenBuffers(uint n, ref uint buffers)
        {
            buffers = NewName();
        }

        public void DeleteBuffers(uint n, ref uint buffers)
        {
        }

        public void BindBuffer(GLEnum target, uint buffer)
        {
        }

        public unsafe void BufferData(GLEnum target, nuint size, void* data, GLEnum usage)
        {
        }

        public void EnableVertexAttribArray(uint index)
        {
        }

        public unsafe void VertexAttribPointer(uint index, int size, VertexAttribPointerType type, bool normalized, uint stride, void* pointer)
        {
        }

        /// <summary>
        /// Nothing is drawn here; the current program's u_opacity is recorded and LastFrame rebuilt
        /// instead.
        /// </summary>
        public unsafe void DrawElements(PrimitiveType mode, uint count, DrawElementsType type, void* indices)
        {
            _drawn.Add(Values("u_opacity"));
            LastFrame = $"drew {_drawn.Count}: opacity {string.Join(", ", _drawn)}; camera {Values("u_view")}; aspect {Aspect()}";
        }

        public void Flush()
        {
        }

        public void Viewport(int x, int y, uint width, uint height)
        {
        }

        public void ClearColor(float red, float green, float blue, float alpha)
        {
        }

        public void Clear(uint mask)
        {
            _drawn.Clear();
            LastFrame = "drew nothing";
        }

        public void Enable(GLEnum cap)
        {
        }

        public void Disable(GLEnum cap)
        {
        }

        public void BlendFunc(GLEnum sfactor, GLEnum dfactor)
        {
        }

        public void DepthMask(bool flag)
        {
        }

        public uint CreateShader(GLEnum type)
        {
            return NewName();
        }

        public void ShaderSource(uint shader, string source)
        {
        }

        /// <summary>
        /// Nothing is compiled or checked here, unlike OpenGL ES, which compiles the source and
        /// records errors.
        /// </summary>
        public void CompileShader(uint shader)
        {
        }

        public void DeleteShader(uint shader)
        {
        }

        public uint CreateProgram()
        {
            return NewName();
        }

        public void AttachShader(uint program, uint shader)
        {
        }

        public void BindAttribLocation(uint program, uint index, string name)
        {
        }

        public void LinkProgram(uint program)
        {
        }

        public void UseProgram(uint program)
        {
            _program = program;
        }

        public void DeleteProgram(uint program)
        {
        }

        /// <summary>
        /// Any name gets a location here, numbered by how many were handed out, unlike GL, which
        /// gives -1 for a name that is not an active uniform.
        /// </summary>
        public int GetUniformLocation(uint program, string name)
        {
            if (!_uniforms.TryGetValue((program, name), out var location))
                _uniforms[(program, name)] = location = _uniforms.Count;
            return location;
        }

        public void UniformMatrix4(int location, uint count, bool transpose, ReadOnlySpan<float> value)
        {
            _values[location] = value.ToArray();
        }

        public void Uniform1(int location, float v0)
        {
            _values[location] = new[] { v0 };
        }

        /// <summary>
        /// This and Uniform3 set nothing here, unlike GL, which sets the uniform.
        /// </summary>
        public void Uniform1(int location, int v0)
        {
        }

        public void Uniform3(int location, float v0, float v1, float v2)
        {
        }

        public uint GenTexture()
        {
            return NewName();
        }

        public void DeleteTexture(uint texture)
        {
        }

        public void ActiveTexture(GLEnum texture)
        {
        }

        public void BindTexture(GLEnum target, uint texture)
        {
        }

        public void TexParameter(GLEnum target, GLEnum pname, int param)
        {
        }

        public void TexImage2D<T>(GLEnum target, int level, int internalformat, uint width, uint height, int border, GLEnum format, GLEnum type, ReadOnlySpan<T> pixels) where T : unmanaged
        {
        }
    }
}

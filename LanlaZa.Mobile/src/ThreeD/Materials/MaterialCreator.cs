/*
 * Turns a MaterialShaderType and a textured flag into a compiled and linked GLSL ES program plus a
 * base colour, wrapped in a Material. MaterialFactory picks the lighting constants, writes them
 * and the feature switches as #define lines in front of the shared fragment source, compiles both
 * stages through Compile, fixes the attribute slots, links, and frees the shader objects. Every
 * call builds a new program, so two materials of one type hold separate programs.
 */
using LanlaZa.Mobile.DataStructures.Model;
using Silk.NET.Maths;
using Silk.NET.OpenGLES;

namespace LanlaZa.Mobile.ThreeD.Materials
{
    /// <summary>
    /// Builds the material for a shader type: one GLSL program whose lighting and texture use are
    /// chosen per type, and the type's colour.
    /// </summary>
    public static class MaterialCreator
    {
        /// <summary>
        /// Normals use w = 0, so translation drops out and the fragment stage gets view-space
        /// normals; the light therefore follows the camera.
        /// </summary>
        private const string VertexShader = @"
attribute vec3 a_position;
attribute vec3 a_normal;
attribute vec2 a_uv;
uniform mat4 u_model;
uniform mat4 u_view;
uniform mat4 u_projection;
varying vec3 v_normal;
varying vec2 v_uv;
void main()
{
    v_normal = (u_view * u_model * vec4(a_normal, 0.0)).xyz;
    v_uv = a_uv;
    gl_Position = u_projection * u_view * u_model * vec4(a_position, 1.0);
}";

        /// <summary>
        /// Lit builds take |n.z| of the view-space normal, so faces toward or away from the camera
        /// are equally bright. With AMBIENT 0.45, a face seen head-on gets factor 1.0 and an
        /// edge-on one 0.45, and SPECULAR·diffuse^24 is added. The texture replaces u_color only
        /// when TEXTURED is compiled in and u_textured is 1.
        /// </summary>
        private const string FragmentShader = @"
precision mediump float;
uniform vec3 u_color;
uniform float u_opacity;
uniform int u_textured;
uniform sampler2D u_texture;
varying vec3 v_normal;
varying vec2 v_uv;
void main()
{
    vec3 color = u_color;
#ifdef TEXTURED
    if (u_textured == 1)
        color = texture2D(u_texture, v_uv).rgb;
#endif
#ifdef LIT
    vec3 n = normalize(v_normal);
    float diffuse = abs(n.z);
    color = color * (AMBIENT + (1.0 - AMBIENT) * diffuse) + SPECULAR * pow(diffuse, 24.0);
#endif
    gl_FragColor = vec4(color, u_opacity);
}";

        public static Material MaterialFactory(GL gl, MaterialShaderType shaderType, bool textured)
        {
            // Colour, ambient share and specular strength per type; ConstantShade and Color are
            // not lit.
            var (color, ambient, specular, lit) = shaderType switch
            {
                MaterialShaderType.Flat => (new Vector3D<float>(0.80f, 0.80f, 0.82f), 0.45f, 0.0f, true),
                MaterialShaderType.Color => (new Vector3D<float>(0.20f, 0.55f, 0.85f), 0f, 0f, false),
                MaterialShaderType.ConstantShade => (new Vector3D<float>(0.10f, 0.35f, 0.90f), 0f, 0f, false),
                MaterialShaderType.TexturedWax or MaterialShaderType.TexturedWaxTransparent or MaterialShaderType.TransparentWax
                    => (new Vector3D<float>(0.93f, 0.82f, 0.62f), 0.35f, 0.25f, true),
                MaterialShaderType.TransparentInterimJaw => (new Vector3D<float>(0.85f, 0.90f, 0.95f), 0.35f, 0.2f, true),
                _ => (new Vector3D<float>(0.92f, 0.90f, 0.86f), 0.3f, 0.15f, true)
            };

            // Invariant formatting keeps '.' as the decimal separator, because a culture that
            // writes commas would make the define invalid GLSL. Flat gives "#define LIT\n#define
            // AMBIENT 0.45\n#define SPECULAR 0.00\n".
            var defines = (textured ? "#define TEXTURED\n" : "")
                          + (lit ? FormattableString.Invariant($"#define LIT\n#define AMBIENT {ambient:0.00}\n#define SPECULAR {specular:0.00}\n") : "");
            var program = gl.CreateProgram();
            var vertexShader = Compile(gl, GLEnum.VertexShader, VertexShader);
            var fragmentShader = Compile(gl, GLEnum.FragmentShader, defines + FragmentShader);
            gl.AttachShader(program, vertexShader);
            gl.AttachShader(program, fragmentShader);
            // Attribute bindings take effect only at link time, so they must come before
            // LinkProgram. Vertex data has to use slots 0, 1 and 2.
            gl.BindAttribLocation(program, 0, "a_position");
            gl.BindAttribLocation(program, 1, "a_normal");
            gl.BindAttribLocation(program, 2, "a_uv");
            gl.LinkProgram(program);
            // The linked program stays usable after this; the shader objects are released once
            // they are no longer attached.
            gl.DeleteShader(vertexShader);
            gl.DeleteShader(fragmentShader);
            return new Material(gl, program, color);
        }

        private static uint Compile(GL gl, GLEnum type, string source)
        {
            var shader = gl.CreateShader(type);
            gl.ShaderSource(shader, source);
            gl.CompileShader(shader);
            return shader;
        }
    }
}

/*
 * Declares part of CubeModel with a public, parameterless, empty constructor.
 */
using Silk.NET.Maths;
using Silk.NET.OpenGLES;

namespace LanlaZa.Mobile.ThreeD.Models
{
    public partial class CubeModel
    {
        public CubeModel()
        { }
    }
}

/*
 * Shader kinds a model material can use; Default is zero, so an unset value means Default.
 */
namespace LanlaZa.Mobile.DataStructures.Model
{
    public enum MaterialShaderType
    {
        Default,
        Flat,
        Smooth,
        Color,
        ConstantShade,
        TexturedSmooth,
        TexturedSmoothNoDecal,
        TexturedWax,
        TexturedWaxTransparent,
        TransparentWax,
        TransparentInterimJaw
    }
}

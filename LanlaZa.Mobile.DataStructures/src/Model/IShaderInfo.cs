/*
 * Shading a model material asks for: shader kind and opacity.
 */
namespace LanlaZa.Mobile.DataStructures.Model
{
    public interface IShaderInfo
    {
        MaterialShaderType ShaderType { get; }
        float Opacity { get; }
    }
}

/*
 * Serializable pair of shader type and opacity that describes how a model is drawn.
 */
using LanlaZa.Mobile.DataStructures.Model;

namespace LanlaZa.Mobile.HttpHandling.Cases.Dto
{
    [System.Serializable]
    public struct ModelRenderInfo
    {
        public MaterialShaderType ShaderType { get; set; }
        public float Opacity { get; set; }
    }
}

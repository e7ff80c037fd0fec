/*
 * Maps a model type to how it is drawn, as a shader plus an opacity. The one static method builds
 * a new ModelRenderInfo on each call, fills both fields in a single switch, and returns it from
 * the matching case. Nothing is cached or shared between calls, so a caller may change the
 * returned value without affecting later results.
 */
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.HttpHandling.Cases.Dto;

namespace LanlaZa.Mobile.HttpHandling.Cases.Converters
{
    internal static class ShaderConverter
    {
        /// <summary>
        /// Picks the shader and opacity used to draw a model of the given type. isTrios only
        /// changes the shader for the first group of scan-like types.
        /// </summary>
        internal static ModelRenderInfo ShaderForModelType(ModelType modelType, bool isTrios)
        {
            // Every branch below sets both ShaderType and Opacity before returning, so no field is
            // left at its initial value.
            var renderInfo = new ModelRenderInfo();

            switch (modelType)
            {
                case ModelType.Antagonist:
                case ModelType.MediumUpper:
                case ModelType.MediumLower:
                case ModelType.SmallUpper:
                case ModelType.SmallLower:
                case ModelType.HighlighterRemover:
                case ModelType.Highligther:
                case ModelType.Antennae:
                case ModelType.Ridges:
                {
                    // For this group, Trios data is drawn with the Default shader and everything
                    // else with TexturedSmooth.
                    if (isTrios)
                    {
                        renderInfo.ShaderType = MaterialShaderType.Default;
                    }
                    else
                    {
                        renderInfo.ShaderType = MaterialShaderType.TexturedSmooth;
                    }

                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                }
                // Of the three Sceana models, only the vestibular one uses the NoDecal shader. The
                // lingual and occlusal cases that follow return TexturedSmooth.
                case ModelType.SceanaVestibularModel:
                {
                    renderInfo.ShaderType = MaterialShaderType.TexturedSmoothNoDecal;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                }
                // This case and the occlusal one return TexturedSmooth at opacity 1.0, which is
                // the same result as the default branch. Removing them would not change the output
                // today, but they would then follow any edit to the default.
                case ModelType.SceanaLingualModel:
                {
                    renderInfo.ShaderType = MaterialShaderType.TexturedSmooth;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                }
                case ModelType.SceanaOcclusalModel:
                {
                    renderInfo.ShaderType = MaterialShaderType.TexturedSmooth;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                }
                // This group also gives the same result as the default branch, so its output stays
                // fixed only while these cases are listed.
                case ModelType.OpaqueModel:
                case ModelType.MaxillaryJaw:
                case ModelType.MandibleJaw:
                case ModelType.Saliva:
                {
                    renderInfo.ShaderType = MaterialShaderType.TexturedSmooth;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                }
                // Flat at full opacity is returned for these four types and, further down, for
                // RetainerAlignment.
                case ModelType.Stencil:
                case ModelType.Impl:
                case ModelType.CBCT:
                case ModelType.Screw:
                {
                    renderInfo.ShaderType = MaterialShaderType.Flat;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                }
                // This group gets the opaque wax shader. Retainer, just below, gets the
                // transparent wax variant, also at opacity 1.0.
                case ModelType.Pontic:
                case ModelType.Preparation:
                case ModelType.Filler:
                case ModelType.Solid:
                case ModelType.NewPreparation:
                case ModelType.Occlusal:
                case ModelType.Margin:
                case ModelType.Bridge:
                case ModelType.Venner:
                case ModelType.AdhesiveBridge:
                case ModelType.ClassicBridge:
                case ModelType.CastInject:
                    renderInfo.ShaderType = MaterialShaderType.TexturedWax;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                case ModelType.Retainer:
                    renderInfo.ShaderType = MaterialShaderType.TexturedWaxTransparent;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                case ModelType.RetainerAlignment:
                    renderInfo.ShaderType = MaterialShaderType.Flat;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                // The Color shader is used only for the two scaffold types.
                case ModelType.Scaffold:
                case ModelType.ScaffoldTooth:
                    renderInfo.ShaderType = MaterialShaderType.Color;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                // These types get a transparent wax shader, but Opacity stays 1.0. Opacity is set
                // to 0 only in the minimal-thickness, margin-curve and filled-area cases.
                case ModelType.VestibularTransparent:
                case ModelType.LingualTransparent:
                case ModelType.OcclusalTransparent:
                case ModelType.Reference:
                    renderInfo.ShaderType = MaterialShaderType.TransparentWax;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                case ModelType.InterimJaws:
                    renderInfo.ShaderType = MaterialShaderType.TransparentInterimJaw;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
                // The minimal-thickness, margin-curve and filled-area types are given opacity 0,
                // so they start fully transparent even though they still get a shader.
                case ModelType.MinimalThicknessCutout:
                    renderInfo.ShaderType = MaterialShaderType.Smooth;
                    renderInfo.Opacity = 0.0f;
                    return renderInfo;
                // These two types get the same result as MinimalThicknessCutout above: Smooth at
                // opacity 0.
                case ModelType.MinimalThicknessPreparation:
                case ModelType.MinimalThicknessSelection:
                    renderInfo.ShaderType = MaterialShaderType.Smooth;
                    renderInfo.Opacity = 0.0f;
                    return renderInfo;
                // These two differ from the minimal-thickness cases only in the shader. Here it is
                // TexturedSmooth rather than Smooth, and the opacity is still 0.
                case ModelType.MarginCurve:
                case ModelType.FilledArea:
                    renderInfo.ShaderType = MaterialShaderType.TexturedSmooth;
                    renderInfo.Opacity = 0.0f;
                    return renderInfo;
                // Any type not listed, including values added to ModelType later, is drawn with
                // TexturedSmooth at full opacity.
                default:
                    renderInfo.ShaderType = MaterialShaderType.TexturedSmooth;
                    renderInfo.Opacity = 1.0f;
                    return renderInfo;
            }
        }
    }
}

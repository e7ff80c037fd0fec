using LanlaZa.Mobile.DataStructures.Model;

namespace LanlaZa.Mobile.ThreeD.Extensions
{
    public static class ModelInfoExtensions
    {
        /// <summary>
        /// True when the sliders stand for exactly the case's models, compared by model id.
        /// </summary>
        public static bool SequenceEqualById(this HashSet<ModelInfo> models, HashSet<SliderModelInfo> sliders)
        {
            return models.Select(m => m.ModelId).ToHashSet().SetEquals(sliders.Select(s => s.ModelId));
        }
    }
}

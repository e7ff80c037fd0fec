using LanlaZa.Mobile.DataStructures.Model;

namespace LanlaZa.Mobile.ThreeD.Extensions
{
    public static class ModelInfoExtensions
    {
        /// <summary>
        /// True when the models shown are exactly the listed models, compared by id.
        /// </summary>
        public static bool SequenceEqualById(this IEnumerable<ModelInfo> models, IEnumerable<SliderModelInfo> shown)
        {
            return models.Select(m => m.ModelId).ToHashSet().SetEquals(shown.Select(s => s.ModelId));
        }
    }
}

/*
 * Maps slider indices to the models each slider controls, as a type, an affiliation and a set of
 * model ids. Add registers a single id and AddGrouping a non-empty set. Writing to an index
 * already in use replaces its entry, and unknown indices read back as null.
 */
using LanlaZa.Mobile.DataStructures.Model;

namespace LanlaZa.Mobile.ThreeD.Handlers;

public class SliderModelMappings
{
    private Dictionary<int, SliderModel> _sliderIndexToSliderModel = new();


    public void Clear()
    {
        _sliderIndexToSliderModel.Clear();
    }

    public int Count => _sliderIndexToSliderModel.Count();

    public void Add(int sliderIndex, string modelId, ModelType modelType, ModelAffiliation modelAffiliation)
    {
        var sliderModel = new SliderModel
        {
            SliderIndex = sliderIndex,
            ModelType = modelType,
            ModelAffiliation = modelAffiliation,
            ModelIds = [modelId]
        };
        // Replaces any earlier entry at this index without a warning.
        _sliderIndexToSliderModel[sliderIndex] = sliderModel;
    }

    public void AddGrouping(int sliderIndex, ModelType modelType, ModelAffiliation modelAffiliation,
        HashSet<string> modelIds)
    {
        // An empty group is rejected; Add always stores exactly one id.
        if (!modelIds.Any())
        {
            throw new Exception("Set of model ids cannot be empty");
        }

        var sliderModel = new SliderModel
        {
            SliderIndex = sliderIndex,
            ModelType = modelType,
            ModelAffiliation = modelAffiliation,
            ModelIds = modelIds
        };
        // The caller's set is stored by reference, so later changes to it show up in this slider.
        _sliderIndexToSliderModel[sliderIndex] = sliderModel;
    }

    public SliderModel? Slider(int sliderIndex)
    {
        if (!_sliderIndexToSliderModel.ContainsKey(sliderIndex))
        {
            return null;
        }

        return _sliderIndexToSliderModel[sliderIndex];
    }

    /// <summary>
    /// A new list on each read, holding struct copies whose ModelIds still share the stored sets.
    /// </summary>
    public List<SliderModel> Sliders => _sliderIndexToSliderModel.Values.ToList();

    /// <summary>
    /// A struct, so Slider and Sliders hand out copies; setting a property on a copy does not
    /// change the mapping.
    /// </summary>
    public struct SliderModel
    {
        public int SliderIndex { get; set; }
        public ModelType ModelType { get; set; }
        public ModelAffiliation ModelAffiliation { get; set; }
        public HashSet<string> ModelIds { get; set; }
    }
}

using LanlaZa.Mobile.DataStructures.Model;

namespace LanlaZa.Mobile.ThreeD.Models
{
    /// <summary>
    /// A loaded model: its id, what draws it and the jaw it belongs to.
    /// </summary>
    public class Model
    {
        public string Id { get; }
        public RenderModel RenderModel { get; }
        public ModelAffiliation ModelAffiliation { get; }

        public Model(string id, RenderModel renderModel, ModelAffiliation affiliation)
        {
            Id = id;
            RenderModel = renderModel;
            ModelAffiliation = affiliation;
        }
    }
}

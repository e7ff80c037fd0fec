/*
 * An immutable record of a model's identifier, type and affiliation, without the resource, render
 * or transform data that ModelInfo carries.
 */
using System.Runtime.CompilerServices;
using LanlaZa.Mobile.DataStructures.Algebra;

namespace LanlaZa.Mobile.DataStructures.Model
{
    public readonly struct SliderModelInfo
    {              
        public readonly string ModelId;
        public readonly ModelAffiliation ModelAffiliation;      
        public readonly ModelType ModelType;
        
        public SliderModelInfo(string modelId, ModelType modelType, ModelAffiliation affiliation)
        {
            this.ModelId = modelId;
            this.ModelAffiliation = affiliation;
            this.ModelType = modelType;
        }
    }
}

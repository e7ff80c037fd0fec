/*
 * Bundles one dental model's mesh, render info, affiliation and type with a set of affine
 * transforms keyed by uint, none of which can be reassigned after construction.
 */
namespace LanlaZa.Mobile.DataStructures.Model
{
    using System.Collections.Generic;
    using Algebra;
    using ThreeD;

    public class DentalModel
    {
        public readonly string ModelId;
        public readonly FacetModel FacetModel;
        public readonly RenderInfo ShaderInfo;
        public readonly Dictionary<uint, MatrixAffine4x4f> Stages;
        public readonly ModelAffiliation ModelAffiliation;
        public readonly ModelType ModelType;

        public DentalModel(string modelId, FacetModel facetModel, ModelAffiliation affiliation, RenderInfo shaderInfo, ModelType modelType, Dictionary<uint, MatrixAffine4x4f> stages = null)
        {
            ModelId = modelId;
            FacetModel = facetModel;
            ShaderInfo = shaderInfo;
            ModelType = modelType;
            // A null stages argument becomes an empty dictionary, so Stages is never null;
            // readonly only stops reassignment, and entries can still be added later.
            Stages = stages ?? new Dictionary<uint, MatrixAffine4x4f>();
            ModelAffiliation = affiliation;
        }
    }
}

/*
 * Describes one 3D model: its identifier, resource file, render settings, type, affiliation and
 * per-key affine transforms. Equality matches ModelId and Href ignoring case, requires equal
 * ModelType, equal resources and equal shader types, and compares transform dictionaries only by
 * entry count. ModelAffiliation, ShowMarginLines and the matrix contents are not compared.
 * Ordering is by ModelId alone, and the struct serves as its own IComparer so it can be passed
 * straight to a sort.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanlaZa.Mobile.DataStructures.Algebra;

namespace LanlaZa.Mobile.DataStructures.Model
{

    [System.Serializable()]
    public struct ModelInfo : IEquatable<ModelInfo>, IComparable<ModelInfo>, IComparer<ModelInfo>
    {
        public string ModelId { get; set; }
        public ModelResource ModelResource { get; set; }
        public Dictionary<uint, MatrixAffine4x4f> ModelTransformationStates { get; set; }
        public ModelAffiliation ModelAffiliation { get; set; }
        public ModelType ModelType { get; set; }
        public RenderInfo ShaderInfo { get; set; }       
        public bool ShowMarginLines { get; set; }

        public ModelInfo(string modelId, ModelResource modelResource, RenderInfo shaderInfo, ModelType modelType,ModelAffiliation affiliation)
        {
            ModelId = modelId;
            ModelAffiliation = affiliation;
            ModelResource = modelResource;
            ShaderInfo = shaderInfo;
            ModelType = modelType;
            // Starts with no transformation states and margin lines hidden.
            ModelTransformationStates = new Dictionary<uint, MatrixAffine4x4f>();
            ShowMarginLines = false;
        }

        public bool Equals(ModelInfo x, ModelInfo y)
        {
            // The null-conditional Count makes two null dictionaries compare as equal. A null and
            // an empty dictionary differ, null versus 0.
            return string.Equals(x.ModelId, y.ModelId, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.ModelResource.Href, y.ModelResource.Href, StringComparison.InvariantCultureIgnoreCase) && x.ModelType == y.ModelType && x.ModelResource.Equals(y.ModelResource) && x.ShaderInfo.Equals(y.ShaderInfo) && x.ModelTransformationStates?.Count == y.ModelTransformationStates?.Count;
        }


        public override bool Equals(object obj)
        {
            if (obj is ModelInfo)
            {
                ModelInfo mi = (ModelInfo)obj;
                return Equals(this, mi);
            }
            return false;
        }

        public bool Equals(ModelInfo other)
        {
            return Equals(this, other);
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison, unlike the case-insensitive ModelId test in Equals.
        /// </summary>
        public int Compare(ModelInfo x, ModelInfo y)
        {
            return string.Compare(x.ModelId, y.ModelId, StringComparison.Ordinal);
        }

        public int CompareTo(ModelInfo other)
        {
            return Compare(this, other);
        }

        /// <summary>
        /// Folds each part in with multiply-by-23. Starting at 17, after ModelId the value is 17*23
        /// + ModelId hash = 391 + that hash; unchecked lets the products wrap around instead of
        /// throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + ModelId.GetHashCode();
                hash = hash * 23 + ModelResource.Href.GetHashCode();
                hash = hash * 23 + ShaderInfo.GetHashCode();
                hash = hash * 23 + ModelTransformationStates.Count;
                hash = hash * 23 + ModelType.GetHashCode();
                return hash;
            }
        }
    }
}

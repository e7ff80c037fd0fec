/*
 * Holds a model's shader type and opacity. Equality and hashing use only the shader type, so two
 * values with different opacity compare equal. ShaderType has no setter and is set only through
 * the constructor.
 */
using System;

namespace LanlaZa.Mobile.DataStructures.Model
{
    [System.Serializable()]
    public struct RenderInfo : IShaderInfo, IEquatable<IShaderInfo>
    {
        public float Opacity { get; set; }
        public MaterialShaderType ShaderType { get; }

        /// <summary>
        /// Also the constructor a JSON read uses, so a stored model keeps its shader type.
        /// </summary>
        [System.Text.Json.Serialization.JsonConstructor]
        public RenderInfo(MaterialShaderType shaderType, float opacity)
        {
            ShaderType = shaderType;            
            Opacity = opacity;
        }

        /// <summary>
        /// Accepts any two IShaderInfo values, so a RenderInfo can equal another implementation
        /// with the same shader type.
        /// </summary>
        public bool Equals(IShaderInfo x, IShaderInfo y)
        {
            return x.ShaderType == y.ShaderType;
        }

        public bool Equals(IShaderInfo other)
        {
            return Equals(this, other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + ShaderType.GetHashCode();
                return hash;
            }
        }
    }
}

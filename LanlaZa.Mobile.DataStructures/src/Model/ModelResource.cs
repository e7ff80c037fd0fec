/*
 * Identifies a model file by name, location and hash. Two resources are equal when all three
 * strings match, ignoring case.
 */
using System;

namespace LanlaZa.Mobile.DataStructures.Model
{
    [System.Serializable()]
    public struct ModelResource : IEquatable<ModelResource>
    {
        public string Filename { get; set; }
        public string Href { get; set; }
        public string Hash { get; set; }

        public ModelResource(string filename, string href, string hash)
        {
            Filename = filename;
            Href = href;
            Hash = hash;
        }

        /// <summary>
        /// All three fields must match; a differing Hash alone makes otherwise identical resources
        /// unequal.
        /// </summary>
        public bool Equals(ModelResource x, ModelResource y)
        {
            return string.Equals(x.Filename, y.Filename, StringComparison.InvariantCultureIgnoreCase) &&
                   string.Equals(x.Href, y.Href, StringComparison.InvariantCultureIgnoreCase) &&
                   string.Equals(x.Hash, y.Hash, StringComparison.InvariantCultureIgnoreCase);
        }

        public bool Equals(ModelResource other)
        {
            return Equals(this, other);
        }

        /// <summary>
        /// Combines the three strings in a fixed order with the 17/23 scheme, wrapping on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + Filename.GetHashCode();
                hash = hash * 23 + Href.GetHashCode();
                hash = hash * 23 + Hash.GetHashCode();
                return hash;
            }
        }
    }
}

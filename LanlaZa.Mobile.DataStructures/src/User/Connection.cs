/*
 * Serializable connection id and logo bytes; equality compares Id by value and Logo by array
 * reference.
 */
using System;

namespace LanlaZa.Mobile.DataStructures.User
{
    [Serializable]
    public struct Connection : IEquatable<Connection>
    {
        public string Id { get; set; }
        public byte[] Logo { get; set; }

        public bool Equals(Connection other)
        {
            return Equals(this.Id, other.Id) && Equals(this.Logo, other.Logo);
        }
    }
}

/*
 * Describes one participant of a case by account ID, name, email and role set, with an equality
 * that treats all role-less actors as alike.
 */
using System;
using System.Collections.Generic;

namespace LanlaZa.Mobile.DataStructures.Case {
    [Serializable]
    public struct CaseActor : IEquatable<CaseActor>
    {
        public HashSet<ActorRole> Roles { get; set; }
        public string AccountID { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }

        /// <summary>
        /// Throws ArgumentException for a null or empty accountId and turns a null name or email
        /// into an empty string. roles is stored as passed and may be null.
        /// </summary>
        public CaseActor(string accountId, string name, string email, HashSet<ActorRole> roles)
            : this() {
            if (string.IsNullOrEmpty(accountId)) { throw new ArgumentException("accountId"); }
            AccountID = accountId;
            Name = string.IsNullOrEmpty(name) ? string.Empty : name;
            Email = string.IsNullOrEmpty(email) ? string.Empty : email;
            Roles = roles;
        }

        public override int GetHashCode()
        {
            var hash = 13;
            // An actor with an empty, non-null Roles set hashes to 13 regardless of its other
            // fields. This matches Equals, which treats any two role-less actors as equal.
            if (Roles != null && Roles.Count == 0)
            {
                return hash;
            }

            hash = (hash * 7) + AccountID.GetHashCode();
            if (Name != null)
            {
                hash = (hash * 7) + StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
            }

            hash = (hash * 7) + StringComparer.OrdinalIgnoreCase.GetHashCode(Email);

            return hash;
        }

        public bool Equals(CaseActor other)
        {
            // Roles are compared as sets, so their order does not matter. Account IDs must match
            // exactly, while names and emails ignore case.
            return (Roles.Count == 0 && other.Roles.Count == 0) || (Roles.SetEquals(other.Roles) &&
                AccountID == other.AccountID &&
                string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(Email, other.Email, StringComparison.OrdinalIgnoreCase));
        }
    }
}

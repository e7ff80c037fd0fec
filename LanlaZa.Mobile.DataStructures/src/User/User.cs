using System;
using System.Collections.Generic;

namespace LanlaZa.Mobile.DataStructures.User
{
    [Serializable]
    public struct User : IEquatable<User>
    {
        public string AccountID { get; set; } // non-null if signed in as company member, otherwise null
        public string CompanyID { get; set; } // non-null if signed in as company member, otherwise null
        public string CompanyName { get; set; } // non-null if signed in as company member, otherwise null
        public string CompanyCountry { get; set; }  // non-null if signed in as company member, otherwise null
        public bool IsAuthenticating { get; set; } // authenticate has been called but not yet returned
        public bool IsAuthenticated { get; set; } // authenticate has been called and returned with non-empty token
        public bool IsDemoUser { get; set; }
        public Token Token { get; set; }
        public string IdentityRegionId { get; set; } // The region of the identity.
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string Username { get; set; }
        public string SessionId { get; set; } // non-null if signed in as company member, otherwise null
        public UserType UserType { get; set; }
        public IList<Connection> Connections { get; set; }
        public byte[] CompanyLogo { get; set; }
        public Guid TreatmentGroupId { get; set; }

        public bool Equals(User other)
        {
            return Equals(AccountID, other.AccountID) &&
                   Equals(CompanyID, other.CompanyID) &&
                   Equals(CompanyName, other.CompanyName) &&
                   Equals(IsAuthenticating, other.IsAuthenticating) &&
                   Equals(IsAuthenticated, other.IsAuthenticated) &&
                   Equals(IsDemoUser, other.IsDemoUser) &&
                   Equals(Token, other.Token) &&
                   Equals(IdentityRegionId, other.IdentityRegionId) &&
                   Equals(Firstname, other.Firstname) &&
                   Equals(Lastname, other.Lastname) &&
                   Equals(Username, other.Username) &&
                   Equals(SessionId, other.SessionId) &&
                   Equals(UserType, other.UserType) &&
                   Equals(CompanyLogo, other.CompanyLogo) &&
                   Equals(TreatmentGroupId, other.TreatmentGroupId);
        }

        /// <summary>
        /// True for any signed-in company member, and also for any non-patient user type even when
        /// CompanyID is null.
        /// </summary>
        public bool IsCompany { get { return CompanyID != null || UserType != UserType.Patient; } }

        /// <summary>
        /// Compares against UTC, matching how Token sets Expiration; a default Token has
        /// DateTime.MinValue and so is never active.
        /// </summary>
        public bool IsActiveToken { get { return Token.Expiration > DateTime.UtcNow; } }

        /// <summary>
        /// A null name part becomes empty, so a user with no names gives a single space.
        /// </summary>
        public string FullName { get { return Firstname + " " + Lastname; } }

        /// <summary>
        /// ClinicAndLab counts as a clinic here but not as a lab in IsLab.
        /// </summary>
        public bool IsClinic
        {
            get
            {
                return UserType == UserType.Clinic || UserType == UserType.ClinicAndLab;
            }
        }

        public bool IsLab
        {
            get
            {
                return UserType == UserType.Lab;
            }
        }
    }
}

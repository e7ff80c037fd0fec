/*
 * Serializable bundle of access, identity and refresh tokens with their type, an address and an
 * absolute UTC expiry.
 */
using System;

namespace LanlaZa.Mobile.DataStructures.User
{
    [Serializable]
    public struct Token : IEquatable<Token>
    {
        public Token(string accessToken, string identityToken, string tokenType, string refreshToken, int expiresIn, string tokenAddress)
        {
            AccessToken = accessToken;
            IdentityToken = identityToken;
            TokenType = tokenType;
            RefreshToken = refreshToken;
            // The relative lifetime becomes an absolute time at construction: expiresIn 3600 gives
            // one hour after the moment this constructor runs.
            Expiration = DateTime.UtcNow.AddSeconds(expiresIn);
            TokenAddress = tokenAddress;
        }

        public string AccessToken { get; set; }
        public string IdentityToken { get; set; }
        public string TokenType { get; set; }
        public string RefreshToken { get; set; }
        public DateTime Expiration { get; set; }
        public string TokenAddress { get; set; }

        /// <summary>
        /// Compares every member, Expiration included, so tokens built from identical arguments a
        /// second apart are not equal.
        /// </summary>
        public bool Equals(Token other)
        {
            return Equals(AccessToken, other.AccessToken) && Equals(IdentityToken, other.IdentityToken) && Equals(TokenType, other.TokenType) && Equals(RefreshToken, other.RefreshToken) && Equals(Expiration, other.Expiration) && Equals(TokenAddress, other.TokenAddress);
        }
    }
}

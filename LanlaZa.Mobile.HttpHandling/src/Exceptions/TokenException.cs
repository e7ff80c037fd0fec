using System;

namespace LanlaZa.Mobile.HttpHandling.Exceptions
{
    /// <summary>
    /// The identity service refused to issue or refresh a token.
    /// </summary>
    public class TokenException : Exception
    {
        public TokenException(string message) : base(message)
        {
        }
    }
}

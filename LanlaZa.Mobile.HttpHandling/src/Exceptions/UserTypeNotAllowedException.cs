using System;

namespace LanlaZa.Mobile.HttpHandling.Exceptions
{
    /// <summary>
    /// The signed-in user is of a type the app does not let in.
    /// </summary>
    public class UserTypeNotAllowedException : Exception
    {
        public UserTypeNotAllowedException()
        {
        }
    }
}

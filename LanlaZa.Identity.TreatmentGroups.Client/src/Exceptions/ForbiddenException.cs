/*
 * Exception type holding only a message, derived from BaseException.
 */
namespace LanlaZa.Identity.TreatmentGroups.Client.Exceptions
{
    public class ForbiddenException : BaseException
    {
        public ForbiddenException(string message) : base(message)
        {
        }
    }
}

/*
 * Exception type holding only a message, derived from BaseException.
 */
namespace LanlaZa.Identity.TreatmentGroups.Client.Exceptions
{
    public class UnauthorizedException : BaseException
    {
        public UnauthorizedException(string message) : base(message)
        {
        }
    }
}

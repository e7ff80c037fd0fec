/*
 * Exception type holding only a message, derived from BaseException.
 */
namespace LanlaZa.Identity.TreatmentGroups.Client.Exceptions
{
    public class BadRequestException: BaseException
    {
        public BadRequestException(string message) : base(message)
        {
        }
    }
}

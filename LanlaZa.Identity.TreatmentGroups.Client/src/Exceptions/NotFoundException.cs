/*
 * Exception type holding only a message, derived from BaseException.
 */
namespace LanlaZa.Identity.TreatmentGroups.Client.Exceptions
{
    public class NotFoundException: BaseException
    {
        public NotFoundException(string message) : base(message)
        {
        }
    }
}

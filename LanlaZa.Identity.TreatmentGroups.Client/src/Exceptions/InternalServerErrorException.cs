/*
 * Exception type holding only a message and adding nothing to BaseException.
 */
namespace LanlaZa.Identity.TreatmentGroups.Client.Exceptions
{
    public class InternalServerErrorException : BaseException
    {
        public InternalServerErrorException(string message) : base(message)
        {
        }
    }
}

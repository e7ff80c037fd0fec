/*
 * Exception for bad requests; it passes only a message to BaseException.
 */
namespace LanlaZa.Identity.Data.Dto
{
    public class BadRequestException : BaseException
    {
        public BadRequestException(string message) : base(message) { }
    }
}

/*
 * Exception for forbidden requests; it passes only a message to BaseException.
 */
namespace LanlaZa.Identity.Data.Dto
{
    public class ForbiddenException : BaseException
    {
        public ForbiddenException(string message) : base(message) { }
    }
}

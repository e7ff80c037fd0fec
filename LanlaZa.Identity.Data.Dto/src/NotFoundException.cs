/*
 * Exception for missing items; it passes only a message to BaseException.
 */
namespace LanlaZa.Identity.Data.Dto
{
    public class NotFoundException : BaseException
    {
        public NotFoundException(string message) : base(message) { }
    }
}

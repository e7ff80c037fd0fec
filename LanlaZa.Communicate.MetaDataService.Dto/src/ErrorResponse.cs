/*
 * Error body returned by the service, with messages, exception type and an ErrorCode.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public class ErrorResponse
    {
        public string Message { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionType { get; set; }
        public ErrorCode ErrorCode { get; set; }
    }
}

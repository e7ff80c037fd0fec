/*
 * Declares synchronous and asynchronous checks of an HttpResponseMessage for implementations to
 * perform.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace LanlaZa.Communicate.Exceptions.Validators
{
    public interface IResponseValidator
    {
        void ValidateResponse(HttpResponseMessage response);

        Task ValidateResponseAsync(HttpResponseMessage response);
    }
}

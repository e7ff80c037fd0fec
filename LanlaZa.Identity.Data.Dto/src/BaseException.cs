/*
 * Common base of the BadRequest, Forbidden and NotFound exceptions; it only forwards a message.
 */
using System;

namespace LanlaZa.Identity.Data.Dto
{
    public class BaseException : Exception
    {
        public BaseException(string message) : base(message) { }
    }
}

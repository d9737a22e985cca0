/*
 * Plain response status enum, implicitly numbered Success 0, Error 1, TooManyRequest 2.
 */
using Common.Api.Models;
using Common.Models;

namespace CentralizedAPI.Responses
{
    public enum TranslatedResponseStatus
    {
        Success,
        Error,
        TooManyRequest
    }
}

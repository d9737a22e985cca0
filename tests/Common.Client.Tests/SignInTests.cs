using System.Security.Cryptography;
using System.Text;
using Common.Client;
using Common.Models;
using Xunit;

namespace Common.Client.Tests
{
    public class SignInTests
    {
        [Theory]
        [InlineData("app://host/authenticate?provider=google&code=abc123", true, "google", "abc123", "", true, false)]
        [InlineData("app://host/authenticate?provider=google&error=access_denied", true, "google", "", "access_denied", false, true)]
        [InlineData("app://host/login?provider=google&code=abc123", false, null, null, null, false, false)]
        public void WebHandlerReadsTheAuthenticateCallback(string uri, bool created, string provider, string code, string error, bool valid, bool hasError)
        {
            Assert.Equal(created, WebHandler.Create(new Uri(uri), out WebHandler handler));
            if (!created)
            {
                Assert.Null(handler);
                return;
            }

            Assert.Equal(provider, handler.Provider);
            Assert.Equal(code, handler.Code);
            Assert.Equal(error, handler.Error);
            Assert.Equal(valid, handler.IsValid);
            Assert.Equal(hasError, handler.HasError);
        }

        [Fact]
        public void ComputeHmacIsTheBase64HmacSha256OfTheMessage()
        {
            const string message = "GET http://127.0.0.1/ping1700000000";
            using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes("secret-key"));
            string expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(message)));

            Assert.Equal(expected, RequestSigner.ComputeHmac(message, "secret-key"));
            Assert.NotEqual(expected, RequestSigner.ComputeHmac(message, "other-key"));
        }
    }
}

using System;

namespace 놆
{
    public class AuthorizationCodeRequest
    {
        public string Code { get; set; } = String.Empty;
        public string Verifier { get; set; }
    }
}

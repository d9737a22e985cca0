using System;

namespace 놆
{
    public class PasswordResetRequest
    {
        public string Password { get; set; } = String.Empty;
        public string Token { get; set; } = String.Empty;
    }
}

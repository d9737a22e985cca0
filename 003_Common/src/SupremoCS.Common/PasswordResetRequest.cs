/*
 * Pairs a new password with a reset token; both start empty.
 */
using System;

namespace SupremoCS.Common
{
    public class PasswordResetRequest
    {
        public string Password { get; set; } = String.Empty;
        public string Token { get; set; } = String.Empty;
    }
}

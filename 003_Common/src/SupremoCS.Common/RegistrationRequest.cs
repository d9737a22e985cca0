/*
 * Sign-up payload of user name, password, display name and subscription key; each starts as an
 * empty string.
 */
using System;

namespace SupremoCS.Common
{
    public class RegistrationRequest
    {
        public string UserName { get; set; } = String.Empty;
        public string Password { get; set; } = String.Empty;
        public string DisplayName { get; set; } = String.Empty;
        public string SubscriptionKey { get; set; } = String.Empty;
    }
}

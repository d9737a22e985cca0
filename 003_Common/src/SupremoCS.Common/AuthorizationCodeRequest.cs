/*
 * Carries an authorization code, which starts empty, and a verifier, which starts null.
 */
using System;

namespace SupremoCS.Common
{
    public class AuthorizationCodeRequest
    {
        public string Code { get; set; } = String.Empty;
        public string Verifier { get; set; }
    }
}

/*
 * Login payload of machine id, user name, password, code and secret; each field starts as an empty
 * string.
 */
using System;

namespace SupremoCS.Common
{
    public class LoginRequest
    {
        public string MachineId { get; set; } = String.Empty;
        public string UserName { get; set; } = String.Empty;
        public string Password { get; set; } = String.Empty;
        public string Code { get; set; } = String.Empty;
        public string Secret { get; set; } = String.Empty;
    }
}

using SupremoCS.Common;

namespace Common.Api.Authentication
{
    /// <summary>
    /// This client's machine as the server knows it.
    /// </summary>
    public static class Admin
    {
        /// <summary>
        /// The machine posted at registration: its machine id.
        /// </summary>
        public static object Machine => new { ClientConfig.MachineId };
    }
}

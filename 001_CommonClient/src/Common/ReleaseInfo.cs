namespace Common
{
    public static class ReleaseInfo
    {
        /// <summary>
        /// Name of the environment variable that overrides the relay host.
        /// </summary>
        public const string RelayServerEnvVariable = "SUPREMO_RELAY_SERVER";
    }
}

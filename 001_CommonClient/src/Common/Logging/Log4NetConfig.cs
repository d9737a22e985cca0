namespace Common.Logging
{
    public static class Log4NetConfig
    {
        /// <summary>
        /// Whether secrets may be written in the logs (set by the command-line parameter <see cref="Constants.ShowSecretParameter"/>).
        /// </summary>
        public static bool ShowSecret;
    }
}

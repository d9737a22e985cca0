namespace RalvaTia.ClientAmo.Properties
{
    /// <summary>
    /// Texts of the configuration reader, the file downloader and the analytics.
    /// </summary>
    internal static class Strings
    {
        internal static string Common_IsEmpty_Query => "";
        internal static string UnresolvedEnvironmentVariables => "Unresolved environment variables:";
        internal static string InvaliedConfigFormat => "The configuration is not in a valid INI format.";
        internal static string DotPending => ".pending";
        internal static string MissingDataSequence => "Some parts of the file are missing.";
        internal static string AutoUpdateFileName => "SupremoUpdate.exe";
        internal static string ActualFileSizeDoesNotMatchExpected => "The file size does not match: {0} bytes expected, {1} bytes received.";
        internal static string RelayPrefix => "R:";
        internal static string RelayPerStunanyPrefix => "S:";
    }
}

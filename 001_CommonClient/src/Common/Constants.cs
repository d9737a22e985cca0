using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// Command-line parameter names (lower case: arguments are lower-cased before they are compared) and the relay's defaults.
    /// </summary>
    public static class Constants
    {
        public const string WaitForPidParameter = "--wait-for-pid";
        public const string UpdateDestinationParameter = "--update-destination";
        public const string UninstallParameter = "--uninstall";
        public const string UninstallAlternativeParameter = "/uninstall";
        public const string PerformanceTestParameter = "--performance-test";
        public const string PerformanceTestAlternativeParameter = "/performance-test";
        public const string LogParameter = "--log";
        public const string EnableReconnectionParameter = "--enable-reconnection";
        public const string TokenParameter = "--token";
        public const string ClientConfigurationParameter = "--client-configuration";
        public const string InstallAccessParameter = "--install-access";
        public const string ServerParameter = "--server";
        public const string SecurityTokenParameter = "--security-token";
        public const string DeveloperParameter = "--developer";
        public const string StartupConfigurationTokenParameter = "--startup-configuration-token";
        public const string UniversalConfigDisableWallpaperParameter = "--disable-wallpaper";
        public const string UniversalConfigEnableWallpaperParameter = "--enable-wallpaper";
        public const string IsInteractiveSessionParameter = "--interactive-session";
        public const string ConnectOrStartSessionParameter = "--connect";
        public const string ConnectOrStartSessionAlternativeParameter = "/connect";
        public const string ServerReconnectTokenParameter = "--server-reconnect-token";
        public const string SessionKeyParameter = "--session-key";
        public const string ShowSecretParameter = "--show-secret";
        public const string DisableMorphCursorParameter = "--disable-morph-cursor";

        /// <summary>
        /// The relay used when the environment variable <see cref="ReleaseInfo.RelayServerEnvVariable"/> names none.
        /// </summary>
        public const string DefaultPublicRelayAddress = "relay.supremo.example";

        public const string DefaultRoomId = "lobby";

        /// <summary>
        /// The host that viewer connection URIs name.
        /// </summary>
        public const string Hostname = DefaultPublicRelayAddress;

        /// <summary>
        /// The relays that serve the same rooms: a viewer URI may name any of them.
        /// </summary>
        public static readonly HashSet<string> SecondaryRelayAddresses = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
        {
            DefaultPublicRelayAddress,
            "relay2.supremo.example",
            "relay3.supremo.example"
        };
    }
}

using System;
using Common.Logging;
using log4net;

namespace Common.Models
{
    public class CommandlineArguments
    {
        private string[] _arguments;

        public string[] Arguments
        {
            get => _arguments;
            private set => _arguments = value;
        }

        public bool IsClientConfiguration { get; private set; }

        public int WaitForPid { get; private set; }

        public string UpdateDestinationFolder { get; private set; } = string.Empty;

        private static readonly ILog _logger = LogManager.GetLogger(LogExtensions.GetCurrentClassLogger());

        public bool IsUninstall;
        public bool IsPerformanceTest;

        public bool IsInteractiveSession;
        public bool IsConnectingOrStartingSession;

        public string Hostname = string.Empty;
        public string Accesstoken = string.Empty;

        public string SecurityToken = string.Empty;
        public string Developer = string.Empty;

        public string StartupConfigurationToken = string.Empty;
        public string ServerReconnectToken = string.Empty;

        public string SessionKey = string.Empty;

        public string ClientConfiguration = string.Empty;
        public string TempLogFolder = string.Empty;

        public bool DisableMorphCursor;
        public bool? DisableWallpaper;

        public bool EnableReconnection;

        public bool DisableConfiguration;

        public CommandlineArguments()
        {
        }

        public CommandlineArguments(string[] arguments)
        {
            Arguments = arguments;
            ParseArguments();
        }

        /// <summary>
        /// Returns whether the command-line arguments contain a host and an access token
        /// </summary>
        public bool ContainsClientTokenConfiguration()
        {
            return !string.IsNullOrEmpty(Accesstoken) && !string.IsNullOrEmpty(Hostname);
        }

        private void ParseArguments()
        {
            for (var i = 0; i < Arguments.Length; i++)
            {
                var arg = Arguments[i].ToLowerInvariant();

                if (!string.IsNullOrEmpty(arg))
                {
                    switch (arg)
                    {
                        case Constants.WaitForPidParameter:
                        {
                            if (Arguments.Length > i + 1)
                            {
                                var pid = Arguments[i + 1];
                                if (pid != null && int.TryParse(pid, out var intPid))
                                {
                                    WaitForPid = intPid;
                                    i++;
                                }
                            }

                            break;
                        }
                        case Constants.UpdateDestinationParameter:
                        {
                            if (Arguments.Length > i + 1)
                            {
                                var destinationFolder = Arguments[i + 1];
                                if (!string.IsNullOrEmpty(destinationFolder))
                                {
                                    UpdateDestinationFolder = destinationFolder;
                                    i++;
                                }
                            }

                            break;
                        }
                        case Constants.UninstallParameter:
                        case Constants.UninstallAlternativeParameter:
                        {
                            IsUninstall = true;
                            break;
                        }
                        case Constants.PerformanceTestParameter:
                        case Constants.PerformanceTestAlternativeParameter:
                        {
                            IsPerformanceTest = true;
                            break;
                        }
                        case Constants.LogParameter:
                        {
                            if (Arguments.Length > i + 1)
                            {
                                var tempLogFolder = Arguments[i + 1];
                                if (!string.IsNullOrEmpty(tempLogFolder))
                                {
                                    TempLogFolder = tempLogFolder;
                                    i++;
                                }
                            }

                            break;
                        }
                        case Constants.EnableReconnectionParameter:
                            EnableReconnection = true;
                            break;
                        case Constants.TokenParameter:
                        {
                            if (Arguments.Length > i + 1)
                            {
                                var tAccesstoken = Arguments[i + 1];
                                if (!string.IsNullOrEmpty(tAccesstoken))
                                {
                                    Accesstoken = tAccesstoken;
                                    i++;
                                }
                            }

                            break;
                        }
                        case Constants.ClientConfigurationParameter:
                        {
                            if (Arguments.Length > i + 1)
                            {
                                var tClientConfiguration = Arguments[i + 1];
                                if (!string.IsNullOrEmpty(tClientConfiguration))
                                {
                                    ClientConfiguration = tClientConfiguration;
                                    i++;
                                    IsClientConfiguration = true;
                                }
                            }

                            break;
                        }
                        case Constants.InstallAccessParameter:
                            DisableConfiguration = true;
                            IsClientConfiguration = true;
                            break;
                        case Constants.ServerParameter:
                        {
                            if (Arguments.Length > i + 1)
                            {
                                var tHostname = Arguments[i + 1];
                                if (!string.IsNullOrEmpty(tHostname))
                                {
                                    Hostname = tHostname;
                                    i++;
                                }
                            }

                            break;
                        }
                        case Constants.SecurityTokenParameter:
                        {
                            if (Arguments.Length > i + 1)
                            {
                                var tSecurityToken = Arguments[i + 1];
                                if (!string.IsNullOrEmpty(tSecurityToken))
                                {
                                    SecurityToken = tSecurityToken;
                                    i++;
                                    IsClientConfiguration = true;
                                }
                            }

                            break;
                        }
                        case Constants.DeveloperParameter:
                        {
                            if (Arguments.Length > i + 1)
                            {
                                var tDeveloper = Arguments[i + 1];
                                if (!string.IsNullOrEmpty(tDeveloper))
                                {
                                    Developer = tDeveloper;
                                    i++;
                                    IsClientConfiguration = true;
                                }
                            }

                            break;
                        }
                        case Constants.StartupConfigurationTokenParameter:
                        {
                            if (Arguments.Length > i + 1)
                            {
                                var tStartupConfigurationToken = Arguments[i + 1];
                                if (!string.IsNullOrEmpty(tStartupConfigurationToken))
                                {
                                    StartupConfigurationToken = tStartupConfigurationToken;
                                    i++;
                                    IsClientConfiguration = true;
                                }
                            }

                            break;
                        }
                        case Constants.UniversalConfigDisableWallpaperParameter:
                            DisableWallpaper = true;
                            IsClientConfiguration = true;
                            break;
                        case Constants.UniversalConfigEnableWallpaperParameter:
                            DisableWallpaper = false;
                            IsClientConfiguration = true;
                            break;
                        case Constants.IsInteractiveSessionParameter:
                            IsInteractiveSession = true;
                            break;
                        case Constants.ConnectOrStartSessionParameter:
                        case Constants.ConnectOrStartSessionAlternativeParameter:
                            IsConnectingOrStartingSession = true;
                            break;
                        case Constants.ServerReconnectTokenParameter:
                            if (Arguments.Length > i + 1)
                            {
                                var tServerReconnectToken = Arguments[i + 1];
                                if (!string.IsNullOrEmpty(tServerReconnectToken))
                                {
                                    ServerReconnectToken = tServerReconnectToken;
                                    i++;
                                }
                            }

                            break;
                        case Constants.SessionKeyParameter:
                            if (Arguments.Length > i + 1)
                            {
                                var tSessionKey = Arguments[i + 1];
                                if (!string.IsNullOrEmpty(tSessionKey))
                                {
                                    SessionKey = tSessionKey;
                                    i++;
                                }
                            }

                            break;
                        case Constants.ShowSecretParameter:
                            Log4NetConfig.ShowSecret = true;
                            break;
                        case Constants.DisableMorphCursorParameter:
                            DisableMorphCursor = true;
                            break;
                        default:
                            _logger.Debug(Language.StringParsingArgumentNotParsed + arg);
                            break;
                    }
                }
            }
        }
    }
}

using System;
using System.Diagnostics;
using Common.Logging;
using log4net;

namespace Common.Models
{
    public class ConnectionInfo
    {
        public enum ConnectionRole : byte
        {
            /// <summary>
            /// Data is flowing in to the computer this program is running on. (The shared screen)
            /// </summary>
            Viewer = 0,

            /// <summary>
            /// Data is flowing out from the computer this program is running on. (The main computer)
            /// </summary>
            Sharer = 1,

            /// <summary>
            /// Data is flowing in to the computer this program is running on and is unattended. (The shared computer)
            /// </summary>
            Unattended = 2,

            /// <summary>
            /// Data is flowing out from the computer this program is running on and is unattended. (The shared computer)
            /// </summary>
            UnattendedSharer = 3,

            /// <summary>
            /// Data is flowing out from the computer this program is running on and is unattended. (The host computer)
            /// </summary>
            CommandSender = 4,

            /// <summary>
            /// Role has not been defined or parsed yet.
            /// </summary>
            Undefined = byte.MaxValue
        }

        private ConnectionRole connectionRole;
        private string relayHostname;
        private string displayName;
        private int port;
        private string password;
        private string roomId;
        private string displayRoomId;
        private int userId;

        private static readonly ILog logger = LogManager.GetLogger(LogExtensions.GetCurrentClassLogger());

        private static readonly string computerName = Environment.MachineName;

        public static ConnectionRole GetConnectionRole(string role)
        {
            var connRole = ConnectionRole.Undefined;
            switch (role)
            {
                case "sharer":
                    connRole = ConnectionRole.Sharer;
                    break;
                case "viewer":
                    connRole = ConnectionRole.Viewer;
                    break;
                case "unattended_sharing":
                    connRole = ConnectionRole.UnattendedSharer;
                    break;
                case "command":
                    connRole = ConnectionRole.CommandSender;
                    break;
            }

            return connRole;
        }

        public static bool IsRoleSharer(ConnectionRole role)
        {
            return ConnectionRole.Sharer.Equals(role) || ConnectionRole.UnattendedSharer.Equals(role);
        }

        public ConnectionInfo()
        {
            connectionRole = ConnectionRole.Undefined;
            relayHostname = Environment.GetEnvironmentVariable(ReleaseInfo.RelayServerEnvVariable);
            if (string.IsNullOrEmpty(relayHostname))
            {
                relayHostname = Constants.DefaultPublicRelayAddress;
            }
            else
            {
                relayHostname = Environment.GetEnvironmentVariable(ReleaseInfo.RelayServerEnvVariable);
            }

            roomId = Constants.DefaultRoomId;
            port = 443;
            displayName = Environment.UserName;
        }

        public ConnectionRole Role
        {
            get => connectionRole;
            set
            {
                connectionRole = value;
                logger.Debug(Language.ConnectionInfoConnectionRoleSet + Enum.GetName(typeof(ConnectionRole), value));
            }
        }

        public string RelayHostname
        {
            get => relayHostname;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Language.ConnectionInfoRelayNotFound);
                }

                relayHostname = value;
                logger.Debug(Language.ConnectionInfoServerSetTo + value);
            }
        }

        public string RoomId
        {
            get => roomId;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Language.ConnectionInfoRoomIDNotProvided);
                }

                roomId = value;
                logger.Debug(Language.ConnectionInfoRoomIDSetTo + value);
            }
        }

        public string DisplayRoomId
        {
            get
            {
                if (string.IsNullOrEmpty(displayRoomId))
                {
                    return roomId;
                }

                return displayRoomId;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    displayRoomId = roomId;
                }

                displayRoomId = value;
                logger.Debug(Language.ConnectionInfoDisplayRoomIdSetTo + value);
            }
        }

        public string DisplayName
        {
            get => displayName;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Language.ConnectionInfoDisplayNameInvalid);
                }

                displayName = value;
                logger.Debug(Language.ConnectionInfoDisplayNameSetTo + value);
            }
        }

        public string ComputerSurname
        {
            get;
            set;
        }


        public string Password
        {
            get => password;
            set => password = value ?? string.Empty;
        }

        public string ComputerName => computerName;

        public int Port
        {
            get => port;
            set
            {
                port = value;
                logger.Debug(Language.ConnectionInfoPortSetTo + value);
            }
        }

        public bool IsFreshdeskSet
        {
            get;
            set;
        }

        public int UserId
        {
            get => userId;
            set
            {
                userId = value;
                logger.Debug(Language.ConnectionInfoUserIdSetTo + value);
            }
        }

        /// <summary>
        /// Attempts to populate a connection info instance from an connection URI
        /// </summary>
        /// <param name="connectionString">Connection URI</param>
        /// <param name="connectionInfo">Info populated from connection URI</param>
        /// <returns>True if parsed successfully, False otherwise</returns>
        public static bool ParseConnectionString(Uri connectionString, out ConnectionInfo connectionInfo)
        {
            connectionInfo = new ConnectionInfo();
            try
            {
                var host = connectionString.Host;
                var path = connectionString.AbsolutePath;
                logger.Debug(Language.ConnectionInfoConnectionStringFound + path + Language.ConnectionInfoFrom + host + ".");
                var splitPath = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (splitPath.Length < 2 || splitPath.Length > 3)
                {
                    logger.Debug(Language.ConnectionInfoInvalidLengthPath + splitPath.Length);
                    return false;
                }

                if (string.IsNullOrEmpty(host))
                {
                    logger.Debug(Language.ConnectionInfoInvalidNoHost);
                    return false;
                }

                if (string.IsNullOrEmpty(splitPath[0]))
                {
                    logger.Debug(Language.ConnectionInfoInvalidNoRole);
                    return false;
                }

                if (string.IsNullOrEmpty(splitPath[1]))
                {
                    logger.Debug(Language.ConnectionInfoInvalidNoRoom);
                    return false;
                }

                // determine the role
                connectionInfo.connectionRole = GetConnectionRole(splitPath[0]);

                // determine the session ID
                connectionInfo.roomId = splitPath[1];

                switch (connectionInfo.connectionRole)
                {
                    case ConnectionRole.UnattendedSharer:
                    {
                        // add support for parsing a port in the connection string
                        var pHostItems = connectionString.Authority.Split(':');
                        if (pHostItems.Length.Equals(2) && int.TryParse(pHostItems[1], out var port))
                        {
                            connectionInfo.relayHostname = pHostItems[0];
                            connectionInfo.port = port;
                        }
                        else
                        {
                            connectionInfo.relayHostname = host;
                        }

                        logger.Debug(Language.ConnectionInfoRelay + connectionInfo.relayHostname);

                        if (ConnectionRole.UnattendedSharer.Equals(connectionInfo.connectionRole))
                        {
                            connectionInfo.DisplayName = string.Format(Language.ConnectionInfoUnattendedSharerComputerNameSessionId, computerName, Process.GetCurrentProcess().SessionId);
                        }

                        break;
                    }
                    case ConnectionRole.Viewer:
                        logger.Debug(Language.ConnectionInfoSharerViewerHost + host);

                        if (!Constants.Hostname.Equals(host, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (Constants.SecondaryRelayAddresses.Contains(Constants.Hostname) && Constants.SecondaryRelayAddresses.Contains(host))
                            {
                                // do nothing as its valid.
                            }
                            else
                            {
                                logger.Error(Language.ConnectionInfoInvalidRelay + Constants.Hostname + Language.ConnectionInfoInvalidRelayEnd);
                                return false;
                            }
                        }

                        if (!(splitPath.Length >= 3) || string.IsNullOrEmpty(splitPath[2]))
                        {
                            logger.Error(Language.ConnectionInfoInvalidPassword);
                            return false;
                        }

                        connectionInfo.password = splitPath[2];
                        break;
                    default:
                        logger.Error(string.Format(Language.ConnectionInfoInvalidRole, connectionInfo.Role));
                        break;
                }

                logger.Debug(Language.ConnectionInfoConnectionRoleSet + Enum.GetName(typeof(ConnectionRole), connectionInfo.connectionRole));
                logger.Debug(Language.ConnectionInfoRoomIDSetTo + connectionInfo.roomId);

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(Language.ConnectionInfoException, ex);
                return false;
            }
        }

        public bool IsViewerConfigurationValid()
        {
            return ConnectionRole.Viewer.Equals(Role) && !string.IsNullOrEmpty(RoomId) && !string.IsNullOrEmpty(Password);
        }
    }
}

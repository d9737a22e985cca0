using System.Security.Cryptography;
using System.Text;
using Common.Models;
using Common.Providers;
using Xunit;

namespace Common.Client.Tests
{
    public class ArgumentsTests
    {
        private static object Read(CommandlineArguments arguments, string member)
        {
            var type = typeof(CommandlineArguments);
            return type.GetField(member)?.GetValue(arguments) ?? type.GetProperty(member)?.GetValue(arguments);
        }

        [Theory]
        [InlineData(Constants.WaitForPidParameter, "WaitForPid", "1234", false)]
        [InlineData(Constants.UpdateDestinationParameter, "UpdateDestinationFolder", "/opt/update", false)]
        [InlineData(Constants.LogParameter, "TempLogFolder", "/tmp/log", false)]
        [InlineData(Constants.TokenParameter, "Accesstoken", "Token-1", false)]
        [InlineData(Constants.ClientConfigurationParameter, "ClientConfiguration", "Cfg", true)]
        [InlineData(Constants.ServerParameter, "Hostname", "127.0.0.1", false)]
        [InlineData(Constants.SecurityTokenParameter, "SecurityToken", "Sec", true)]
        [InlineData(Constants.DeveloperParameter, "Developer", "Dev", true)]
        [InlineData(Constants.StartupConfigurationTokenParameter, "StartupConfigurationToken", "Start", true)]
        [InlineData(Constants.ServerReconnectTokenParameter, "ServerReconnectToken", "Rec", false)]
        [InlineData(Constants.SessionKeyParameter, "SessionKey", "Key", false)]
        public void ParametersTakeTheirValueInAnyCase(string parameter, string member, string value, bool isClientConfiguration)
        {
            foreach (string spelling in new[] { parameter, parameter.ToUpperInvariant() })
            {
                var arguments = new CommandlineArguments(new[] { "--unknown", spelling, value, "--unknown-too" });
                Assert.Equal(value, Read(arguments, member).ToString());
                Assert.Equal(isClientConfiguration, arguments.IsClientConfiguration);
            }

            var withoutValue = new CommandlineArguments(new[] { parameter });
            Assert.Equal(Read(new CommandlineArguments(), member), Read(withoutValue, member));
            Assert.False(withoutValue.IsClientConfiguration);
        }

        [Theory]
        [InlineData(Constants.UninstallParameter, "IsUninstall", true, false)]
        [InlineData(Constants.PerformanceTestParameter, "IsPerformanceTest", true, false)]
        [InlineData(Constants.EnableReconnectionParameter, "EnableReconnection", true, false)]
        [InlineData(Constants.InstallAccessParameter, "DisableConfiguration", true, true)]
        [InlineData(Constants.UniversalConfigDisableWallpaperParameter, "DisableWallpaper", true, true)]
        [InlineData(Constants.UniversalConfigEnableWallpaperParameter, "DisableWallpaper", false, true)]
        [InlineData(Constants.IsInteractiveSessionParameter, "IsInteractiveSession", true, false)]
        [InlineData(Constants.ConnectOrStartSessionParameter, "IsConnectingOrStartingSession", true, false)]
        [InlineData(Constants.DisableMorphCursorParameter, "DisableMorphCursor", true, false)]
        public void SwitchesSetTheirFlagInAnyCase(string parameter, string member, bool expected, bool isClientConfiguration)
        {
            foreach (string spelling in new[] { parameter, parameter.ToUpperInvariant() })
            {
                var arguments = new CommandlineArguments(new[] { "--unknown", spelling });
                Assert.Equal(expected, Read(arguments, member));
                Assert.Equal(isClientConfiguration, arguments.IsClientConfiguration);
            }
        }

        [Fact]
        public void ShowSecretSwitchTurnsOnSecretLogging()
        {
            new CommandlineArguments(new[] { Constants.ShowSecretParameter });
            Assert.True(Common.Logging.Log4NetConfig.ShowSecret);
        }

        [Theory]
        [InlineData("t", "127.0.0.1", true)]
        [InlineData("t", "", false)]
        [InlineData("", "127.0.0.1", false)]
        public void ContainsClientTokenConfigurationNeedsTokenAndServer(string token, string server, bool expected)
        {
            var arguments = new CommandlineArguments(new[] { Constants.TokenParameter, token, Constants.ServerParameter, server });
            Assert.Equal(expected, arguments.ContainsClientTokenConfiguration());
        }

        [Theory]
        [InlineData("sharer", ConnectionInfo.ConnectionRole.Sharer, true)]
        [InlineData("unattended_sharing", ConnectionInfo.ConnectionRole.UnattendedSharer, true)]
        [InlineData("other", ConnectionInfo.ConnectionRole.Undefined, false)]
        public void RolesAreReadFromTheirNames(string name, ConnectionInfo.ConnectionRole role, bool isSharer)
        {
            Assert.Equal(role, ConnectionInfo.GetConnectionRole(name));
            Assert.Equal(isSharer, ConnectionInfo.IsRoleSharer(role));
        }

        [Theory]
        [InlineData("https://{0}/viewer/room-1/pass-1", true)]
        [InlineData("https://127.0.0.1/viewer/room-1/pass-1", false)]
        [InlineData("https://{0}/viewer/room-1", false)]
        [InlineData("https://{0}/viewer", false)]
        [InlineData("https://{0}/viewer/room-1/pass-1/extra", false)]
        public void ParsesViewerUrisOnTheRelayHostWithRoomAndPasswordOnly(string uri, bool accepted)
        {
            Assert.Equal(accepted, ConnectionInfo.ParseConnectionString(new Uri(string.Format(uri, Constants.Hostname)), out ConnectionInfo info));
            if (accepted)
            {
                Assert.Equal((ConnectionInfo.ConnectionRole.Viewer, "room-1", "pass-1"), (info.Role, info.RoomId, info.Password));
                Assert.True(info.IsViewerConfigurationValid());
            }
        }

        [Theory]
        [InlineData("https://127.0.0.1:8443/unattended_sharing/room-2", 8443)]
        [InlineData("https://127.0.0.1/unattended_sharing/room-2", 443)]
        public void ParsesAnUnattendedSharerUriWithAndWithoutPort(string uri, int port)
        {
            Assert.True(ConnectionInfo.ParseConnectionString(new Uri(uri), out ConnectionInfo info));
            Assert.Equal((ConnectionInfo.ConnectionRole.UnattendedSharer, "127.0.0.1", port, "room-2"), (info.Role, info.RelayHostname, info.Port, info.RoomId));
            Assert.Contains(Environment.MachineName, info.DisplayName);
            Assert.False(info.IsViewerConfigurationValid());
        }

        [Fact]
        public void RelayHostComesFromItsEnvironmentVariableWhenSet()
        {
            Environment.SetEnvironmentVariable(ReleaseInfo.RelayServerEnvVariable, "127.0.0.1");
            try
            {
                Assert.Equal("127.0.0.1", new ConnectionInfo().RelayHostname);
            }
            finally
            {
                Environment.SetEnvironmentVariable(ReleaseInfo.RelayServerEnvVariable, null);
            }

            var info = new ConnectionInfo();
            Assert.Equal((Constants.DefaultPublicRelayAddress, Constants.DefaultRoomId, 443), (info.RelayHostname, info.RoomId, info.Port));
        }

        [Fact]
        public void SettersRefuseEmptyValues()
        {
            var info = new ConnectionInfo();
            Assert.Throws<ArgumentException>(() => info.RelayHostname = "");
            Assert.Throws<ArgumentException>(() => info.RoomId = null);
            Assert.Throws<ArgumentException>(() => info.DisplayName = "");
            info.Password = null;
            Assert.Equal(string.Empty, info.Password);

            info.Role = ConnectionInfo.ConnectionRole.Viewer;
            info.RoomId = "room";
            Assert.False(info.IsViewerConfigurationValid());
        }

        [Theory]
        [InlineData(16, "Aa0!", "Aa0!")]
        [InlineData(4, "", "Aa0!")]
        [InlineData(10, "0!", "!")]
        public void GeneratedPasswordsHaveTheLengthAndCharactersAsked(int length, string can, string must)
        {
            bool[] c = "Aa0!".Select(k => can.Contains(k)).ToArray(), m = "Aa0!".Select(k => must.Contains(k)).ToArray();
            foreach (string generated in new[] { PasswordGenerator.Generate(length, c[0], c[1], c[2], c[3], m[0], m[1], m[2], m[3]),
                PasswordGenerator.Generate(length, Rules(c[0], c[1], c[2], c[3]), Rules(m[0], m[1], m[2], m[3])) })
            {
                Assert.Equal(length, generated.Length);
                Assert.All(generated, x => Assert.Contains(Kind(x), can + must));
                Assert.All(must, k => Assert.Contains(generated, x => Kind(x) == k));
            }
        }

        private static Dictionary<PasswordElement, bool> Rules(bool upper, bool lower, bool numbers, bool special) =>
            new() { [PasswordElement.Uppercase] = upper, [PasswordElement.Lowercase] = lower, [PasswordElement.NumericChar] = numbers, [PasswordElement.SpecialChar] = special };

        private static char Kind(char c) => char.IsUpper(c) ? 'A' : char.IsLower(c) ? 'a' : char.IsDigit(c) ? '0' : '!';

        [Fact]
        public void GenerateRefusesWhatCannotBeMade()
        {
            Assert.Throws<ArgumentException>(() => PasswordGenerator.Generate(8, false, false, false, false, false, false, false, false));
            Assert.Throws<ArgumentException>(() => PasswordGenerator.Generate(2, false, false, false, false, true, true, true, false));
            Assert.Matches("^[a-z0-9]{6}$", PasswordGenerator.Generate(6, null, null));
        }

        [Fact]
        public void MyPasswordIsGeneratedOnceWithPwlenAndTheClientRules()
        {
            string password = ClientGlobal.MyPassword;
            Assert.Matches("^[a-z0-9]{" + ClientGlobal.PWLEN + "}$", password);
            Assert.Equal(password, ClientGlobal.MyPassword);

            (ClientGlobal.PasswordCanContain, ClientGlobal.PasswordMustContainAtLeast) = (Rules(true, false, false, false), Rules(false, false, true, false));
            ClientGlobal.MyPassword = null;
            Assert.Matches("^[A-Z0-9]{" + ClientGlobal.PWLEN + "}$", ClientGlobal.MyPassword);
            Assert.Matches("[0-9]", ClientGlobal.MyPassword);
        }

        [Fact]
        public void SessionCipherDecryptsWithTheSessionPasswordOnly()
        {
            byte[] data = Encoding.UTF8.GetBytes("a session message that spans more than one AES block");
            byte[] encrypted = Encryption.SessionCipher.Encrypt(data);

            Assert.Equal(data, Encryption.SessionCipher.Decrypt(encrypted, encrypted.Length, Encryption.SessionCipher.GetSessionPassword()));
            Assert.NotEqual(data, Encryption.SessionCipher.Decrypt(encrypted, encrypted.Length, "another password"));
            Assert.Equal(data, Encryption.SessionCipher.Decrypt(encrypted.Concat(new byte[16]).ToArray(), encrypted.Length, Encryption.SessionCipher.GetSessionPassword()));

            // two threads decrypting at once, each with its own password
            Parallel.For(0, 20000, i => Assert.True((i % 2 == 0) == (Encryption.SessionCipher.Decrypt(encrypted, encrypted.Length,
                i % 2 == 0 ? Encryption.SessionCipher.GetSessionPassword() : "another password")?.SequenceEqual(data) == true)));
        }

        [Fact]
        public void StringCipherRoundTripsUnderOneKeyOnly()
        {
            string encrypted = Encryption.StringCipher.Encrypt("machine-1", "clear text");

            Assert.Equal("clear text", Encryption.StringCipher.Decrypt("machine-1", encrypted));
            Assert.Throws<CryptographicException>(() => Encryption.StringCipher.Decrypt("machine-2", encrypted));
            Assert.Equal(string.Empty, Encryption.StringCipher.Encrypt("machine-1", ""));
        }
    }
}

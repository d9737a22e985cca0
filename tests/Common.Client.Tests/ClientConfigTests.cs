using System.Runtime.CompilerServices;
using Common.Client;
using Common.Streaming;
using SupremoCS.Common;
using Xunit;

namespace Common.Client.Tests
{
    internal static class TestAppData
    {
        // ClientConfig keeps its file in the application-data folder: point it at a temporary one before anything touches it
        [ModuleInitializer]
        internal static void PointAppDataAtTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "Common.Client.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        }
    }

    [CollectionDefinition("ClientConfig", DisableParallelization = true)]
    public class ClientConfigCollection
    {
    }

    [Collection("ClientConfig")]
    public class ClientConfigTests
    {
        public ClientConfigTests()
        {
            ClientConfig.IsFileEnabled = true;
            ClientConfig.LoadConfig();
        }

        [Fact]
        public void NormalRunKeepsItsFileUnderTheApplicationDataFolderWithANewMachineId()
        {
            Assert.True(ClientConfig.IsFileEnabled);
            Assert.StartsWith(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), ClientConfig.FilePath);
            Assert.Matches("^[a-z0-9]{64}$", ClientConfig.MachineId);
            Assert.Contains(ClientConfig.MachineId, System.IO.File.ReadAllText(ClientConfig.FilePath));
        }

        private static System.Reflection.PropertyInfo Property(string name) => name.StartsWith("Unattended.")
            ? typeof(ClientConfig.UnattendedAccess).GetProperty(name.Substring(11)) : typeof(ClientConfig).GetProperty(name);

        [Theory]
        [InlineData("VideoQuality", VideoQuality.Automatic)]
        [InlineData("AutoUpdate", true)]
        [InlineData("Telemetry", true)]
        [InlineData("IsMachineRegistered", false)]
        [InlineData("Unattended.Password", "")]
        [InlineData("Lang", "")]
        [InlineData("LastViewerWidthRatio", 0.5f)]
        public void DefaultsApplyWithoutAFile(string name, object expected)
        {
            ClientConfig.IsFileEnabled = false;
            ClientConfig.LoadConfig();
            Assert.Equal(expected, Property(name).GetValue(null));
        }

        [Theory]
        [InlineData("Lang", "it")]
        [InlineData("VideoQuality", VideoQuality.Medium)]
        [InlineData("AutoUpdate", false)]
        [InlineData("IsMachineRegistered", true)]
        [InlineData("LastViewerWidthRatio", 0.25f)]
        [InlineData("RecordingDirectory", "/recordings")]
        [InlineData("Unattended.IsWakeOnLanEnabled", true)]
        public void PropertiesPersistToTheFileAndReadBackAfterLoadConfig(string name, object value)
        {
            object before = Property(name).GetValue(null);
            Property(name).SetValue(null, value);
            try
            {
                ClientConfig.LoadConfig();
                Assert.Equal(value, Property(name).GetValue(null));
            }
            finally
            {
                Property(name).SetValue(null, before);
            }
        }

        [Fact]
        public void SignatureGuidPersists()
        {
            Guid guid = Guid.NewGuid();
            ClientConfig.SignatureGuid = guid;
            ClientConfig.LoadConfig();
            Assert.Equal(guid, ClientConfig.SignatureGuid);
        }

        [Fact]
        public void MatchesFileForItsOwnFileOnly()
        {
            ClientConfig.Lang = "en";
            Assert.True(ClientConfig.MatchesFile(ClientConfig.FilePath));

            string changed = ClientConfig.FilePath + ".changed";
            System.IO.File.WriteAllText(changed, System.IO.File.ReadAllText(ClientConfig.FilePath).Replace("= en", "= fr"), System.Text.Encoding.Unicode);

            Assert.False(ClientConfig.MatchesFile(changed));
            Assert.False(ClientConfig.MatchesFile(changed + ".missing"));
        }

        [Theory]
        [InlineData("secret", true, "secret", true)]
        [InlineData("secret", true, "wrong", false)]
        [InlineData("secret", true, "", false)]
        [InlineData("secret", false, "secret", false)]
        [InlineData("", true, "", false)]
        public void UnattendedPasswordIsStoredEncryptedAndChecked(string stored, bool enable, string given, bool accepted)
        {
            ClientConfig.UnattendedAccess.Enable = enable;
            ClientConfig.UnattendedAccess.Password = stored;
            ClientConfig.LoadConfig();

            Assert.Equal(enable, ClientConfig.UnattendedAccess.Enable);
            Assert.Equal(stored, ClientConfig.UnattendedAccess.Password);
            Assert.Equal(accepted, ClientConfig.UnattendedAccess.CheckPassword(given));
            if (stored.Length > 0)
            {
                string file = System.IO.File.ReadAllText(ClientConfig.FilePath);
                Assert.DoesNotContain(stored, file);
                Assert.Contains(Encryption.StringCipher.Encrypt(ClientConfig.MachineId, stored), file);
            }
        }

        [Fact]
        public void SharerPasswordIsStoredEncryptedUnderTheMachineId()
        {
            ClientConfig.SharerPassword = "sharer-pw";
            ClientConfig.LoadConfig();

            Assert.Equal("sharer-pw", ClientConfig.SharerPassword);
            string file = System.IO.File.ReadAllText(ClientConfig.FilePath);
            Assert.DoesNotContain("sharer-pw", file);
            Assert.Contains(Encryption.StringCipher.Encrypt(ClientConfig.MachineId, "sharer-pw"), file);
        }
    }
}

using System.Net;
using System.Net.Sockets;
using Common.Api.Authentication;
using Common.Api.Models;
using Common.Client;
using Common.Types;
using Stubs;
using Xunit;
using SupremoCS.Common;

namespace Common.Client.Tests
{
    public sealed class ApiServerFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ApiServer." + Guid.NewGuid().ToString("N"));
        public readonly ApiServer Api;

        public ApiServerFixture()
        {
            Directory.CreateDirectory(Path.Combine(Folder, "images"));
            Directory.CreateDirectory(Path.Combine(Folder, "installers"));
            System.IO.File.WriteAllBytes(Path.Combine(Folder, "images", "logo.png"), new byte[] { 137, 80, 78, 71, 1, 2, 3 });
            System.IO.File.WriteAllBytes(Path.Combine(Folder, "installers", "windows-1.2"), new byte[] { 77, 90, 9, 8, 7 });
            Api = new ApiServer(Folder);
        }

        public void Dispose()
        {
            Api.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    [Collection("ClientConfig")]
    public class ServerClientTests : IClassFixture<ApiServerFixture>
    {
        private const string Key = "right-key";
        private static readonly Guid SignatureGuid = Guid.NewGuid();
        private readonly ApiServer api;

        public ServerClientTests(ApiServerFixture fixture)
        {
            api = fixture.Api;
            ClientConfig.IsFileEnabled = false;
            ClientConfig.LoadConfig();
            ClientConfig.MachineId = "machine-" + Guid.NewGuid().ToString("N");
            ClientConfig.BaseUrlClient = api.Url;
            ClientConfig.SignatureGuid = SignatureGuid;
            ClientConfig.SignatureKey = Key;
            api.SignatureKeys[SignatureGuid] = Key;
            api.Clock = () => DateTime.UtcNow;
            ServerClient.Reauthenticate = null;
        }

        private static async Task LoginAs(string name, int code = 0, int rights = 0)
        {
            await ServerClient.LoginAsync(name, code, rights);
            Assert.True(SpinWait.SpinUntil(() => ServerClient.CurrentUser?.UserName == name, 5000));
        }

        [Fact]
        public async Task MachineIsRegisteredCheckedAndUnregistered()
        {
            Assert.False(await ServerClient.CheckMachineAsync());

            ClientConfig.BaseUrlClient = string.Empty;
            Guid id = await ServerClient.RegisterMachineAsync(api.Url + "/");
            ClientConfig.BaseUrlClient = api.Url;

            Assert.NotEqual(Guid.Empty, id);
            Assert.Equal(id, api.Machines[ClientConfig.MachineId]);
            Assert.True(await ServerClient.CheckMachineAsync());
            Assert.Equal(id, await ServerClient.RegisterMachineAsync());

            Assert.True(await ServerClient.UnregisterAsync());
            Assert.False(await ServerClient.CheckMachineAsync());
            Assert.False(await ServerClient.UnregisterAsync());
        }

        [Fact]
        public async Task PingStatusAchievementAddressAndTimeReachTheServer()
        {
            var serverTime = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            api.Clock = () => serverTime;

            Assert.True(await ServerClient.PingAsync());
            Assert.True(await ServerClient.SendStatusAsync("Session\u0007 started", true));
            Assert.Equal(("Session started", true), api.Statuses.Last());
            Assert.True(await ServerClient.UnlockAchievementAsync(Achievements.CreateFolder));
            Assert.Equal((int)Achievements.CreateFolder, api.Achievements.Last());
            Assert.Equal(IPAddress.Loopback, await ServerClient.GetPublicAddressAsync());
            Assert.Equal(serverTime, await ServerClient.GetServerTimeAsync());
        }

        [Fact]
        public async Task DevicesAreListedAndDeletedThroughTheRouteOfTheMode()
        {
            api.Devices.Clear();
            for (int id = 1; id <= 3; id++)
            {
                api.Devices.Add((new UserComputer { UserComputerId = id, Name = "pc" + id }, new DateTime(2026, id, 10)));
            }

            api.Users["user"] = new User { UserName = "user" };
            api.Users["admin"] = new User { UserName = "admin", IsAdmin = true };

            Assert.Equal(new[] { 1, 2, 3 }, (await ServerClient.GetDevicesAsync()).Select(d => d.UserComputerId));
            Assert.Equal(new[] { 2 }, (await ServerClient.GetDevicesAsync(new DateTime(2026, 2, 1), new DateTime(2026, 3, 1))).Select(d => d.UserComputerId));

            await LoginAs("user");
            Assert.False(ServerClient.IsAdministrationMode);
            Assert.True(await ServerClient.DeleteDeviceAsync(1));
            Assert.False(await ServerClient.DeleteDeviceAsync(1));

            await LoginAs("admin");
            Assert.True(ServerClient.IsAdministrationMode);
            Assert.True(await ServerClient.DeleteDeviceAsync(2));

            Assert.Equal(new[] { (1, false), (2, true) }, api.DeletedDevices.TakeLast(2));
            Assert.Equal(new[] { 3 }, (await ServerClient.GetDevicesAsync()).Select(d => d.UserComputerId));
        }

        [Fact]
        public async Task ImageAndInstallerAreDownloadedFromTheirUrls()
        {
            Guid id = Guid.NewGuid();
            string url = ServerClient.GetDownloadUrl(OperatingSystemName.Windows, "beta 1", "1.2", id);

            Assert.Equal(api.Url + "/api/download/windows?version=1.2&channel=beta+1&id=" + id, url);
            Assert.EndsWith("/api/download/macos?version=&channel=&id=" + Guid.Empty, ServerClient.GetDownloadUrl(OperatingSystemName.MacOs));

            Assert.Equal(System.IO.File.ReadAllBytes(Path.Combine(api.Folder, "installers", "windows-1.2")), await ServerClient.DownloadInstallerAsync(OperatingSystemName.Windows, "beta 1", "1.2", id));
            Assert.Null(await ServerClient.DownloadInstallerAsync(OperatingSystemName.Linux, version: "1.2"));
            Assert.Equal(System.IO.File.ReadAllBytes(Path.Combine(api.Folder, "images", "logo.png")), await ServerClient.DownloadImageAsync("logo.png"));
            Assert.Null(await ServerClient.DownloadImageAsync("missing.png"));
        }

        [Fact]
        public async Task LoginAnswersTheUserTheServerHolds()
        {
            api.Users["alice"] = new User { Id = 7, UserName = "alice", DisplayName = "Alice", Subscription = new Common.Types.Subscription { Key = "SUB-1" } };
            int changes = 0;
            ServerClient.StateChanged = () => changes++;

            await ServerClient.LoginAsync("alice", 3, 5);

            Assert.True(ServerClient.WaitForConnection(5));
            Assert.True(ServerClient.WaitForLogin(5));
            Assert.True(SpinWait.SpinUntil(() => changes > 0, 5000));
            Assert.True(ServerClient.IsLoggedIn);
            Assert.Equal("alice", ServerClient.LoginName);
            Assert.Equal(api.Users["alice"], ServerClient.CurrentUser);
            Assert.StartsWith("Alice", ServerClient.DisplayName);
            Assert.Contains(ProductInfo.Name, ServerClient.DisplayName);
            Assert.True(ServerClient.HasUserAccount);
            Assert.True(ServerClient.HasJoinedSubscription);
            Assert.False(ServerClient.IsTrialSubscription);
            Assert.False(ServerClient.IsLoggedInWithNoSubscription);
            Assert.Equal((3, 5), (UserRights.Code, UserRights.Rights));
            Assert.Contains("0x00000005", UserRights.Describe());
        }

        [Fact]
        public async Task AWrongSignatureIsRefusedAndReauthenticationRetriesOnce()
        {
            Assert.True(await ServerClient.PingAsync());

            ClientConfig.SignatureGuid = Guid.NewGuid();
            Assert.False(await ServerClient.PingAsync());
            Assert.EndsWith(" 401", api.Requests.Last());

            ClientConfig.SignatureGuid = SignatureGuid;
            ClientConfig.SignatureKey = "wrong-key";
            Assert.False(await ServerClient.PingAsync());
            Assert.EndsWith(" 401", api.Requests.Last());

            int calls = 0;
            ServerClient.Reauthenticate = url =>
            {
                calls++;
                ClientConfig.SignatureKey = Key;
                return Task.FromResult(true);
            };
            api.Users["bob"] = new User { UserName = "bob" };

            await LoginAs("bob");

            Assert.Equal(1, calls);
            Assert.Equal(new[] { " 401", " 200" }, api.Requests.Where(r => r.StartsWith("POST")).TakeLast(2).Select(r => r.Substring(r.Length - 4)));
        }

        [Fact]
        public async Task AnUnreachableServerGivesEachCallsFailureValue()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            ClientConfig.BaseUrlClient = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            DateTime before = DateTime.UtcNow;

            Assert.False(await ServerClient.PingAsync());
            Assert.False(await ServerClient.CheckMachineAsync());
            Assert.False(await ServerClient.SendStatusAsync("status", true));
            Assert.False(await ServerClient.UnregisterAsync());
            Assert.False(await ServerClient.DeleteDeviceAsync(1));
            Assert.False(await ServerClient.UnlockAchievementAsync(Achievements.FirstConnection));
            Assert.Null(await ServerClient.GetDevicesAsync());
            Assert.Null(await ServerClient.DownloadImageAsync("logo.png"));
            Assert.Equal(Guid.Empty, await ServerClient.RegisterMachineAsync());
            Assert.Null(await ServerClient.GetPublicAddressAsync());
            Assert.InRange(await ServerClient.GetServerTimeAsync(), before, DateTime.UtcNow);
            Assert.Null(await ServerClient.DownloadInstallerAsync(OperatingSystemName.Windows));

            await ServerClient.LoginAsync("nobody", 0, 0);
            Assert.False(ServerClient.WaitForConnection(0));
        }
    }
}

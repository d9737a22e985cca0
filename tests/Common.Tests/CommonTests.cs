using System.Collections.Specialized;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Common;
using Common.Types;
using Newtonsoft.Json.Linq;
using Xunit;
using SupremoCS.Common;

namespace Common.Tests
{
    public class CommonTests
    {
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void TokensAndHashes()
        {
            Assert.Equal("-_8", Crypto.Base64UrlEncode(new byte[] { 0xfb, 0xff }));
            string token = Crypto.RandomToken(32);
            Assert.Equal(43, token.Length);
            Assert.NotEqual(token, Crypto.RandomToken(32));
            Assert.Equal(Crypto.Base64UrlEncode(SHA256.HashData(Encoding.UTF8.GetBytes("abc"))), Crypto.Sha256("abc"));
        }

        [Fact]
        public void ConfigurationIsLoadedUnlessMissingOrExpired()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "product.json");
            File.Delete(path);
            Assert.False(ConfigLoader.Current.Loaded);

            var load = typeof(ConfigLoader).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static);
            File.WriteAllText(path, "{\"expiry\":\"" + DateTime.UtcNow.AddDays(3).ToString("o") + "\"}");
            var config = (ProductConfiguration)load.Invoke(null, null);
            Assert.True(config.Loaded);
            Assert.True(config.Expiry > DateTime.UtcNow);

            File.WriteAllText(path, "{\"expiry\":\"" + DateTime.UtcNow.AddDays(-1).ToString("o") + "\"}");
            config = (ProductConfiguration)load.Invoke(null, null);
            Assert.False(config.Loaded);
            Assert.Equal(default, config.Expiry);
            File.Delete(path);
        }

        [Fact]
        public void KeyStatus()
        {
            Assert.True(KeyValidity.HasUnlimitedPrefix("UNL-123"));
            Assert.False(KeyValidity.HasUnlimitedPrefix(null));
            Assert.False(KeyValidity.IsUnlimited("ABC-123", DateTime.MinValue));
            Assert.True(KeyValidity.GetStatus("UNLIMITED-1", DateTime.MinValue).IsUnlimited);
            Assert.False(KeyValidity.GetStatus("UNL-1", DateTime.UtcNow.AddDays(1)).IsUnlimited);
            var valid = KeyValidity.GetStatus("ABC-123", DateTime.UtcNow.Date.AddDays(5).AddHours(1));
            Assert.True(valid.IsValid);
            Assert.Equal(5, valid.DaysLeft);
            Assert.True(KeyValidity.GetStatus("ABC-123", DateTime.UtcNow.AddDays(-1)).IsExpired);
        }

        [Fact]
        public async Task DownloadCacheServesMemoryThenDiskThenRefetchesNewVersion()
        {
            int port = FreePort(), requests = 0;
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            _ = Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    var context = await listener.GetContextAsync();
                    byte[] body = Encoding.UTF8.GetBytes("payload " + Interlocked.Increment(ref requests));
                    await context.Response.OutputStream.WriteAsync(body);
                    context.Response.Close();
                }
            });
            string url = $"http://127.0.0.1:{port}/file", dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            Assert.Equal("payload 1", Encoding.UTF8.GetString(await DownloadCache.GetAsync(url, 1, dir)));
            Assert.Equal("payload 1", Encoding.UTF8.GetString(await DownloadCache.GetAsync(url, 1, dir)));
            Assert.Equal("payload 1", Encoding.UTF8.GetString(await DownloadCache.GetAsync(url, 1, dir, useMemoryCache: false)));
            Assert.Equal(1, requests);
            Assert.Equal("payload 2", Encoding.UTF8.GetString(await DownloadCache.GetAsync(url, 2, dir)));
            Assert.Equal(2, requests);
            await Assert.ThrowsAsync<ArgumentNullException>(() => DownloadCache.GetAsync(null));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void QueryAndCollectionHelpers()
        {
            string url = FormExtension.AddQuery("http://host/path?a=1", new NameValueCollection { { "b", "x y" }, { "a", "2" } });
            Assert.Equal("http://host:80/path?a=2&b=x+y", url);
            var target = new NameValueCollection { { "a", "1" } };
            target.SetAll(new NameValueCollection { { "a", "3" }, { "c", "4" } });
            Assert.Equal("3", target["a"]);
            Assert.Equal("4", target.Take("c"));
            Assert.Null(target["c"]);
            Assert.Null(target.Take("c"));
            var flags = new Dictionary<string, object> { { "on", true }, { "off", false }, { "text", "true" } };
            Assert.True(flags.IsTrue("on"));
            Assert.False(flags.IsTrue("off") || flags.IsTrue("text") || flags.IsTrue("none"));
            Assert.Equal("v", new Dictionary<string, string> { { "k", "v" } }.ToNameValueCollection()["k"]);
            var stream = new MemoryStream();
            new IDisposable[] { stream, null }.DisposeAll();
            Assert.False(stream.CanRead);
        }

        [Fact]
        public async Task HttpCallsReturnResults()
        {
            using var client = new HttpClient();
            var (success, value, error) = await client.TryGetAsync($"http://127.0.0.1:{FreePort()}/");
            Assert.False(success);
            Assert.Null(value);
            Assert.IsType<HttpRequestException>(error);
            Assert.False((await client.TryPostAsync($"http://127.0.0.1:{FreePort()}/", new StringContent("x"))).Success);
            Assert.False((await client.TrySendAsync(new HttpRequestMessage(HttpMethod.Get, $"http://127.0.0.1:{FreePort()}/"))).Success);
            Assert.True(new StringContent("text").TryReadAsString(out string text));
            Assert.Equal("text", text);
        }

        [Fact]
        public void JsonHelpers()
        {
            Assert.True(Json.TryDeserialize("{\"Id\":3}", out Menu menu));
            Assert.Equal(3, menu.Id);
            Assert.False(Json.TryDeserialize("{", out Menu _));
            Assert.True(Json.TryDeserialize("{\"Id\":4}", typeof(Menu), out object boxed));
            Assert.Equal(4, ((Menu)boxed).Id);
            Assert.True(JTokenExtension.TryParseStrings("[\"a\",\"b\"]", out string[] strings));
            Assert.Equal(new[] { "a", "b" }, strings);
            Assert.False(JTokenExtension.TryParseStrings("{\"a\":1}", out _));
            Assert.False(JTokenExtension.TryParse("[", out JToken _));
            Assert.True(JToken.Parse("{\"Id\":5}").TryToObject(out Menu parsed));
            Assert.Equal(5, parsed.Id);
            Assert.False(JToken.Parse("\"x\"").TryToObject(out Menu _));
        }

        [Fact]
        public void AccountModelCopiesAndEquality()
        {
            var user = new User { Id = 1, UserName = "ann", DisplayName = "Ann", IsAdmin = true, Subscription = new Common.Types.Subscription { Id = 2, Key = "K", Users = 3 } };
            var copy = new User(user);
            Assert.Equal(user, copy);
            Assert.Equal(user.GetHashCode(), copy.GetHashCode());
            Assert.NotSame(user.Subscription, copy.Subscription);
            copy.Subscription.Users = 4;
            Assert.NotEqual(user, copy);
            Assert.NotEqual(user.Subscription, new Common.Types.Subscription(user.Subscription) { Key = "L" });

            var folder = new Folder { Id = 7, Name = "f", ParentId = 1, UserId = 2 };
            Assert.Equal("f", new Folder(folder).Name);
            Assert.True(new FolderIdComparer().Equals(folder, new Folder { Id = 7 }));
            Assert.Equal("pc", new UserComputer(new UserComputer { Name = "pc", FolderId = 3 }).Name);
            Assert.Equal("m", new Menu(new Menu { Name = "m" }).Name);
        }

        [Theory]
        [InlineData("last7days", true)]
        [InlineData("yesterday", false)]
        public void DateRangeFilter(string value, bool valid) => Assert.Equal(valid, DateRangeFilters.IsValid(value));
    }
}

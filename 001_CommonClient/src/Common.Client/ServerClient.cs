using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using log4net;
using Newtonsoft.Json;

using Common;
using Common.Api.Authentication;
using Common.Api.Models;
using Common.Models;
using SupremoCS.Common;

namespace Common.Client
{
	public static partial class ServerClient
	{
		private static readonly ILog Log = LogManager.GetLogger(Blackbox.loggerName());

		private static readonly HttpClient Http;

		private static readonly string SignatureHeader = Blackbox.signatureHeader();
		private static readonly string SignatureGuidHeader = Blackbox.signatureGuidHeader();
		private static readonly string SignatureExpirationHeader = Blackbox.signatureExpirationHeader();

		public static string LoginName;

		private static readonly ManualResetEvent connectedEvent = new ManualResetEvent(false);

		private static readonly ManualResetEvent loggedInEvent = new ManualResetEvent(false);

		private static bool isLoggedIn = false;

		private static bool isAdministrationMode = false;
		public static StateChangedHandler StateChanged;

		public static Func<string, Task<bool>> Reauthenticate;

		public static bool IsLoggedIn
		{
			get => isLoggedIn;

			private set => isLoggedIn = value;
		}

		public static bool IsAdministrationMode
		{
			get => isAdministrationMode;

			private set => isAdministrationMode = value;
		}

		public static bool HasUserAccount => IsLoggedIn && (CurrentUser != null) && !string.IsNullOrWhiteSpace(CurrentUser.UserName) && !CurrentUser.UserName.Equals(Blackbox.defaultUserName(), StringComparison.OrdinalIgnoreCase);

		public static string DisplayName
		{
			get
			{
				if (!WaitForConnection(5))
				{
					throw new ApplicationException(MethodBase.GetCurrentMethod().DeclaringType.FullName + Blackbox.form() + MethodBase.GetCurrentMethod().Name);
				}

				if (!string.IsNullOrEmpty(CurrentUser.DisplayName))
				{
					return CurrentUser.DisplayName + Blackbox.coceName() + ProductInfo.Name + Blackbox.openpng();
				}

				return Environment.UserName + Blackbox.coceName() + ProductInfo.Name + Blackbox.openpng();
			}
		}

		public static bool HasAccessToAdministrationConsole => IsLoggedIn && IsAdministrationMode && (CurrentUser != null) && CurrentUser.IsAdmin && (AppSettings.HiddenSections == null || !AppSettings.HiddenSections.ContainsKey(HideableSection.AdministrationTab) || AppSettings.HiddenSections[HideableSection.AdministrationTab]);

		public static bool HasJoinedSubscription => !string.IsNullOrEmpty(CurrentUser?.Subscription?.Key);

		public static bool IsLoggedInWithNoSubscription => HasUserAccount && !HasJoinedSubscription;

		static ServerClient()
		{
			Http = new HttpClient(new HttpClientHandler());
		}

		public static bool WaitForConnection(int seconds)
		{
			Log.Debug(string.Format(Blackbox.beginInvoke(), seconds));

			bool signaled = connectedEvent.WaitOne(seconds * 1000);

			Log.Debug(signaled ? Blackbox.primitive() : Blackbox.setValueWithUndoRedo());

			return signaled;
		}

		public static bool WaitForLogin(int seconds)
		{
			Log.Debug(string.Format(Blackbox.parseFloat(), seconds));

			bool signaled = loggedInEvent.WaitOne(seconds * 1000);

			Log.Debug(signaled ? Blackbox.subRights() : Blackbox.askWhenEnter());

			return signaled;
		}

		internal static HttpRequestMessage CreateRequest(HttpMethod method, string url, string body = null)
		{
			if (!RequestSigner.TryCreateSignature(method.Method, url, out string signature, out string expiration, body))
			{
				Log.Error(Blackbox.toCamel());
			}

			var message = new HttpRequestMessage { Method = method, RequestUri = new Uri(url) };
			message.Headers.Add(HttpRequestHeader.Accept.ToString(), Blackbox.applicationJson());
			message.Headers.Add(Blackbox.setValue(), AppSettings.UserAgent);

			if (!string.IsNullOrEmpty(signature))
			{
				message.Headers.Add(SignatureGuidHeader, ClientConfig.SignatureGuid.ToString());
				message.Headers.Add(SignatureHeader, signature);
				message.Headers.Add(SignatureExpirationHeader, expiration);
			}

			if (!string.IsNullOrEmpty(body))
			{
				message.Content = new StringContent(body);
				message.Content.Headers.ContentType = new MediaTypeHeaderValue(Blackbox.applicationJson());
			}

			return message;
		}

		internal static async Task<HttpResponseMessage> SendAsync(HttpMethod method, string url, string body = null)
		{
			HttpResponseMessage response = await Http.SendAsync(CreateRequest(method, url, body));

			if (response.StatusCode == HttpStatusCode.Unauthorized)
			{
				if (Reauthenticate != null)
				{
					Log.Info(Blackbox.num() + url + Blackbox.ocx());

					try
					{
						bool reauthenticated = await Reauthenticate(url);

						if (reauthenticated)
						{
							Log.Info(Blackbox.pauseAnimation());

							response.Dispose();
							response = await Http.SendAsync(CreateRequest(method, url, body));
						}
						else
						{
							Log.Warn(Blackbox.novicesCases());
						}
					}
					catch (Exception ex)
					{
						Log.Error(Blackbox.subAssets() + ex.Message);
					}
				}
			}

			return response;
		}

		public static void Login(string name, int code, int rights)
		{
			Task.Run(async () =>
			{
				try
				{
					await LoginAsync(name, code, rights);
				}
				catch (Exception ex)
				{
					Log.Error(Blackbox.moshi(), ex);
				}
			});
		}

		public static async Task LoginAsync(string name, int code, int rights)
		{
			if (string.IsNullOrEmpty(ClientConfig.MachineId))
			{
				ClientConfig.MachineId = Common.Providers.PasswordGenerator.Generate(64, false, true, true, false, false, false, false, false);
			}

			LoginName = name;

			await OpenConnection().ContinueWith(async (previous) =>
			{
				SendMessage(Blackbox.purchasable(), ClientConfig.MachineId, name);
			});

			UserRights.Apply(code, rights);
			Log.Debug(UserRights.Describe());
		}

		public static async Task<bool> PingAsync()
		{
			bool success = false;
			try
			{
				string url = ServerSettings.BaseUrl + Blackbox.optVarLine();

				HttpResponseMessage response = await Http.SendAsync(CreateRequest(HttpMethod.Get, url));

				response.EnsureSuccessStatusCode();
				success = true;
			}
			catch (Exception ex)
			{
				Log.Error(Blackbox.pingError(), ex);
			}

			return success;
		}

		public static async Task<bool> CheckMachineAsync()
		{
			bool success = false;
			try
			{
				string url = ServerSettings.BaseUrl + Blackbox.extraOver() + ClientConfig.MachineId + Blackbox.optMarginLine();

				HttpResponseMessage response = await Http.SendAsync(CreateRequest(HttpMethod.Get, url));

				response.EnsureSuccessStatusCode();
				success = true;
			}
			catch (Exception ex)
			{
				Log.Error(Blackbox.machineCheckError(), ex);
			}

			return success;
		}

		public static async Task<bool> SendStatusAsync(string message, bool value)
		{
			message = StripControlCharacters(message);

			bool success = false;

			try
			{
				string url = string.Format(Blackbox.opOff(), ServerSettings.BaseUrl, message, value);

				HttpResponseMessage response = await Http.SendAsync(CreateRequest(HttpMethod.Get, url));

				response.EnsureSuccessStatusCode();
				success = true;
			}
			catch (Exception ex)
			{
				Log.Error(Blackbox.statusError(), ex);
			}

			return success;
		}

		public static async Task<bool> UnregisterAsync()
		{
			bool success = false;
			try
			{
				string url = ServerSettings.BaseUrl + Blackbox.retrain();

				HttpResponseMessage response = await Http.SendAsync(CreateRequest(HttpMethod.Delete, url));

				response.EnsureSuccessStatusCode();
				success = true;
			}
			catch (Exception ex)
			{
				success = false;
				Log.Error(Blackbox.unregisterError(), ex);
			}

			return success;
		}

		public static async Task<bool> DeleteDeviceAsync(int id)
		{
			bool success = false;
			try
			{
				string url = string.Format(Blackbox.formCapDatEta(), ServerSettings.BaseUrl, id);

				if (IsAdministrationMode)
				{
					url = string.Format(Blackbox.toggleSeeThrough(), ServerSettings.BaseUrl, id);
				}

				HttpResponseMessage response = await Http.SendAsync(CreateRequest(HttpMethod.Delete, url));

				response.EnsureSuccessStatusCode();
				success = true;
			}
			catch (Exception ex)
			{
				success = false;
				Log.Error(Blackbox.deleteDeviceError(), ex);
			}

			return success;
		}

		public static async Task<bool> UnlockAchievementAsync(Achievements achievement)
		{
			try
			{
				Log.Debug(Blackbox.am() + achievement.ToString());
				string url = string.Format(Blackbox.abort(), ServerSettings.BaseUrl, (int)achievement);
				HttpResponseMessage response = await Http.SendAsync(CreateRequest(HttpMethod.Get, url));

				response.EnsureSuccessStatusCode();
			}
			catch (Exception ex)
			{
				Log.Error(Blackbox.achievementError(), ex);
				return false;
			}

			Log.Debug(Blackbox.mypy() + achievement.ToString());
			return true;
		}

		public static async Task<List<Devices>> GetDevicesAsync(DateTime? from = null, DateTime? to = null)
		{
			List<Devices> devices = null;
			try
			{
				string url = ServerSettings.BaseUrl + Blackbox.medWatchCompleteForms();

				var query = HttpUtility.ParseQueryString(string.Empty);
				if (from.HasValue)
				{
					query.Add(Blackbox.debugSingleton(), from.Value.Ticks.ToString());
				}

				if (to.HasValue)
				{
					query.Add(Blackbox.getPrivateProperty(), to.Value.Ticks.ToString());
				}

				if (query.Count > 0)
				{
					url = url + Blackbox.optAddLine() + query.ToString();
				}

				HttpResponseMessage response = await Http.SendAsync(CreateRequest(HttpMethod.Get, url));
				response.EnsureSuccessStatusCode();

				string json = await response.Content.ReadAsStringAsync();
				devices = JsonConvert.DeserializeObject<List<Devices>>(json);
			}
			catch (Exception ex)
			{
				Log.Error(Blackbox.devicesError(), ex);
			}

			return devices;
		}

		public static async Task<byte[]> DownloadImageAsync(string name)
		{
			byte[] data = null;
			try
			{
				string url = ServerSettings.BaseUrl + Blackbox.imagePath() + name;
				HttpResponseMessage response = await Http.GetAsync(url);
				response.EnsureSuccessStatusCode();

				using (var stream = await response.Content.ReadAsStreamAsync())
				{
					using (var memory = new MemoryStream())
					{
						stream.CopyTo(memory);
						data = memory.ToArray();
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(Blackbox.downloadError(), ex);
			}

			return data;
		}

		public static async Task<Guid> RegisterMachineAsync(string server = null)
		{
			Guid id = Guid.Empty;
			try
			{
				string url = ServerSettings.BaseUrl ?? Blackbox.toProp();
				if (!string.IsNullOrEmpty(server))
				{
					url = ServerSettings.GetBaseUrl(server) ?? Blackbox.toProp();
				}

				url = url + Blackbox.med();

				HttpResponseMessage response = await Http.SendAsync(CreateRequest(HttpMethod.Post, url, JsonConvert.SerializeObject(Admin.Machine)));

				response.EnsureSuccessStatusCode();

				id = Guid.Parse(await response.Content.ReadAsStringAsync());
			}
			catch (Exception ex)
			{
				Log.Error(Blackbox.registerError(), ex);
			}

			return id;
		}

		public static async Task<IPAddress> GetPublicAddressAsync()
		{
			IPAddress address = null;
			try
			{
				string url = ServerSettings.BaseUrl + Blackbox.namedModule();
				HttpResponseMessage response = await Http.SendAsync(CreateRequest(HttpMethod.Get, url));
				response.EnsureSuccessStatusCode();
				string text = await response.Content.ReadAsStringAsync();
				if (IPAddress.TryParse(text, out address))
				{
					Log.Debug(Blackbox.col() + address.ToString());

					return address;
				}

				if (response.Headers.TryGetValues(Blackbox.setOfWruleZlbfnly(), out IEnumerable<string> values))
				{
					if (IPAddress.TryParse(values.First(), out address))
					{
						Log.Debug(Blackbox.scout() + address.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(Blackbox.addressError(), ex);
			}

			return address;
		}

		public static async Task<DateTime> GetServerTimeAsync()
		{
			var time = DateTime.UtcNow;

			try
			{
				string url = ServerSettings.BaseUrl + Blackbox.sqrt() + DateTime.UtcNow.ToString(Blackbox.text0To1());

				HttpResponseMessage response = await Http.SendAsync(CreateRequest(HttpMethod.Get, url)).ConfigureAwait(false);
				response.EnsureSuccessStatusCode();

				var text = await response.Content.ReadAsStringAsync();
				if (DateTime.TryParse(text, out DateTime parsed))
				{
					time = parsed.ToUniversalTime();
					Log.Debug(Blackbox.month() + time.ToString());

					return time;
				}

				if (response.Headers.TryGetValues(Blackbox.dateHeader(), out IEnumerable<string> values))
				{
					time = DateTime.Parse(values.First()).ToUniversalTime();
					Log.Debug(Blackbox.text() + time.ToString());

					return time;
				}
			}
			catch (Exception ex)
			{
				Log.Error(Blackbox.timeError(), ex);
			}

			return time;
		}

		public static string GetDownloadUrl(OperatingSystemName system, string channel = "", string version = "", Guid? id = null)
		{
			string systemName = Enum.GetName(typeof(OperatingSystemName), system).ToLowerInvariant();
			string encodedVersion = HttpUtility.UrlEncode(version);
			string encodedChannel = HttpUtility.UrlEncode(channel);
			Guid identifier = (id == null) ? Guid.Empty : id.Value;

			return string.Format(Blackbox.bursarsOffice(), ServerSettings.BaseUrl, systemName, encodedVersion, encodedChannel, identifier);
		}

		public static async Task<byte[]> DownloadInstallerAsync(OperatingSystemName system, string channel = "", string version = "", Guid? id = null)
		{
			byte[] data = null;
			try
			{
				string url = GetDownloadUrl(
					system,
					channel,
					version,
					id);

				HttpResponseMessage response = await Http.GetAsync(url);
				response.EnsureSuccessStatusCode();

				using (var stream = await response.Content.ReadAsStreamAsync())
				{
					using (var memory = new MemoryStream())
					{
						stream.CopyTo(memory);
						data = memory.ToArray();
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(Blackbox.installerError(), ex);
			}

			return data;
		}

		public static string StripControlCharacters(string text) => Regex.Replace(text, Blackbox.date(), Blackbox.toProp());

		public class UserInfoResult
		{
			private bool success;

			public bool isSuccess
			{
				get => success;
				set => success = value;
			}
		}

		public enum ChangeUserInfoResult
		{
			Allowed = 0,
			Refused = 1,
			SubscriptionDetachment_RequiresAdminPromotion = 2,
			SubscriptionDetachment_AllowedButSubscriptionWillBeDisabled = 3,
		}

		public delegate void StateChangedHandler();
	}
}

using System;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

using Common.Types;

namespace Common.Client
{
	public static partial class ServerClient
	{
		/// <summary>
		/// The user the server answered the last login with.
		/// </summary>
		public static User CurrentUser { get; private set; }

		/// <summary>
		/// Whether the subscription the user joined is a trial: the server set the start of the user's trial.
		/// </summary>
		public static bool IsTrialSubscription => HasJoinedSubscription && CurrentUser.TrialStartedAt != DateTime.MinValue;

		/// <summary>
		/// Opens the connection to the server: the connected event is set while the server answers.
		/// </summary>
		public static async Task OpenConnection()
		{
			if (await PingAsync())
			{
				connectedEvent.Set();
			}
			else
			{
				connectedEvent.Reset();
			}
		}

		/// <summary>
		/// Posts the call <paramref name="name"/> with its arguments to the server; the answer is the logged-in user.
		/// </summary>
		public static async Task SendMessage(string name, params object[] args)
		{
			try
			{
				HttpResponseMessage response = await SendAsync(HttpMethod.Post, ServerSettings.BaseUrl + name, JsonConvert.SerializeObject(args));
				response.EnsureSuccessStatusCode();

				CurrentUser = JsonConvert.DeserializeObject<User>(await response.Content.ReadAsStringAsync());
				IsAdministrationMode = CurrentUser.IsAdmin;
				IsLoggedIn = true;
				loggedInEvent.Set();
				StateChanged?.Invoke();
			}
			catch (Exception ex)
			{
				Log.Error("The server call " + name + " failed", ex);
			}
		}
	}
}

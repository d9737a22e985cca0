using SupremoCS.Common;

namespace Common.Client
{
	/// <summary>
	/// Where the product's web API is reached.
	/// </summary>
	public static class ServerSettings
	{
		/// <summary>
		/// The API base url: the last learnt url of the client settings; null when none is set.
		/// </summary>
		public static string BaseUrl => GetBaseUrl(ClientConfig.BaseUrlClient);

		/// <summary>
		/// The API base url of the given server url, without its trailing slash; null when no server is given.
		/// </summary>
		public static string GetBaseUrl(string server) => string.IsNullOrWhiteSpace(server) ? null : server.Trim().TrimEnd('/');
	}
}

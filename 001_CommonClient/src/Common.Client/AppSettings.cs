using System.Collections.Generic;
using Common.Models;

namespace Common.Client
{
	/// <summary>
	/// Settings of the application that uses this library.
	/// </summary>
	public static class AppSettings
	{
		/// <summary>
		/// The user agent the server calls are made with: the product name and this library's version.
		/// </summary>
		public static string UserAgent => ProductInfo.Name + "/" + typeof(AppSettings).Assembly.GetName().Version;

		/// <summary>
		/// The hideable sections of the interface with their setting; null when none is set.
		/// </summary>
		public static Dictionary<HideableSection, bool> HiddenSections;
	}
}

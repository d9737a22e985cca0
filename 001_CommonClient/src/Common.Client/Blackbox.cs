namespace Common.Client
{
	/// <summary>
	/// String table of <see cref="ServerClient"/>: the server API's paths (relative to <see cref="ServerSettings.BaseUrl"/>,
	/// or string.Format templates whose first argument is the base url), header names and log texts.
	/// </summary>
	internal static class Blackbox
	{
		internal static string loggerName() => "Common.Client.ServerClient";
		internal static string toProp() => "";
		internal static string form() => ".";
		internal static string coceName() => " (";
		internal static string openpng() => ")";
		internal static string defaultUserName() => "guest";
		internal static string date() => @"\p{Cc}";

		// headers
		internal static string signatureHeader() => "X-Signature";
		internal static string signatureGuidHeader() => "X-Signature-Guid";
		internal static string signatureExpirationHeader() => "X-Signature-Timestamp";
		internal static string setValue() => "User-Agent";
		internal static string applicationJson() => "application/json";
		internal static string setOfWruleZlbfnly() => "X-Client-Address";
		internal static string dateHeader() => "Date";

		// paths
		internal static string purchasable() => "/api/login";
		internal static string optVarLine() => "/api/ping";
		internal static string extraOver() => "/api/machines/";
		internal static string optMarginLine() => "/check";
		internal static string opOff() => "{0}/api/status?message={1}&value={2}";
		internal static string retrain() => "/api/machine";
		internal static string formCapDatEta() => "{0}/api/devices/{1}";
		internal static string toggleSeeThrough() => "{0}/api/admin/devices/{1}";
		internal static string abort() => "{0}/api/achievements/{1}";
		internal static string medWatchCompleteForms() => "/api/devices";
		internal static string debugSingleton() => "from";
		internal static string getPrivateProperty() => "to";
		internal static string optAddLine() => "?";
		internal static string imagePath() => "/api/images/";
		internal static string med() => "/api/machines";
		internal static string namedModule() => "/api/address";
		internal static string sqrt() => "/api/time?client=";
		internal static string text0To1() => "o";
		internal static string bursarsOffice() => "{0}/api/download/{1}?version={2}&channel={3}&id={4}";

		// log texts
		internal static string beginInvoke() => "Waiting at most {0} s for the connection to the server.";
		internal static string primitive() => "Connected to the server.";
		internal static string setValueWithUndoRedo() => "The connection to the server was not opened in time.";
		internal static string parseFloat() => "Waiting at most {0} s for the login.";
		internal static string subRights() => "Logged in.";
		internal static string askWhenEnter() => "The login did not complete in time.";
		internal static string toCamel() => "Cannot sign the request: the signature key or guid is missing.";
		internal static string num() => "The server refused ";
		internal static string ocx() => " as unauthorized: authenticating again.";
		internal static string pauseAnimation() => "Authenticated again: sending the request again.";
		internal static string novicesCases() => "Cannot authenticate again.";
		internal static string subAssets() => "Authenticating again failed: ";
		internal static string moshi() => "Login failed.";
		internal static string pingError() => "Cannot ping the server.";
		internal static string machineCheckError() => "Cannot check the machine.";
		internal static string statusError() => "Cannot send the status.";
		internal static string unregisterError() => "Cannot unregister the machine.";
		internal static string deleteDeviceError() => "Cannot delete the device.";
		internal static string am() => "Unlocking the achievement ";
		internal static string mypy() => "Unlocked the achievement ";
		internal static string achievementError() => "Cannot unlock the achievement.";
		internal static string devicesError() => "Cannot get the devices.";
		internal static string downloadError() => "Cannot download the image.";
		internal static string registerError() => "Cannot register the machine.";
		internal static string col() => "Public address: ";
		internal static string scout() => "Public address from the header: ";
		internal static string addressError() => "Cannot get the public address.";
		internal static string month() => "Server time: ";
		internal static string text() => "Server time from the Date header: ";
		internal static string timeError() => "Cannot get the server time.";
		internal static string installerError() => "Cannot download the installer.";
	}
}

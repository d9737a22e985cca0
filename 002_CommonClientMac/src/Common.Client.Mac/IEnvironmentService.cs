using System;

namespace Common.Client.Mac
{
	/// <summary>
	/// What the client reads from the machine it runs on, and its configuration values.
	/// </summary>
	public interface IEnvironmentService
	{
		object GetConfigurationValue( string section, string key, object defaultValue );

		void AddConfigurationValue( string section, string key, object value, object defaultValue );

		void AddOrUpdateConfigurationValue( object section, string key, string value );

		string GetOsVersion( Action<string> logAction = null );

		int GetScreenWidth();

		int GetScreenHeight();

		int GetScreensCount();

		string GetComputerName( );

		string GetUserName( );

		string GetProductUuid( );
	}
}

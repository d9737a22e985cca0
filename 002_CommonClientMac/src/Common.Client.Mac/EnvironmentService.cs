using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using AppKit;
using Serilog;

namespace Common.Client.Mac
{
	public class EnvironmentService : IEnvironmentService
	{
		public object GetConfigurationValue( string section, string key, object defaultValue )
		{
			return string.Empty;
		}

		public void AddConfigurationValue( string section, string key, object value, object defaultValue )
		{
		}

		/// <summary>
		/// Adds the or update configuration value.
		/// </summary>
		/// <param name="section">Section.</param>
		/// <param name="key">Key.</param>
		/// <param name="value">Value.</param>
		public void AddOrUpdateConfigurationValue( object section, string key, string value )
		{
		}


		/// <summary>
		/// Gets the OS version.
		/// </summary>
		/// <returns>The OS version.</returns>
		public string GetOsVersion( Action<string> logAction = null )
		{
			return Environment.OSVersion.ToString();
		}

		/// <summary>
		/// Gets the width.
		/// </summary>
		/// <returns>The width.</returns>
		public int GetScreenWidth()
		{
			// Size of the main screen in points, truncated to int.
			return (int) NSScreen.MainScreen.Frame.Width;
		}

		/// <summary>
		/// Gets the height.
		/// </summary>
		/// <returns>The height.</returns>
		public int GetScreenHeight()
		{
			return (int) NSScreen.MainScreen.Frame.Height;
		}

		public int GetScreensCount()
		{
			return NSScreen.Screens.Length;
		}

		/// <summary>
		/// Gets the name of the computer.
		/// </summary>
		/// <returns>The computer name.</returns>
		public string GetComputerName( )
		{
			return Environment.MachineName;
		}

		/// <summary>
		/// Gets the name of the user.
		/// </summary>
		/// <returns>The user name.</returns>
		public string GetUserName( )
		{
			return Environment.UserName;
		}

		/// <summary>
		/// Gets the the most stable hardware UUID possible for this environment.
		/// </summary>
		public string GetProductUuid( )
		{
			// Stays empty if ioreg cannot run or its output has no match.
			string uuid = string.Empty;
			// Captures the quoted value on the line "IOPlatformUUID" = "...".
			Regex regex = new Regex( "\"IOPlatformUUID\" = \"(.+)\"" );

			try
			{
				using( var process = new Process
				{
					StartInfo = new ProcessStartInfo( "ioreg", "-rd1 -c IOPlatformExpertDevice")
					{
						UseShellExecute = false,
						RedirectStandardOutput = true
					}
				} )
				{
					// Standard output is read to the end before WaitForExit, so a full pipe cannot
					// block the child process while we wait for it.
					process.Start();

					var ioregOutput = process.StandardOutput.ReadToEnd();
					// With no match, Captures[0] throws; the catch below logs it and the result
					// stays empty.
					uuid = regex.Match( ioregOutput ).Groups[1].Captures[0].Value;

					process.WaitForExit();
				}
			}
			catch( Exception exception )
			{
				Log.Error( CommonClientResources.LProductUuidCouldNotBeRetrieved, exception );
			}

			return uuid;
		}
	}
}

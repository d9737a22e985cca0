using System.Collections.Concurrent;
using System.IO;
using System.Text;
using IniParser.Model;
using IniParser.Parser;

namespace Common.Client
{
	/// <summary>
	/// The texts shown to the user: read from the texts files embedded in Common.Client (Texts/&lt;language&gt;.ini),
	/// in the language of <see cref="SupremoCS.Common.ClientConfig.Lang"/>, falling back on English.
	/// </summary>
	public static class TextManager
	{
		private const string DefaultLanguage = "en";

		private static readonly ConcurrentDictionary<string, IniData> texts = new ConcurrentDictionary<string, IniData>();

		/// <summary>
		/// Gets the text <paramref name="key"/> of the section <paramref name="section"/> (ids of <see cref="TextId"/>);
		/// the key itself when no texts file holds it.
		/// </summary>
		public static string Get(string section, string key)
		{
			return Find(SupremoCS.Common.ClientConfig.Lang, section, key) ?? Find(DefaultLanguage, section, key) ?? key;
		}

		private static string Find(string language, string section, string key)
		{
			if (string.IsNullOrEmpty(language))
			{
				return null;
			}

			IniData data = texts.GetOrAdd(language.ToLowerInvariant(), Load);
			if (data == null || !data.Sections.ContainsSection(section) || !data[section].ContainsKey(key))
			{
				return null;
			}

			return data[section][key];
		}

		private static IniData Load(string language)
		{
			using (Stream stream = typeof(TextManager).Assembly.GetManifestResourceStream("Common.Client.Texts." + language + ".ini"))
			{
				if (stream == null)
				{
					return null;
				}

				using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
				{
					return new IniDataParser().Parse(reader.ReadToEnd());
				}
			}
		}
	}
}

using System.Diagnostics;
using System.Text;
using Common.Client.Config;
using IniParser.Model;
using Xunit;

namespace Common.Client.Tests
{
    public class ConfigReaderTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ConfigReaderTests." + Guid.NewGuid().ToString("N"));

        public ConfigReaderTests()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("CR_VAR", "from-env");
            Environment.SetEnvironmentVariable("CR_NAME", "CR_VAR");
            System.IO.File.WriteAllLines(Path.Combine(folder, "lines.txt"), new[] { "first", "CR_VAR", "third" });
            System.IO.File.WriteAllText(Path.Combine(folder, "settings.ini"), "[Main]\nHost = 127.0.0.1\n", Encoding.Unicode);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private string Path_(string name) => Path.Combine(folder, name);

        [Theory]
        [InlineData("{Environment|CR_VAR}", "from-env")]
        [InlineData("{FileLine|lines.txt}", "first")]
        [InlineData("{FileLine|lines.txt|3}", "third")]
        [InlineData("{Ini|settings.ini|Main|Host}", "127.0.0.1")]
        [InlineData("{Environment|{FileLine|lines.txt|2}}", "from-env")]
        [InlineData("{Environment|{Environment|CR_NAME}}/{FileLine|lines.txt}", "from-env/first")]
        [InlineData("no variables", "no variables")]
        public void RetrievePropertyResolvesEachKindInnermostFirst(string value, string expected)
        {
            Assert.True(ConfigReader.RetrieveProperty(value, out string parsed, out List<string> unresolved, new ClientContext { BaseDirectory = folder }));
            Assert.Equal(expected, parsed);
            Assert.Empty(unresolved);
        }

        [Fact]
        public void RetrievePropertyResolvesTheFileVersionOfAFile()
        {
            string assembly = typeof(ConfigReader).Assembly.Location;
            Assert.True(ConfigReader.RetrieveProperty("v{FileVersion|" + assembly + "}", out string parsed, out _));
            Assert.Equal("v" + FileVersionInfo.GetVersionInfo(assembly).FileVersion, parsed);
            Assert.Matches(@"^v\d+\.\d+\.\d+\.\d+$", parsed);
        }

        [Theory]
        [InlineData("{Environment|CR_UNSET}", "{Environment|CR_UNSET}")]
        [InlineData("{FileLine|missing.txt}", "{FileLine|missing.txt}")]
        [InlineData("{FileLine|lines.txt|9}", "{FileLine|lines.txt|9}")]
        [InlineData("{FileVersion|missing.dll}", "{FileVersion|missing.dll}")]
        [InlineData("{Ini|settings.ini|Main|Port}", "{Ini|settings.ini|Main|Port}")]
        [InlineData("{Unknown|x}", "{Unknown|x}")]
        [InlineData("{Registry|HKEY_LOCAL_MACHINE\\Software\\Nothing|Value}", "{Registry|HKEY_LOCAL_MACHINE\\Software\\Nothing|Value}")]
        [InlineData("x{Environment|CR_UNSET}y{Environment|CR_VAR}", "{Environment|CR_UNSET}")]
        public void RetrievePropertyListsWhatItCannotResolve(string value, string unresolvedName)
        {
            Assert.False(ConfigReader.RetrieveProperty(value, out string parsed, out List<string> unresolved, new ClientContext { BaseDirectory = folder }));
            Assert.Equal(new[] { unresolvedName }, unresolved);
            Assert.DoesNotContain("{", parsed);
        }

        [Theory]
        [InlineData("{a}", "{a}")]
        [InlineData("x{a{b{c}}d}y", "{c}")]
        [InlineData("{a}{b}", "{a}")]
        [InlineData("plain", "")]
        [InlineData("", "")]
        public void GetEnvVarNameReturnsTheMostNestedVariable(string value, string expected)
        {
            Assert.Equal(expected, ConfigReader.GetEnvVarName(value));
        }

        [Fact]
        public void ReadIniConfigTextAcceptsResolvedIniAndRefusesUnresolvedOrMalformed()
        {
            Assert.True(ConfigReader.ReadIniConfig("[Main]\nHost = {Environment|CR_VAR}\n", out string result));

            Assert.False(ConfigReader.ReadIniConfig("[Main]\nHost = {Environment|CR_UNSET}\n", out result));
            Assert.Contains("{Environment|CR_UNSET}", result);

            Assert.False(ConfigReader.ReadIniConfig("[Main\nthis line is no key\n", out string malformed));
            Assert.NotEqual(string.Empty, malformed);

            // a working directory that nobody may write to, such as an install folder
            string workingDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory("/proc");
            try
            {
                Assert.True(ConfigReader.ReadIniConfig("[Main]\nHost = 1\n", out result));
                Assert.Single(new SessionConfig("[Main]\nHost = 1\n").SectionConfigs);
            }
            finally
            {
                Directory.SetCurrentDirectory(workingDirectory);
            }
        }

        [Theory]
        [InlineData("utf-16")]
        [InlineData("utf-8")]
        public void ReadIniConfigFileReadsUtf16AndUtf8AndRefusesAMissingFile(string encoding)
        {
            string path = Path_("config-" + encoding + ".ini");
            System.IO.File.WriteAllText(path, "[Main]\nHost = 127.0.0.1\nName = città\n", encoding == "utf-8" ? new UTF8Encoding(false) : Encoding.Unicode);

            Assert.True(ConfigReader.ReadIniConfig(path, out IniData data));
            Assert.Equal("127.0.0.1", data["Main"]["Host"]);
            Assert.Equal("città", data["Main"]["Name"]);
            Assert.False(ConfigReader.ReadIniConfig(Path_("missing.ini"), out data));
        }

        [Fact]
        public void SessionConfigResolvesItsSectionsAndMeasuresKeys()
        {
            var config = new SessionConfig("[Sharer]\nName = {Environment|CR_VAR}\nLongestKey = {FileLine|lines.txt|3}\n[Other]\nA = 1\n[Empty]\n",
                new ClientContext { BaseDirectory = folder });

            Assert.Equal(new[] { "Sharer", "Other", "Empty" }, config.SectionConfigs.Select(s => s.Name));
            Assert.Equal(new[] { "Name=from-env", "LongestKey=third" }, config.SectionConfigs[0].SharerInfoSectionParam.Select(p => p.Key + "=" + p.Value));
            Assert.Equal(10, config.SectionConfigs[0].GetMaxKeyLength());
            Assert.Equal(1, config.SectionConfigs[1].GetMaxKeyLength());
            Assert.Equal(0, config.SectionConfigs[2].GetMaxKeyLength());
            Assert.Null(new SessionConfig("").SectionConfigs);
        }
    }
}

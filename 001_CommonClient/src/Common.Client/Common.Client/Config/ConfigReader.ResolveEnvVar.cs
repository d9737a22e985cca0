using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using IniParser.Model;

namespace Common.Client.Config
{
    public static partial class ConfigReader
    {
        /// <summary>
        /// Resolves one variable such as {Environment|NAME}, {FileVersion|path}, {FileLine|path|line},
        /// {Ini|path|section|key} or {Registry|key|valueName} (Windows only)
        /// </summary>
        /// <param name="envVarName">the variable with its braces, as GetEnvVarName returns it</param>
        /// <param name="value">its value, empty when it cannot be resolved</param>
        /// <param name="clientContext">the folder relative paths start from</param>
        /// <returns>true when the variable was resolved</returns>
        private static bool ResolveEnvVar(string envVarName, out string value, ClientContext clientContext)
        {
            value = string.Empty;
            string[] parts = envVarName.Substring(1, envVarName.Length - 2).Split(EnvironmentVariableIdentifierMark);
            if (parts.Length < 2)
            {
                return false;
            }

            string resolved = null;
            switch (parts[0])
            {
                case SectionAndKeyDefinition.Environment:
                    resolved = Environment.GetEnvironmentVariable(parts[1]);
                    break;
                case SectionAndKeyDefinition.FileVersion:
                    string versionFile = GetPath(parts[1], clientContext);
                    if (System.IO.File.Exists(versionFile))
                    {
                        resolved = FileVersionInfo.GetVersionInfo(versionFile).FileVersion;
                    }
                    break;
                case SectionAndKeyDefinition.FileLine:
                    string lineFile = GetPath(parts[1], clientContext);
                    int lineNumber = 1;
                    if (System.IO.File.Exists(lineFile) && (parts.Length < 3 || int.TryParse(parts[2], out lineNumber)) && lineNumber > 0)
                    {
                        resolved = System.IO.File.ReadLines(lineFile).Skip(lineNumber - 1).FirstOrDefault();
                    }
                    break;
                case SectionAndKeyDefinition.Ini:
                    if (parts.Length == 4 && ReadIniConfig(GetPath(parts[1], clientContext), out IniData iniData)
                        && iniData.Sections.ContainsSection(parts[2]) && iniData[parts[2]].ContainsKey(parts[3]))
                    {
                        resolved = iniData[parts[2]][parts[3]];
                    }
                    break;
                case SectionAndKeyDefinition.Registry:
                    if (parts.Length == 3 && OperatingSystem.IsWindows())
                    {
                        resolved = Microsoft.Win32.Registry.GetValue(parts[1], parts[2], null)?.ToString();
                    }
                    break;
            }

            if (resolved == null)
            {
                Log.Warn("Cannot resolve " + envVarName);
                return false;
            }

            value = resolved;
            return true;
        }

        private static string GetPath(string path, ClientContext clientContext)
        {
            if (string.IsNullOrEmpty(clientContext?.BaseDirectory))
            {
                return path;
            }

            return Path.Combine(clientContext.BaseDirectory, path);
        }
    }
}

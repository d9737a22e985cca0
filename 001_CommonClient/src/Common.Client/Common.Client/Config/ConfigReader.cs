using System;
using IniParser;
using System.IO;
using System.Text;
using log4net;
using IniParser.Exceptions;
using IniParser.Model;
using System.Collections.Generic;
using RalvaTia.ClientAmo.Properties;
using System.Reflection;
using Common.Models;

namespace Common.Client.Config
{
    /// <Summary>This class will read configuration file in INI format and parse whole configuration </Summary>
    public static partial class ConfigReader
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private static readonly char EnvironmentVariableIdentifierMark = '|';

        internal class SectionAndKeyDefinition
        {
            internal const string Registry = "Registry";
            internal const string FileVersion = "FileVersion";
            internal const string Environment = "Environment";
            internal const string FileLine = "FileLine";
            internal const string Ini = "Ini";
        }

        public static bool RetrieveProperty(string value, out string parsedValue, out List<String> envVarNames, ClientContext clientContext = null)
        {
            envVarNames = new List<String>();
            parsedValue = value;
            bool isAllResolved = true;

            try
            {
                string envVarName;
                while (!string.IsNullOrEmpty(envVarName = GetEnvVarName(parsedValue)))
                {
                    string someParsedValue;
                    if (!ResolveEnvVar(envVarName, out someParsedValue, clientContext))
                    {
                        envVarNames.Add(envVarName);
                        isAllResolved = false;
                    }

                    parsedValue = parsedValue.Replace(envVarName, someParsedValue);
                }
            }
            catch (Exception other)
            {
                Log.Error(MethodInfo.GetCurrentMethod().DeclaringType, other);
                isAllResolved = false;
            }

            return isAllResolved;
        }

        public static string GetEnvVarName(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            char[] valueChars = value.ToCharArray();
            Stack<int> openEnvVarMarkIndex = new Stack<int>();
            int nLevels = 0;
            KeyValuePair<int, string> maxNestedEnvVar = new KeyValuePair<int, string>(nLevels, Strings.Common_IsEmpty_Query);
            for (int i = 0; i < valueChars.Length; i++)
            {
                if (valueChars[i] == '{')
                {
                    openEnvVarMarkIndex.Push(i);
                }

                if (valueChars[i] == '}')
                {
                    int startIndex = openEnvVarMarkIndex.Pop();
                    if (nLevels > maxNestedEnvVar.Key)
                    {
                        maxNestedEnvVar = new KeyValuePair<int, string>(nLevels, value.Substring(startIndex, i - startIndex + 1));
                    }
                }

                nLevels = openEnvVarMarkIndex.Count;
            }

            return maxNestedEnvVar.Value;
        }
        
        public static bool ReadIniConfig(string data, out string parsedResult, ClientContext clientContext = null)
        {
            parsedResult = Strings.Common_IsEmpty_Query;
            if (!RetrieveProperty(data, out string processedData, out List<String> envVarNames, clientContext))
            {
                parsedResult = Strings.UnresolvedEnvironmentVariables + Environment.NewLine + string.Join(Environment.NewLine, envVarNames);
                return false;
            }

            string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                System.IO.File.WriteAllText(tempPath, processedData, Encoding.Unicode);
                FileIniDataParser parser = new FileIniDataParser();
                IniData parsedData = parser.ReadFile(tempPath, Encoding.Unicode);
                return true;
            }
            catch
            {
                parsedResult = Strings.InvaliedConfigFormat;
                return false;
            }
            finally
            {
                if (System.IO.File.Exists(tempPath))
                {
                    System.IO.File.Delete(tempPath);
                }
            }
        }

        public static bool ReadIniConfig(string pathToCfgFile, out IniData iniData)
        {
            iniData = new IniData();
            bool readOk = false;
            if (!System.IO.File.Exists(pathToCfgFile))
            {
                Log.Error("Cannot find file at " + pathToCfgFile);
                return false;
            }

            FileIniDataParser parser = new FileIniDataParser();

            try
            {
                iniData = parser.ReadFile(pathToCfgFile, Encoding.Unicode);
                readOk = true;
            }
            catch (Exception e)
            {
                Log.Error("Failed to read INI data from" + pathToCfgFile + ", try again using different encoding", e);
            }

            if (!readOk)
            {
                try
                {
                    iniData = parser.ReadFile(pathToCfgFile, Encoding.UTF8);
                    readOk = true;
                }
                catch (Exception e)
                {
                    Log.Error("Failed to read INI data from" + pathToCfgFile + ", using main thread", e);
                }
            }

            return readOk;
        }
    }
}

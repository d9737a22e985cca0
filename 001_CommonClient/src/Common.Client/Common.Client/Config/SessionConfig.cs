using System;
using log4net;
using System.IO;
using System.Text;
using System.Collections.Generic;
using RalvaTia.ClientAmo.Properties;
using IniParser;
using IniParser.Model;

namespace Common.Client.Config
{
    public class SessionConfig
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public List<SectionConfig> SectionConfigs;

        public string tempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SessionConfig(string data, ClientContext clientContext = null)
        {
            if (string.IsNullOrEmpty(data))
            {
                return;
            }

            try
            {
                SectionConfigs = new List<SectionConfig>();
                System.IO.File.WriteAllText(tempPath, data, Encoding.Unicode);
                FileIniDataParser parser = new FileIniDataParser();
                IniData parsedData = parser.ReadFile(tempPath, Encoding.Unicode);

                foreach (var section in parsedData.Sections)
                {
                    if (!string.IsNullOrEmpty(section.SectionName))
                    {
                        SectionConfig tempConfig;
                        tempConfig = new SectionConfig()
                        {
                            Name = section.SectionName,
                            SharerInfoSectionParam = new List<KeyValuePair<string, string>>()
                        };
                        foreach (var key in section.Keys)
                        {
                            if (!string.IsNullOrEmpty(key.KeyName))
                            {
                                ConfigReader.RetrieveProperty(key.Value, out string processedValue, out List<String> envVarNames, clientContext);
                                tempConfig.SharerInfoSectionParam.Add(new KeyValuePair<string, string>(key.KeyName, processedValue));
                            }
                        }

                        SectionConfigs.Add(tempConfig);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType, e);
            }
            finally
            {
                if (System.IO.File.Exists(tempPath))
                {
                    System.IO.File.Delete(tempPath);
                }
            }
        }
    }
}

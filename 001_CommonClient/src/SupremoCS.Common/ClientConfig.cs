using System;
using System.IO;
using System.Text;
using IniParser;
using IniParser.Exceptions;
using IniParser.Model;
using log4net;
using System.Text.RegularExpressions;
using Common.Client;
using Common.Providers;
using Common.Streaming;
using bl = a.bl;

namespace SupremoCS.Common
{
    public static class ClientConfig
    {
        public static class UnattendedAccess
        {
            public static bool Enable
            {
                get => bl.녳놑().Equals(Get(bl.녳뇞(), bl.녳놞(), bl.놥()));
                set
                {
                    data[bl.녳뇞()][bl.녳놞()] = value ? bl.녳놑() : bl.녳놋();
                    WriteData();
                }
            }

            public static bool IsWakeOnLanEnabled
            {
                get => bl.녳놑().Equals(Get(bl.녳뇞(), bl.녳놖(), bl.놥()));
                set
                {
                    data[bl.녳뇞()][bl.녳놖()] = value ? bl.녳놑() : bl.녳놋();
                    WriteData();
                }
            }

            public static string Password
            {
                get
                {
                    string hashedPassword = Get(bl.녳뇞(), bl.녳뇤(), bl.놥());
                    if (string.IsNullOrEmpty(hashedPassword))
                    {
                        return string.Empty;
                    }

                    return Encryption.StringCipher.Decrypt(MachineId, hashedPassword);
                }

                set
                {

                    data[bl.녳뇞()][bl.녳뇤()] = Encryption.StringCipher.Encrypt(MachineId, value);
                    WriteData();
                }
            }

            public static bool CheckPassword(string password)
            {
                if (!Enable)
                {
                    log.Error(bl.뇋뇭());
                    return false;
                }

                if (string.IsNullOrEmpty(password))
                {
                    log.Error(bl.뇋놠());
                    return false;
                }

                if (string.IsNullOrEmpty(Password))
                {
                    log.Error(bl.뇋놌());
                    return false;
                }

                return Password.Equals(password);
            }
        }

        private static string configDirectory;
        private static string filePath;
        public static string FilePath
        {
            get => filePath;
            private set => filePath = value;
        }

        private static readonly ILog log = LogManager.GetLogger(bl.놽());
        private static IniData data;
        private static FileIniDataParser parser = new FileIniDataParser();
        public static bool IsFileEnabled = true;

        public static Action<string, IniData> LoadFileAction = (filename, dataToMerge) =>
        {
            FileLock.Run(filename, () =>
            {
                try
                {
                    if (!Directory.Exists(configDirectory))
                    {
                        Directory.CreateDirectory(configDirectory);
                    }

                    if (File.Exists(filename))
                    {
                        try
                        {
                            IniData readData = parser.ReadFile(filename, Encoding.Unicode);
                            dataToMerge.Merge(readData);
                        }
                        catch (ParsingException e)
                        {
                            log.Error(bl.뇋뇮() + filename, e);
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error(bl.뇋뇮() + filename, e);
                    throw;
                }
            });
        };
        public static Action<string, IniData> SaveFileAction = (filename, dataToWrite) =>
        {
            try
            {
                FileLock.Run(filename, () =>
                {
                    try
                    {
                        parser.WriteFile(filename, dataToWrite, Encoding.Unicode);
                    }
                    catch (Exception e)
                    {
                        log.Error(bl.뇋뇌(), e);
                    }
                });
            }
            catch (Exception e)
            {
                log.Error(bl.뇋뇒(), e);
            }
        };

        static ClientConfig()
        {
            IsFileEnabled = IsRunningDev();
            DefinePath();
            LoadConfig();
            if (string.IsNullOrWhiteSpace(MachineId))
            {
                MachineId = PasswordGenerator.Generate(64, false, true, true, false, false, false, false, false);
            }
        }

        private static void DefinePath()
        {
            configDirectory = bl.놓();
            configDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), bl.뇘(), configDirectory);
            FilePath = Path.GetFullPath(Path.Combine(configDirectory, bl.놈()));
            log.Info(bl.놭() + FilePath);
        }

        public static void LoadConfig()
        {
            log.Debug(bl.놱());
            try
            {
                data = CreateDefaultIniData();
                if (!IsFileEnabled)
                {
                    return;
                }

                LoadFileAction(FilePath, data);
            }
            catch (Exception e)
            {
                log.Error(bl.놊(), e);
            }
        }

        private static bool IsRunningDev()
        {
            bool debug32Check = Regex.IsMatch(Environment.CurrentDirectory, bl.놾());
            bool debug64Check = Regex.IsMatch(Environment.CurrentDirectory, bl.녴());
            return !debug32Check && debug64Check;
        }

        private static IniData CreateDefaultIniData()
        {
            IniData config = new IniData();
            config.Sections.AddSection(bl.녳놆());
            config[bl.녳놆()].AddKey(bl.녳녳(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳뇚(), Enum.GetName(typeof(VideoQuality), VideoQuality.Automatic));
            config[bl.녳놆()].AddKey(bl.녳놙(), bl.녳놑());
            config[bl.녳놆()].AddKey(bl.녳뇋(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳뇍(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳뇥(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳놎(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳녷(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳놁(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳뇃(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳놂(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳놲(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳뇂(), bl.녳놑());
            config[bl.녳놆()].AddKey(bl.녳놮(), bl.녳놑());
            config[bl.녳놆()].AddKey(bl.녳놹(), bl.놥());
            config[bl.녳놆()].AddKey(bl.녳녲(), bl.놥());

            config.Sections.AddSection(bl.녳뇞());
            config[bl.녳뇞()].AddKey(bl.녳놞(), bl.녳놋());
            config[bl.녳뇞()].AddKey(bl.녳뇤(), bl.놥());
            config[bl.녳뇞()].AddKey(bl.녳녽(), bl.녳놑());
            config[bl.녳뇞()].AddKey(bl.녳놖(), bl.녳놋());
            config.Sections.AddSection(bl.녳놼());
            return config;
        }

        private static void WriteData()
        {
            log.Debug(bl.녳뇬());
            if (!IsFileEnabled)
            {
                return;
            }

            SaveFileAction(FilePath, data);
        }

        internal static void POLSave(string host, Guid id)
        {
            log.Debug(bl.녳뇑());
            if (!IsFileEnabled)
            {
                return;
            }

            string previousValue = data[bl.녳놆()][bl.녳뇥()];
            string previousGuid = data[bl.녳놆()][bl.녳뇍()];
            data[bl.녳놆()][bl.녳뇥()] = host;
            data[bl.녳놆()][bl.녳뇍()] = id.ToString();
            SaveFileAction(FilePath, data);
            data[bl.녳놆()][bl.녳뇥()] = previousValue;
            data[bl.녳놆()][bl.녳뇍()] = previousGuid;
        }

        public static IniData GetData()
        {
            return data;
        }

        private static string Get(string section, string key, string defaultValue = "")
        {
            if (data.Sections.ContainsSection(section) && data[section].ContainsKey(key))
            {
                defaultValue = data[section][key];
            }

            return defaultValue;
        }

        private static void Set(string section, string key, string value)
        {
            data[section][key] = value;
            WriteData();
        }

        private static bool SectionMatches(IniData other, string section)
        {
            bool hasLocalSection = data.Sections.ContainsSection(section);
            bool hasOtherSection = other.Sections.ContainsSection(section);
            if (!hasLocalSection && !hasOtherSection)
            {
                return true;
            }

            if (hasLocalSection != hasOtherSection)
            {
                return false;
            }

            KeyDataCollection localKeys = data[section];
            KeyDataCollection otherKeys = other[section];
            if (localKeys.Count != otherKeys.Count)
            {
                return false;
            }

            foreach (KeyData key in localKeys)
            {
                if (!otherKeys.ContainsKey(key.KeyName))
                {
                    return false;
                }

                if (otherKeys[key.KeyName] != key.Value)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool SectionsMatch(IniData other, string[] sections = null)
        {
            if (sections == null)
            {
                sections = new string[] { bl.녳놆(), bl.녳뇞(), bl.녳놼() };
            }

            foreach (string section in sections)
            {
                if (!SectionMatches(other, section))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool MatchesFile(string path, string[] sections = null)
        {
            try
            {
                if (!File.Exists(path))
                {
                    log.Warn(bl.녳뇨() + path + bl.녳놗());
                    return false;
                }

                return SectionsMatch(parser.ReadFile(path, Encoding.Unicode), sections);
            }
            catch (Exception e)
            {
                log.Error(bl.녳놵() + path, e);
                return false;
            }
        }

        #region public props

        #region GENERAL

        /// <summary>
        /// Get the unique Id of the Client instance on a machine.
        /// </summary>
        public static string MachineId
        {
            get => Get(bl.녳놆(), bl.녳뇋(), bl.놥());
            set
            {
                data[bl.녳놆()][bl.녳뇋()] = value;
                WriteData();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this machine is already saved in the master.
        /// </summary>
        public static bool IsMachineRegistered
        {
            get => bool.TryParse(Get(bl.녳놆(), bl.녳놸(), bl.놥()), out bool result) && result;
            set
            {
                data[bl.녳놆()][bl.녳놸()] = value.ToString();
                WriteData();
            }
        }

        /// <summary>
        /// Gets the key of the signature by the master at the machine id generation.
        /// </summary>
        public static string SignatureKey
        {
            get => Get(bl.녳놆(), bl.녳뇥(), bl.놥());
            set
            {
                data[bl.녳놆()][bl.녳뇥()] = value;
                WriteData();
            }
        }

        /// <summary>
        /// Gets the guid of the signature by the master at the machine id generation.
        /// </summary>
        public static Guid SignatureGuid
        {
            get => Guid.TryParse(Get(bl.녳놆(), bl.녳뇍(), bl.놥()), out var result) ? result : Guid.Empty;
            set
            {
                data[bl.녳놆()][bl.녳뇍()] = value.ToString();
                WriteData();
            }
        }

        /// <summary>
        /// Get or set the desired language that the client should use
        /// </summary>        
        public static string Lang
        {
            get => Get(bl.녳놆(), bl.녳녳(), bl.놥());
            set
            {
                data[bl.녳놆()][bl.녳녳()] = value;
                WriteData();
            }
        }

        /// <summary>
        /// Gets or Sets a value indicating whether the client should auto update
        /// </summary>
        public static bool AutoUpdate
        {
            get => bl.녳놑().Equals(Get(bl.녳놆(), bl.녳놙(), bl.놥()));
            set
            {
                data[bl.녳놆()][bl.녳놙()] = value ? bl.녳놑() : bl.녳놋();
                WriteData();
            }
        }

        /// <summary>
        /// Modified by the client to store his last used dimension ratio
        /// </summary>
        public static float LastViewerWidthRatio
        {

            get
            {
                string strValue = Get(bl.녳놆(), bl.녳뇃(), bl.놥());
                try
                {
                    return float.Parse(strValue);
                }
                catch
                {
                }
                 
                return 0.5f;
            }
            set
            {
                data[bl.녳놆()][bl.녳뇃()] = value.ToString();
                WriteData();
            }
        }

        /// <summary>
        /// Modified by the client to store his last used dimension ratio
        /// </summary>
        public static float LastViewerHeightRatio
        {
            get
            {
                string strValue = Get(bl.녳놆(), bl.녳놂(), bl.놥());
                try
                {
                    return float.Parse(strValue);
                }
                catch
                {
                }
                 
                return 0.5f;
            }
            set
            {
                data[bl.녳놆()][bl.녳놂()] = value.ToString();
                WriteData();
            }
        }

        /// <summary>
        /// Modified by the client to store his last used location
        /// </summary>
        public static float LastViewerLocationXRatio
        {

            get
            {
                string strValue = Get(bl.녳놆(), bl.녳녷(), bl.놥());
                try
                {
                    return float.Parse(strValue);
                }
                catch { };
                 
                return 0;
            }
            set
            {
                data[bl.녳놆()][bl.녳녷()] = value.ToString();
                WriteData();
            }
        }

        /// <summary>
        /// Modified by the client to store his last used location
        /// </summary>
        public static float LastViewerLocationYRatio
        {
            get
            {
                string strValue = Get(bl.녳놆(), bl.녳놁(), bl.놥());
                try
                {
                    return float.Parse(strValue);
                }
                catch { };
                 
                return 0;
            }
            set
            {
                data[bl.녳놆()][bl.녳놁()] = value.ToString();
                WriteData();
            }
        }

        /// <summary>
        /// Modified by the client to store his last used location
        /// </summary>
        public static string LastViewerMonitorName
        {
            get => Get(bl.녳놆(), bl.녳뇖(), bl.놥());
            set
            {
                data[bl.녳놆()][bl.녳뇖()] = value;
                WriteData();
            }
        }

        public static bool ExpandedMenu
        {
            get => bl.녳놑().Equals(Get(bl.녳놆(), bl.녳뇭(), bl.놥()));
            set
            {
                data[bl.녳놆()][bl.녳뇭()] = value ? bl.녳놑() : bl.녳놋();
                WriteData();
            }
        }

        public static VideoQuality VideoQuality
        {
            get
            {
                return Enum.TryParse(data[bl.녳놆()][bl.녳뇚()], out VideoQuality quality)
                    ? quality : VideoQuality.Automatic;
            }
            set
            {
                data[bl.녳놆()][bl.녳뇚()] = Enum.GetName(typeof(VideoQuality), value);
                WriteData();
            }
        }

        public static string LastConnections
        {
            get => Get(bl.녳놆(), bl.녳놎(), bl.놥());
            set
            {
                data[bl.녳놆()][bl.녳놎()] = value;
                WriteData();
            }
        }

        /// <summary>
        /// The password used in remote assistance
        /// <para>NOTE: Setting the value will encode the input unto <see cref="MachineId"/></para>
        /// </summary>
        public static string SharerPassword
        {
            get
            {
                string hashedPassword = Get(bl.녳놆(), bl.녳놲(), bl.놥());
                if (string.IsNullOrEmpty(hashedPassword))
                {
                    return string.Empty;
                }

                return Encryption.StringCipher.Decrypt(MachineId, hashedPassword);
            }

            set
            {
                data[bl.녳놆()][bl.녳놲()] = Encryption.StringCipher.Encrypt(MachineId, value);
                WriteData();
            }
        }

        /// <summary>
        /// Gets or Sets a value indicating whether the software should use the local network (P2P) for streaming
        /// </summary>
        public static bool EnableP2P
        {
            get => bl.녳놑().Equals(Get(bl.녳놆(), bl.녳뇂(), bl.놥()));
            set
            {
                data[bl.녳놆()][bl.녳뇂()] = value ? bl.녳놑() : bl.녳놋();
                WriteData();
            }
        }

        /// <summary>
        /// Gets or Sets a value indicating whether the client should automatically link Freshdesk connections
        /// </summary>
        public static bool EnableFreshdeskAutoLinking
        {
            get => bl.녳놑().Equals(Get(bl.녳놆(), bl.녳놮(), bl.놥()));
            set
            {
                data[bl.녳놆()][bl.녳놮()] = value ? bl.녳놑() : bl.녳놋();
                WriteData();
            }
        }

        /// <summary>
        /// Gets or Sets the directory where all remote assistance sessions' video recordings should be saved.
        /// </summary>
        public static string RecordingDirectory
        {
            get
            {
                // set default value if config is empty
                string recordingDir = Get(bl.녳놆(), bl.녳놠(), bl.놥());
                if (string.IsNullOrEmpty(recordingDir))
                {
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                        bl.뇘());
                }

                return recordingDir;
            }

            set
            {
                data[bl.녳놆()][bl.녳놠()] = value;
                WriteData();
            }
        }

        #endregion

        #region SERVER

        /// <summary>
        /// Gets or Sets a value indicating the last learnt url on which the client was connected.
        /// </summary>
        public static string BaseUrlClient
        {
            get => Get(bl.녳놆(), bl.녳놹(), bl.놥());
            set
            {
                data[bl.녳놆()][bl.녳놹()] = value;
                WriteData();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating where the remote support client should be copied from (e.g. shared network drive) during setup
        /// </summary>
        public static string RemoteSupportClientSourcePath
        {
            get => Get(bl.녳놆(), bl.녳녲(), bl.놥());
            set
            {
                data[bl.녳놆()][bl.녳녲()] = value;
                WriteData();
            }
        }

        /// <summary>
        /// Gets a value indicating where the remote support client should be copied to after being downloaded from <see cref="RemoteSupportClientSourcePath"/>
        /// </summary>
        public static string RemoteSupportClientCachePath
        {
            get => Path.Combine(RemoteSupportClientSourcePath, bl.녳놌());
        }

        /// <summary>
        /// Gets or Sets a value indicating if the client will send telemetry information
        /// </summary>
        public static bool Telemetry
        {
            get => Get(bl.녳놆(), bl.녳뇮(), bl.녳놑()) == bl.녳놑(); set
            {
                data[bl.녳놆()][bl.녳뇮()] = value ? bl.녳놑() : bl.녳놋();
                WriteData();
            }
        }
        #endregion
        #endregion
    }
}

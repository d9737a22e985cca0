/*
 * Supplies the strings of the Common.Client code through parameterless static methods, grouped by
 * the code that uses them. Most return literals. Others forward to ProductInfo, SettingSections,
 * SettingKeys, SharerConnection or TextId, so their values are set in those classes. Changing a
 * string here changes it for every caller of that method.
 */
using System;
using Common.Client;
using Common.Client.Abstractions;
using Common.Client.Messages;

namespace a
{
    /// <summary>
    /// String table of the Common.Client assembly (also reached as <c>lang.bl</c>).
    /// </summary>
    internal static class bl
    {
        // shared
        internal static string 놥() => "";
        /// <summary>
        /// Lowercase two-digit hex format for byte.ToString, used for the SHA-256 and MD5 hex
        /// strings in Encryption.
        /// </summary>
        internal static string 놙뇡() => "x2";
        /// <summary>
        /// Uppercase variant, used for the MAC address bytes in NetworkHelper.
        /// </summary>
        internal static string 놙뇢() => "X2";
        /// <summary>
        /// Separator between method and path in the text RequestSigner signs; changing it changes
        /// every signature.
        /// </summary>
        internal static string 뇥() => " ";
        /// <summary>
        /// Opens the parenthesised suffix that ChangeUserInfoResultHandler appends after refusal
        /// texts; 놀 closes it.
        /// </summary>
        internal static string 뇉() => " (";
        internal static string 놀() => ")";
        /// <summary>
        /// Forwards to ProductInfo.Name, which ChangeUserInfoResultHandler also uses directly as
        /// the dialog title.
        /// </summary>
        internal static string 뇘() => ProductInfo.Name;

        // ClientConfig
        internal static string 놽() => "Common.Client.ClientConfig";
        internal static string 놓() => "Client";
        internal static string 놈() => "client.ini";
        internal static string 놭() => "Configuration file: ";
        internal static string 놱() => "Loading the configuration.";
        internal static string 놊() => "Cannot load the configuration.";
        /// <summary>
        /// Regular expression matching a bin/x86/Debug folder with either kind of slash, followed
        /// by a slash or the end of the text.
        /// </summary>
        internal static string 놾() => @"[\\/]bin[\\/]x86[\\/]Debug([\\/]|$)";
        /// <summary>
        /// Regular expression matching a rooted path: an optional drive letter and colon, then a
        /// slash or backslash.
        /// </summary>
        internal static string 녴() => @"^([A-Za-z]:)?[\\/]";
        internal static string 뇋뇭() => "Unattended access is disabled.";
        internal static string 뇋놠() => "No password was given for unattended access.";
        internal static string 뇋놌() => "No unattended access password is set.";
        internal static string 뇋뇮() => "Cannot read the configuration file ";
        internal static string 뇋뇌() => "Cannot write the configuration file.";
        internal static string 뇋뇒() => "Cannot save the configuration.";
        internal static string 녳뇬() => "Writing the configuration.";
        internal static string 녳뇑() => "Saving the signature in the configuration file.";
        internal static string 녳뇨() => "The configuration file ";
        internal static string 녳놗() => " does not exist.";
        internal static string 녳놵() => "Cannot compare the configuration with ";
        internal static string 녳놑() => "true";
        internal static string 녳놋() => "false";
        internal static string 녳놌() => "Cache";
        /// <summary>
        /// These forward to SettingSections and SettingKeys, so configuration code reads section
        /// and key names through bl like any other string.
        /// </summary>
        internal static string 녳놆() => SettingSections.Global;
        internal static string 녳뇞() => SettingSections.Unattended;
        internal static string 녳놼() => SettingSections.Beta;
        internal static string 녳녳() => SettingKeys.Lang;
        internal static string 녳뇚() => SettingKeys.VideoQuality;
        internal static string 녳놙() => SettingKeys.AutoUpdate;
        internal static string 녳뇭() => SettingKeys.ExpandedMenu;
        internal static string 녳뇋() => SettingKeys.MachineId;
        internal static string 녳놸() => SettingKeys.IsMachineRegistered;
        internal static string 녳뇍() => SettingKeys.SignatureGuid;
        internal static string 녳뇥() => SettingKeys.SignatureKey;
        internal static string 녳놎() => SettingKeys.LastConnections;
        internal static string 녳놞() => SettingKeys.Enable;
        internal static string 녳뇤() => SettingKeys.Password;
        internal static string 녳녽() => SettingKeys.StopService;
        internal static string 녳뇃() => SettingKeys.LastViewerWidthRatio;
        internal static string 녳놂() => SettingKeys.LastViewerHeightRatio;
        internal static string 녳녷() => SettingKeys.LastViewerLocationXRatio;
        internal static string 녳놁() => SettingKeys.LastViewerLocationYRatio;
        internal static string 녳뇖() => SettingKeys.LastViewerMonitorName;
        internal static string 녳놠() => SettingKeys.RecordedSessions;
        internal static string 녳놖() => SettingKeys.IsWakeOnLanEnabled;
        internal static string 녳놲() => SettingKeys.SharerPassword;
        internal static string 녳뇂() => SettingKeys.EnableP2P;
        internal static string 녳놮() => SettingKeys.EnableFreshdeskAutoLinking;
        internal static string 녳놹() => SettingKeys.BaseUrlClient;
        internal static string 녳녲() => SettingKeys.RemoteSupportClientSourcePath;
        internal static string 녳뇮() => SettingKeys.Telemetry;

        // CaptureConfig
        internal static string 녳뇌() => "Capture {0}x{1}, downscale at 60 fps {2}, at 15 fps {3}, encoding at most {4} fps, capture {5} fps, bitrate {6} bps";

        // Encryption
        internal static string 뇋놅() => "SupremoSessionSalt";
        internal static string 뇋뇓() => "SupremoSessionIV";
        internal static string 뇋놽() => "SupremoStringCipherSecret";

        // NetworkHelper, IPAddressExtensions
        internal static string 놙뇗() => "Common.Client.NetworkHelper";
        /// <summary>
        /// Formats each MAC byte's hex text unchanged.
        /// </summary>
        internal static string 놙놀() => "{0}";
        /// <summary>
        /// Empty separator between MAC bytes, which yields the plain hex form that HexToBytes
        /// expects.
        /// </summary>
        internal static string 놙놏() => "";
        /// <summary>
        /// The two 12-digit values that GetMacAddresses leaves out; they match only 6-byte
        /// addresses.
        /// </summary>
        internal static string 놙뇀() => "000000000000";
        internal static string 놙놐() => "FFFFFFFFFFFF";
        internal static string 놙놔() => "Cannot send the Wake-on-LAN packets.";
        internal static string 놙놟() => "The address and the subnet mask are not of the same length.";

        // EmailValidator
        internal static string 놙뇉() => "Common.Client.EmailValidator";
        /// <summary>
        /// The substrings EmailValidator rejects: a dot just before the at sign, a double quote,
        /// and (as a suffix) a dot.
        /// </summary>
        internal static string 놙녺() => ".@";
        internal static string 놛() => "\"";
        internal static string 녳뇘() => ".";
        /// <summary>
        /// Prefix and suffix around the address in EmailValidator's error log.
        /// </summary>
        internal static string 놙뇜() => "The email address ";
        internal static string 놙뇔() => " is not valid.";

        // ServiceUri
        internal static string 녳뇎() => "Common.Client.ServiceUri";
        internal static string 녳놡() => "supremo";
        internal static string 녳뇒() => "Unexpected URI scheme: ";
        internal static string 녳뇦() => " is not a URI.";

        // ChatHistory
        internal static string 녳놰() => "The translation \"{0}\" is ignored: there is no chat message {1}.";

        // messages
        internal static string 뇋놃() => SharerConnection.DefaultEnglishLanguageName;
        internal static string 뇋뇏() => "The event does not fit this session selector constructor";
        internal static string 뇋높() => "evt: only a Request event makes a request";
        internal static string 뇋뇅() => "evt: a Request event carries no session";
        internal static string 뇚뇫() => "Console";

        // texts (TextManager sections, keys and keywords)
        internal static string 놙놹() => TextId.TitleGlobalInformation;
        internal static string 놙뇆() => TextId.TitleWarning;
        internal static string 뇋놜() => TextId.ErrorInvalidCredentials;
        internal static string 뇋놻() => TextId.ErrorSharerIsNotConnected;
        internal static string 뇋놤() => TextId.ErrorUserIsNotAnAdmin;
        internal static string 놙뇯() => TextId.SubscriptionDetachmentRequiresAdminPromotion;
        internal static string 놙뇐() => TextId.SubscriptionDetachmentDisablesSubscription;
        internal static string 놙뇝() => TextId.SubscriptionDetachmentHelp;
        internal static string 놙놷() => TextId.SubscriptionDetachmentConfirm;
        internal static string 놙놢() => TextId.ErrorChangeRefusedBySubscription;
        internal static string 놙뇩() => TextId.ErrorChangeRefused;
        /// <summary>
        /// Keyword that ChangeUserInfoResultHandler replaces with the current subscription key.
        /// </summary>
        internal static string 놙놚() => TextId.KeywordSubscriptionKey;
        /// <summary>
        /// Two line breaks, which leave one blank line between joined dialog texts.
        /// </summary>
        internal static string 놙놄() => Environment.NewLine + Environment.NewLine;
    }
}

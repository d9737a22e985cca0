#pragma warning disable 1591

namespace Common.Client.Abstractions {
    internal static class SettingKeys {
        internal const string Lang = "Lang";
        internal const string VideoQuality = "VideoQuality";
        internal const string AutoUpdate = "AutoUpdate";
        internal const string ExpandedMenu = "ExpandedMenu";
        internal const string MachineId = "MachineId";
        internal const string IsMachineRegistered = "IsMachineRegistered";
        internal const string SignatureGuid = "SignatureGuid";
        internal const string SignatureKey = "SignatureKey";
        internal const string LastConnections = "LastConnections";
        internal const string Enable = "Enable";
        internal const string Password = "Password";
        internal const string StopService = "StopService";
        internal const string LastViewerWidthRatio = "LastViewerWidthRatio";
        internal const string LastViewerHeightRatio = "LastViewerHeightRatio";
        internal const string LastViewerLocationXRatio = "LastViewerLocationXRatio";
        internal const string LastViewerLocationYRatio = "LastViewerLocationYRatio";
        internal const string LastViewerMonitorName = "LastViewerMonitorName";
        internal const string RecordedSessions = "Recorded sessions";
        internal const string IsWakeOnLanEnabled = "Is Wakeonlan Enabled";
        internal const string SharerPassword = "SharerPassword";
        internal const string EnableP2P = "EnableP2P";
        internal const string EnableFreshdeskAutoLinking = "EnableFreshdeskAutoLinking";
        internal const string BaseUrlClient = "BaseUrlClient";
        internal const string RemoteSupportClientSourcePath = "RemoteSupportClientSourcePath";
        internal const string Telemetry = "Telemetry";
    }
    
    internal static class SettingSections {
        internal const string Global = "Global";
        internal const string Unattended = "Unattended";
        internal const string Beta = "Beta";
    }
}
#pragma warning restore 1591

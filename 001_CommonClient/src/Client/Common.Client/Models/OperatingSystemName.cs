namespace Common.Client;

public enum OperatingSystemName : byte {
    Unknown = 0,
    Windows = 1,
    MacOs = 2,
    Linux = 3,
    Android = 4,
    iOS = 5
}

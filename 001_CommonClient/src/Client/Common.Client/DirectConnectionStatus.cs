namespace Common.Client;

public enum DirectConnectionStatus {
    Connecting = 0,
    Reconnecting = 1,
    Connected = 2,
    Aborted = 3
}

namespace Common.Client;

public enum DirectConnectionStatusChangeReason {
    None,
    InvalidIpAddress,
    InvalidPort,
    InvalidClientId,
    AlreadyAdded,
    NotInTheSameSubnet,
    Timeout,
    MaxRetryAttemptReached,
    FailedToLoadNetworkInfo,
    ListenerNotStarted,
    ValidRequest
}

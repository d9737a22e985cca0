namespace Common.Client;

public enum CannotConnectReason : byte {
    UsernameAlreadyUsed = 1,
    SharerAlreadyExist = 2,
    UnattendedIdAlreadyExist = 3,
    TooManyConnectionFromSameComputerName = 4,
    TooManyConnectionFromDifferentComputerName = 5,
    TooManyConnectionFromDifferentAgent = 6,
    InvalidLicense = 7,
    TrialExpired = 8,
    UnauthenticatedSession = 9,
    UnattendedComputerNotRegistered = 10,
    UnattendedServiceUpdateRequired = 11,
    SharerIsNotConnected = 12,
    InvalidPassword = 13,
    UnattendedServiceNotStarted = 14,
    TooManyConnectionFromSameAgent = 15,
    UnAuthorizedViewer = 16,
    TwoFAConnectExpired = 17,
    RelayError = 18,
    FailedToStartSharer = 19,
    FailedToStartSystemHelper = 20
}

namespace Common.Client
{
	/// <summary>
	/// Ids of the texts of Texts/*.ini: the sections and keys read by <see cref="TextManager.Get"/>,
	/// the keywords replaced in the texts and the commands of the chat protocol.
	/// </summary>
	public static class TextId
	{
		// sections
		public const string TitleGlobalInformation = "GlobalInformation";
		public const string TitleWarning = "Warning";
		public const string ErrorIsNotSharing = "IsNotSharing";
		public const string ErrorCannotStartService = "CannotStartService";

		// keys
		public const string TitleInformation = "Information";
		public const string ErrorUnexpectedError = "UnexpectedError";
		public const string ErrorSharerAlreadyHasBeenSetup = "SharerAlreadyHasBeenSetup";
		public const string ErrorHavingTooManyConnections = "HavingTooManyConnections";
		public const string ErrorDifferentHardware = "DifferentHardware";
		public const string ErrorTooManyConnectionsFromDifferentComputers = "TooManyConnectionsFromDifferentComputers";
		public const string ErrorTooManyConnectionsFromSameComputer = "TooManyConnectionsFromSameComputer";
		public const string ErrorLicenseIssue = "LicenseIssue";
		public const string ErrorInvalidLicense = "InvalidLicense";
		public const string ErrorTrialExpired = "TrialExpired";
		public const string SessionUnauthenticated = "SessionUnauthenticated";
		public const string SessionUnauthenticatedReconnect = "SessionUnauthenticatedReconnect";
		public const string ErrorUnattendedComputerNotRegistered = "UnattendedComputerNotRegistered";
		public const string ErrorUnattendedIdAlreadyRegistered = "UnattendedIdAlreadyRegistered";
		public const string ErrorSharerIsNotConnected = "SharerIsNotConnected";
		public const string ErrorIncorrectPassphrase = "IncorrectPassphrase";
		public const string ErrorCheckIfServiceIsRunning = "CheckIfServiceIsRunning";
		public const string ErrorCannotCreateANewSessionAsTheselimitationsAreReached = "CannotCreateANewSessionAsTheLimitationsAreReached";
		public const string ErrorUsernameAlreadyUsed = "UsernameAlreadyUsed";
		public const string ErrorUnauthorizedViewer = "UnauthorizedViewer";
		public const string ErrorTwoFAOTPExpired = "TwoFAOTPExpired";
		public const string ErrorCannotCaptureSession = "CannotCaptureSession";
		public const string ErrorCannotCaptureSessionDetails = "CannotCaptureSessionDetails";
		public const string ErrorEnsureAccessibilityToken = "EnsureAccessibilityToken";
		public const string ErrorInvalidCredentials = "InvalidCredentials";
		public const string ErrorUserIsNotAnAdmin = "UserIsNotAnAdmin";
		public const string ErrorChangeRefused = "ChangeRefused";
		public const string ErrorChangeRefusedBySubscription = "ChangeRefusedBySubscription";
		public const string SubscriptionDetachmentRequiresAdminPromotion = "SubscriptionDetachmentRequiresAdminPromotion";
		public const string SubscriptionDetachmentDisablesSubscription = "SubscriptionDetachmentDisablesSubscription";
		public const string SubscriptionDetachmentHelp = "SubscriptionDetachmentHelp";
		public const string SubscriptionDetachmentConfirm = "SubscriptionDetachmentConfirm";
		public const string ChatMessageHasBeenEdited = "ChatMessageHasBeenDeleted";
		public const string ChatMessageHasBeenModified = "ChatMessageHasBeenModified";

		// keywords: placeholders in the texts (the service keywords are also the keys of their texts)
		public const string KeywordProductName = "%ProductName%";
		public const string KeywordMessageId = "%MessageId%";
		public const string KeywordSubscriptionKey = "%SubscriptionKey%";
		public const string KeywordServiceNameHostname = "%HostnameService%";
		public const string KeywordServiceNameSystemHelper = "%SystemHelperService%";

		// chat protocol: a chat message from this user name carries "<message id><command>" as its text
		public const string ChatMessageHasBeenEditedCommand = "#ChatMessageCommand#";
		public const string ChatMessageHasBeenDeletedCommand = "#Deleted";
		public const string ChatMessageHasNewTextCommand = "#NewText";
	}
}

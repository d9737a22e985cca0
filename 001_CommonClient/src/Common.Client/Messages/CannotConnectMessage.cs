using Common.Client.Models;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class CannotConnectMessage : Message
    {
        public override MessageType Type => MessageType.CannotConnect;
        public CannotConnectReason Reason { get; private set; }

        public string GetText()
        {
            string text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorUnexpectedError);
            switch (Reason)
            {
                case CannotConnectReason.SharerAlreadyExist:
                    text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorSharerAlreadyHasBeenSetup);
                    break;
                case CannotConnectReason.TooManyConnectionFromDifferentAgent:
                    text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorHavingTooManyConnections)
                        + Environment.NewLine
                        + TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorDifferentHardware);
                    break;
                case CannotConnectReason.TooManyConnectionFromDifferentComputerName:
                    text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorTooManyConnectionsFromDifferentComputers)
                        + Environment.NewLine
                        + TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorLicenseIssue);
                    break;
                case CannotConnectReason.TooManyConnectionFromSameComputerName:
                    text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorTooManyConnectionsFromSameComputer)
                        + Environment.NewLine
                        + TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorLicenseIssue);
                    break;
                case CannotConnectReason.InvalidLicense:
                    text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorInvalidLicense);
                    break;
                case CannotConnectReason.TrialExpired:
                    text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorTrialExpired).Replace(TextId.KeywordProductName, ProductInfo.Name);
                    break;
                case CannotConnectReason.UnauthenticatedSession:
                    text = TextManager.Get(TextId.TitleGlobalInformation, TextId.SessionUnauthenticated)
                        + Environment.NewLine
                        + TextManager.Get(TextId.TitleGlobalInformation, TextId.SessionUnauthenticatedReconnect);
                    break;
                case CannotConnectReason.UnattendedComputerNotRegistered:
                    text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorUnattendedComputerNotRegistered);
                    break;
                case CannotConnectReason.UnattendedIdAlreadyExist:
                    text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorUnattendedIdAlreadyRegistered);
                    break;
                case CannotConnectReason.SharerIsNotConnected:
                    text = TextManager.Get(TextId.ErrorIsNotSharing, TextId.ErrorSharerIsNotConnected);
                    break;
                case CannotConnectReason.FailedToStartSharer:
                    text = TextManager.Get(TextId.ErrorCannotStartService, TextId.KeywordServiceNameHostname);
                    break;
                case CannotConnectReason.FailedToStartSystemHelper:
                    text = TextManager.Get(TextId.ErrorCannotStartService, TextId.KeywordServiceNameSystemHelper);
                    break;
                case CannotConnectReason.InvalidPassword:
                    text = TextManager.Get(TextId.ErrorIsNotSharing, TextId.ErrorIncorrectPassphrase);
                    break;
                case CannotConnectReason.UnattendedServiceNotStarted:
                    text = TextManager.Get(TextId.ErrorIsNotSharing, TextId.ErrorCheckIfServiceIsRunning);
                    break;
                case CannotConnectReason.TooManyConnectionFromSameAgent:
                    text = TextManager.Get(TextId.ErrorIsNotSharing, TextId.ErrorCannotCreateANewSessionAsTheselimitationsAreReached)
                        + Environment.NewLine
                        + TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorDifferentHardware);
                    break;
                case CannotConnectReason.UsernameAlreadyUsed:
                    text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorUsernameAlreadyUsed);
                    break;
                case CannotConnectReason.UnAuthorizedViewer:
                    text = TextManager.Get(TextId.ErrorIsNotSharing, TextId.ErrorUnauthorizedViewer);
                    break;
                case CannotConnectReason.TwoFAConnectExpired:
                    text = TextManager.Get(TextId.ErrorIsNotSharing, TextId.ErrorTwoFAOTPExpired);
                    break;
            }

            return text;
        }

        public CannotConnectMessage(CannotConnectReason reason)
        {
            Reason = reason;
        }
        public override byte[] ToArray()
        {
            var msgLength = 1 + 1 + 4 + 1;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.CannotConnect;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            data[6] = (byte)Reason;

            return data;
        }
        public static Message FromArray(byte[] data)
        {
            return new CannotConnectMessage((CannotConnectReason)data[6]);
        }
    }
}

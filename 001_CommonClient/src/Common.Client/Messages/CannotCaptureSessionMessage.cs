using Common.Client.Models;
using System;
using System.Text;

namespace Common.Client.Messages
{
    public class CannotCaptureSessionMessage : Message
    {
        public override MessageType Type => MessageType.CannotCaptureSession;

        public string GetText()
        {
            var text = TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorCannotCaptureSession);

            text += Environment.NewLine + TextManager.Get(TextId.TitleGlobalInformation, TextId.ErrorCannotCaptureSessionDetails);
            text += Environment.NewLine + Environment.NewLine + TextManager.Get(TextId.ErrorIsNotSharing, TextId.ErrorEnsureAccessibilityToken);

            return text;
        }

        public CannotCaptureSessionMessage()
        {
        }

        public override byte[] ToArray()
        {
            var msgLength = 1 + 1 + 4;
            var data = new byte[msgLength];

            data[1] = (byte)MessageType.CannotCaptureSession;

            /* Message length */
            Buffer.BlockCopy(BitConverter.GetBytes(msgLength), 0, data, 2, 4);

            return data;
        }

        public static Message FromArray(byte[] data)
        {
            return new CannotCaptureSessionMessage();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Threading;
using Common.Client.Messages;
using Common.Client.Networking.Messaging;
using Common.Models;

namespace Common.Client
{
	/// <summary>
	/// A message of a session: TYPE at byte 1, total LENGTH at bytes 2..5, then the message's own fields.
	/// </summary>
	public abstract class Message
	{
		public const int HeaderLength = 6;

		private static readonly Dictionary<MessageType, Func<byte[], Message>> parsers = new Dictionary<MessageType, Func<byte[], Message>>
		{
			{ MessageType.SharerConnection, SharerConnection.DeserializeMessage },
			{ MessageType.ScreenFrame, ScreenFrame.DeserializeMessage },
			{ MessageType.ScreenFrameRequest, ScreenFrameRequest.DeserializeMessage },
			{ MessageType.UploadCommand, TransferFilePacket.FromArray },
			{ MessageType.UploadFile, TransferFilePacketResponse.FromArray },
			{ MessageType.Chat, ChatMessage.FromArray },
			{ MessageType.CannotConnect, CannotConnectMessage.FromArray },
			{ MessageType.ChangeMonitor, ChangeMonitorMessage.FromArray },
			{ MessageType.SendCommand, SendCommand.DeserializeMessage },
			{ MessageType.CannotCaptureSession, CannotCaptureSessionMessage.FromArray },
			{ MessageType.RerunAsAdmin, RerunAsAdmin.DeserializeMessage },
			{ MessageType.Fragment, MessageFragment.FromArray },
			{ MessageType.Encrypted, EncryptedMessage.FromArray },
			{ MessageType.ForceNextKeyFrameMessage, ForceNextKeyFrameMessage.FromArray },
			{ MessageType.ChatTranslationStatusChanged, ChatTranslationStatusMessage.FromArray },
			{ MessageType.CustomizationId, CustomizationIdMessage.FromArray },
			{ MessageType.CustomizationInfo, CustomizationInfoMessage.FromArray },
			{ MessageType.ClipboardFragment, ClipboardFragment.FromArray },
			{ MessageType.AskForClipboard, AskForClipboard.FromArray },
			{ MessageType.CancelClipboardRequest, CancelClipboardRequest.FromArray },
			{ MessageType.CurrentSharedMonitor, CurrentSharedMonitor.FromArray },
			{ MessageType.ChatTyping, ChatTypingMessage.FromArray },
			{ MessageType.P2PAck, ConnectionResponseMessage.FromArray },
			{ MessageType.P2PKeepAlive, ConnectionRequestMessage.FromArray },
			{ MessageType.P2PHolePunch, HolePunchingQueryMessage.FromArray },
			{ MessageType.P2PWillDisconnect, Goodbye.FromArray },
			{ MessageType.P2PFragmentRequest, MessageQueryMessage.FromArray },
			{ MessageType.SessionSelector, SessionSelector.DeserializeMessage },
		};

		private static long lastMessageId = Random.Shared.NextInt64(long.MaxValue / 2);

		public abstract MessageType Type { get; }

		/// <summary>The message's bytes; a message overrides either this or <see cref="Serialize"/>.</summary>
		public virtual byte[] ToArray()
		{
			return Serialize();
		}

		/// <summary>The message's bytes; a message overrides either this or <see cref="ToArray"/>.</summary>
		public virtual byte[] Serialize()
		{
			return ToArray();
		}

		public byte[] GetBytes()
		{
			return ToArray();
		}

		public static bool TryParse(byte[] data, out Message message)
		{
			message = null;
			if (data == null || data.Length < HeaderLength)
				return false;
			int length = BitConverter.ToInt32(data, 2);
			if (length < HeaderLength || length > data.Length)
				return false;
			if (!parsers.TryGetValue((MessageType)data[1], out var parse))
				return false;
			try
			{
				message = parse(data);
			}
			catch (Exception)
			{
				message = null;
			}
			return message != null;
		}

		/// <summary>Cuts the message's bytes into fragments that each fit one datagram.</summary>
		public List<MessageFragment> SplitIntoFragments()
		{
			byte[] data = GetBytes();
			long messageId = Interlocked.Increment(ref lastMessageId);
			int count = Math.Max(1, (data.Length + MessageFragment.MaxPayloadLength - 1) / MessageFragment.MaxPayloadLength);
			var fragments = new List<MessageFragment>(count);
			for (int index = 0; index < count; index++)
			{
				int offset = index * MessageFragment.MaxPayloadLength;
				var payload = new byte[Math.Min(MessageFragment.MaxPayloadLength, data.Length - offset)];
				Buffer.BlockCopy(data, offset, payload, 0, payload.Length);
				fragments.Add(new MessageFragment(messageId, index, count, payload));
			}
			return fragments;
		}
	}
}

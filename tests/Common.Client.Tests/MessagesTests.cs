using Common.Client;
using Common.Client.Messages;
using Common.Client.Networking.Messaging;
using Common.Models;
using Common.Models.Command;
using Newtonsoft.Json;
using Xunit;

namespace Common.Client.Tests;

public class MessagesTests
{
    private static readonly DateTime SentTime = new DateTime(2026, 12, 10, 13, 37, 0, DateTimeKind.Utc);
    private static readonly string LongText = string.Concat(Enumerable.Repeat("Grüße, 世界! ", 3000));
    private static readonly Guid Id1 = Guid.NewGuid(), Id2 = Guid.NewGuid(), Id3 = Guid.NewGuid();

    private static readonly List<Session> Sessions = new()
    {
        new Session(0, "admin", "HOME", 0, "Console", "pc-1", TimeSpan.FromMinutes(5)),
        new Session(2, "bob", "HOME", 4, "RDP-Tcp#0", "pc-2", TimeSpan.FromHours(1), true),
    };

    public static TheoryData<string, Message> AllMessages => new()
    {
        { "chat", new ChatMessage("Алиса", LongText, Id1, SentTime) },
        { "sharer connection", new SharerConnection("room-42", "Bob Ünïcode", 7, true, "bob", "fp-123", 3, "French", Id2) },
        { "typing", new ChatTypingMessage("Bob") },
        { "translation status", new ChatTranslationStatusMessage(true) },
        { "ask clipboard", new AskForClipboard(Id1, Id2, Id3) },
        { "cancel clipboard", new CancelClipboardRequest(Id1) },
        { "clipboard fragment", new ClipboardFragment(Id2, 3, Models.ClipboardContentType.Image, 1000, 2, 4, 5, new byte[] { 1, 2, 3, 4, 5 }) { RequestId = Id1 } },
        { "change monitor", new ChangeMonitorMessage(2) },
        { "current monitor", new CurrentSharedMonitor(3, 1) },
        { "customization id", new CustomizationIdMessage(Id3, CustomizationIdMessageRole.Sharer) },
        { "customization info", new CustomizationInfoMessage("{\"name\":\"Acme ©\"}") },
        { "force key frame", new ForceNextKeyFrameMessage() },
        { "cannot connect", new CannotConnectMessage(CannotConnectReason.TrialExpired) },
        { "cannot capture", new CannotCaptureSessionMessage() },
        { "rerun as admin", new RerunAsAdmin("root", "pässwörd", Id1, true, RerunAsAdmin.Statuses.InvalidCredentials) },
        { "screen frame", new ScreenFrame(4, 12, true, 10, new DateTime(2026, 1, 2, 3, 4, 5), new byte[] { 9, 8, 7, 6 }, false) },
        { "screen frame request", new ScreenFrameRequest(long.MaxValue - 1) },
        { "send command", new SendCommand(CommandName.CtrlAltDel) },
        { "send command with key", new SendCommand(CommandName.Win, WindowsKeys.Tab, "a") },
        { "send command with a key of two bytes", new SendCommand(CommandName.Win, WindowsKeys.Tab, "é") },
        { "send command with an empty key", new SendCommand(CommandName.Win, WindowsKeys.Tab, "") },
        { "session selector request", new SessionSelector(SessionSelector.SessionSelectorEvent.Request, Id1) },
        { "session selector response", new SessionSelector(SessionSelector.SessionSelectorEvent.Response, Sessions, Id2) },
        { "file command", new TransferFilePacket(UploadAction.Send, 123456, 70000, "report é.pdf") },
        { "file part", new FilePartResponse(123456, 2, new byte[] { 1, 2, 3 }, 3) },
        { "fragment", new MessageFragment(99L << 20, 3, 5, new byte[] { 4, 5, 6 }) },
        { "encrypted", new EncryptedMessage(new ChangeMonitorMessage(1)) },
        { "hole punching query", new HolePunchingQueryMessage() },
        { "connection request", new ConnectionRequestMessage() },
        { "connection response", new ConnectionResponseMessage(CryptoHelper.ComputeHash(new byte[] { 1, 2 })) },
        { "goodbye", new Goodbye() },
        { "fragment query", new MessageQueryMessage(-123456) },
    };

    [Theory]
    [MemberData(nameof(AllMessages))]
    public void EveryMessageComesBackThroughTryParseWithEveryField(string name, Message message)
    {
        byte[] bytes = message.GetBytes();

        Assert.True(Message.TryParse(bytes, out Message parsed), name);
        Assert.Equal(message.GetType(), parsed.GetType());
        Assert.Equal(message.Type, parsed.Type);
        Assert.Equal((byte)message.Type, bytes[1]);
        Assert.Equal(bytes.Length, BitConverter.ToInt32(bytes, 2));
        Assert.Equal(Fields(message), Fields(parsed));
        Assert.Equal(bytes, parsed.GetBytes());
    }

    [Fact]
    public void EncryptedMessageDecryptsWithTheSendersKeyOnly()
    {
        var chat = new ChatMessage("Bob", "secret", Id1, SentTime);
        Assert.True(Message.TryParse(new EncryptedMessage(chat).GetBytes(), out Message parsed));
        var encrypted = Assert.IsType<EncryptedMessage>(parsed);

        Assert.True(encrypted.TryDecrypt(CryptoHelper.Instance.GetPublicKey(), out Message decrypted));
        Assert.Equal(Fields(chat), Fields(decrypted));
        Assert.False(encrypted.TryDecrypt("another key of another peer", out _));
    }

    [Fact]
    public void SharerConnectionGivesItsLengthAndReadsAnOlderSendersMessage()
    {
        byte[] bytes = new SharerConnection("room-42", "Bob", 7, false, "bob", "fp-123", 3, "French").GetBytes();
        Assert.Equal(bytes.Length, SharerConnection.GetMessageLength(bytes));

        // an older sender's message ends right after the user id
        byte[] older = bytes[..(bytes.Length - 2 - "French".Length - 16)];
        Buffer.BlockCopy(BitConverter.GetBytes(older.Length), 0, older, 2, 4);
        Assert.True(Message.TryParse(older, out Message parsed));
        var sharer = Assert.IsType<SharerConnection>(parsed);
        Assert.Equal((7, SharerConnection.DefaultEnglishLanguageName), (sharer.UserId, sharer.EnglishLanguageNameUsed));
    }

    [Fact]
    public void FragmentsOfAMessageHoldItsBytesInOrder()
    {
        var chat = new ChatMessage("Bob", LongText, Id1, SentTime);
        var fragments = chat.SplitIntoFragments();

        Assert.True(fragments.Count > 1);
        Assert.All(fragments, f => Assert.Equal(fragments.Count, f.Count));
        Assert.Equal(Enumerable.Range(0, fragments.Count), fragments.Select(f => f.Index));
        Assert.Single(fragments.Select(f => f.MessageId).Distinct());
        Assert.Equal(fragments.Count, fragments.Select(f => f.GetHashCode()).Distinct().Count());
        Assert.Equal(chat.GetBytes(), fragments.SelectMany(f => f.Payload).ToArray());
        Assert.NotEqual(fragments[0].MessageId, chat.SplitIntoFragments()[0].MessageId);
    }

    [Theory]
    [InlineData(new byte[0])]
    [InlineData(new byte[] { 0, 8, 6, 0, 0 })]
    [InlineData(new byte[] { 0, 200, 6, 0, 0, 0 })]
    [InlineData(new byte[] { 0, 2, 6, 0, 0, 0 })]
    [InlineData(new byte[] { 0, 8, 40, 0, 0, 0, 0, 1 })]
    [InlineData(new byte[] { 0, 8, 12, 0, 0, 0, 0, 50, 0, 50, 1, 2 })]
    public void TryParseRefusesShortUnknownAndBrokenData(byte[] data)
    {
        Assert.False(Message.TryParse(data, out Message message));
        Assert.Null(message);
        Assert.False(Message.TryParse(null, out _));
    }

    private static string Fields(object message) => JsonConvert.SerializeObject(message,
        new JsonSerializerSettings { Error = (_, e) => e.ErrorContext.Handled = true });
}

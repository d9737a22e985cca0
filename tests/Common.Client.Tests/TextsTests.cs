using Common.Client.Messages;
using SupremoCS.Common;
using Xunit;

namespace Common.Client.Tests;

// The texts of the messages, from the English texts file that ships inside Common.Client, and the chat history.
public class TextsTests
{
    // An English sentence (or several): starts with a capital, ends with a stop, no id or unreplaced %Keyword% left.
    private static void AssertEnglish(string text)
    {
        Assert.Matches(@"^[A-Z][A-Za-z0-9 ,.:'()\-\r\n]* [A-Za-z0-9 ,.:'()\-\r\n]*[.?]$", text);
    }

    public static TheoryData<CannotConnectReason> Reasons => new(Enum.GetValues<CannotConnectReason>());

    [Theory]
    [MemberData(nameof(Reasons))]
    public void CannotConnectMessage_GivesAnEnglishTextForEachReason(CannotConnectReason reason)
    {
        Assert.True(Message.TryParse(new CannotConnectMessage(reason).GetBytes(), out Message message));

        AssertEnglish(((CannotConnectMessage)message).GetText());
    }

    [Fact]
    public void CannotConnectMessage_TrialExpiredNamesTheProduct()
    {
        string text = new CannotConnectMessage(CannotConnectReason.TrialExpired).GetText();

        Assert.Contains(ProductInfo.Name, text);
        Assert.DoesNotContain(TextId.KeywordProductName, text);
    }

    [Fact]
    public void CannotCaptureSessionMessage_GivesTheReasonAndWhatToCheck()
    {
        string[] lines = new CannotCaptureSessionMessage().GetText().Split(Environment.NewLine);

        Assert.Equal(4, lines.Length);
        AssertEnglish(lines[0]);
        AssertEnglish(lines[1]);
        Assert.Empty(lines[2]);
        AssertEnglish(lines[3]);
    }

    [Theory]
    [InlineData(RerunAsAdmin.Statuses.InvalidCredentials, "password")]
    [InlineData(RerunAsAdmin.Statuses.SharerIsNotConnected, "connected")]
    [InlineData(RerunAsAdmin.Statuses.UserIsNotAnAdmin, "administrator")]
    [InlineData(RerunAsAdmin.Statuses.Pending, null)]
    public void RerunAsAdmin_InformsOfEachFailure(RerunAsAdmin.Statuses status, string word)
    {
        string text = new RerunAsAdmin("admin", "secret", Guid.NewGuid(), false, status).GetInformativeMessage();

        if (word == null)
        {
            Assert.Empty(text);
            return;
        }

        AssertEnglish(text);
        Assert.Contains(word, text);
    }

    [Theory]
    [InlineData(TextId.ChatMessageHasBeenDeletedCommand, "deleted")]
    [InlineData(TextId.ChatMessageHasNewTextCommand, "edited")]
    public void ChatMessage_TurnsAnEditCommandIntoAnInformationText(string command, string word)
    {
        Guid id = Guid.NewGuid();
        var sent = new ChatMessage(TextId.ChatMessageHasBeenEditedCommand, id + command);

        Assert.True(Message.TryParse(sent.GetBytes(), out Message message));

        var chat = (ChatMessage)message;
        Assert.Equal("Information", chat.Username);
        Assert.Contains(id.ToString(), chat.Text);
        Assert.Contains(word, chat.Text);
        Assert.DoesNotContain(TextId.KeywordMessageId, chat.Text);
    }

    [Theory]
    [InlineData("Bob", "hello" + TextId.ChatMessageHasBeenDeletedCommand)]
    [InlineData(TextId.ChatMessageHasBeenEditedCommand, TextId.ChatMessageHasBeenDeletedCommand)]
    [InlineData(TextId.ChatMessageHasBeenEditedCommand, "no command")]
    public void ChatMessage_LeavesOtherTextsAlone(string username, string text)
    {
        Assert.True(Message.TryParse(new ChatMessage(username, text).GetBytes(), out Message message));

        Assert.Equal(username, ((ChatMessage)message).Username);
        Assert.Equal(text, ((ChatMessage)message).Text);
    }

    [Fact]
    public void ChatHistory_KeepsEachMessageAndEachTranslationOnce()
    {
        var logged = new List<string>();
        var history = new ChatHistory(logged.Add);
        var chat = new ChatMessage("Bob", "hello");
        Assert.True(Message.TryParse(chat.GetBytes(), out Message copy));

        Assert.True(history.Add(chat, false));
        Assert.False(history.Add((ChatMessage)copy, true));
        Assert.True(history.AddTranslation(new TranslatedChatText { Id = chat.Id, Text = "ciao", EnglishLanguageName = "Italian" }));
        Assert.False(history.AddTranslation(new TranslatedChatText { Id = chat.Id, Text = "salve", EnglishLanguageName = "Italian" }));
        Assert.Equal("ciao", history.Entries[chat.Id].TranslatedText["Italian"]);

        Guid unknown = Guid.NewGuid();
        Assert.False(history.AddTranslation(new TranslatedChatText { Id = unknown, Text = "hola", EnglishLanguageName = "Spanish" }));
        Assert.Contains(unknown.ToString(), Assert.Single(logged));

        Guid before = history.HistoryId;
        history.Clear();
        Assert.Empty(history.Entries);
        Assert.NotEqual(before, history.HistoryId);
    }
}

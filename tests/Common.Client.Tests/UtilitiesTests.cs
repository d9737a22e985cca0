using System.IO.Pipes;
using System.Text;
using Common.Client.Function;
using Common.Client.Messages;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Xunit;
using static Common.Client.Messages.SessionSelector;

namespace Common.Client.Tests;

// Small utilities, service URIs, analytics relay fields and the session list.
public class UtilitiesTests
{
    [Theory]
    [InlineData("jane.doe@example.com", true)]
    [InlineData("", false)]
    [InlineData("no-at-sign.example.com", false)]
    [InlineData("Jane <jane@example.com>", false)]
    [InlineData("jane.@example.com", false)]
    [InlineData("\"jane\"@example.com", false)]
    [InlineData("jane@example.com.", false)]
    [InlineData("jane..doe@example.com", false)]
    public void EmailValidator_AcceptsPlainAddressesOnly(string email, bool valid)
    {
        Assert.Equal(valid, EmailValidator.IsValid(email));
    }

    [Theory]
    [InlineData(new byte[] { 1, 2, 3, 4, 5 }, new byte[] { 3, 4 }, 0, true, 2)]
    [InlineData(new byte[] { 1, 2, 3 }, new byte[] { 2, 4 }, 0, false, -1)]
    [InlineData(new byte[] { 1, 2 }, new byte[] { 1, 2, 3 }, 0, false, -1)]
    public void ByteArrayExtensions_TryIndexOf(byte[] buffer, byte[] pattern, int start, bool found, int index)
    {
        Assert.Equal(found, buffer.TryIndexOf(pattern, start, out int at));
        Assert.Equal(index, at);
    }

    [Fact]
    public void PipeStreamExtensions_CarryLinesFromWriterToReader()
    {
        using var server = new AnonymousPipeServerStream(PipeDirection.Out);
        using var client = new AnonymousPipeClientStream(PipeDirection.In, server.ClientSafePipeHandle);

        using (StreamWriter writer = server.CreateWriter())
        {
            writer.WriteLine("Grüße, 世界");
            writer.WriteLine("second line");
        }

        using StreamReader reader = client.CreateReader();
        Assert.Equal("Grüße, 世界", reader.ReadLine());
        Assert.Equal("second line", reader.ReadLine());
        Assert.Equal(Encoding.Unicode, reader.CurrentEncoding);
    }

    [Fact]
    public void LogExtensions_WriteLogsAtTheLevelGivenWhenItIsEnabled()
    {
        var repository = LogManager.CreateRepository("UtilitiesTests-" + Guid.NewGuid());
        var appender = new MemoryAppender();
        BasicConfigurator.Configure(repository, appender);
        repository.Threshold = Level.Info;
        ILog log = LogManager.GetLogger(repository.Name, "utilities");
        var failure = new InvalidOperationException("boom");

        log.Write("warned", failure, Level.Warn);
        log.Write("noted", Level.Info);
        log.Write("debugged");

        LoggingEvent[] events = appender.GetEvents();
        Assert.Equal(new[] { Level.Warn, Level.Info }, events.Select(e => e.Level));
        Assert.Equal(new[] { "warned", "noted" }, events.Select(e => e.RenderedMessage));
        Assert.Same(failure, events[0].ExceptionObject);
    }

    [Theory]
    [InlineData("supremo://relay.supremo.example/viewer/123/secret", true)]
    [InlineData("SUPREMO://relay.supremo.example/sharer/123", true)]
    [InlineData("https://relay.supremo.example/viewer/123/secret", false)]
    [InlineData("not a uri", false)]
    [InlineData("", false)]
    public void ServiceUri_TryParseAcceptsTheProductSchemeOnly(string value, bool valid)
    {
        Assert.Equal(valid, SupremoCS.Common.ServiceUri.TryParse(value, out Uri uri));
        Assert.Equal(valid, uri?.Scheme == "supremo");
    }

    [Theory]
    [InlineData("R:relay1.example", "relay1.example", "R")]
    [InlineData("s:relay2.example", "relay2.example", "s")]
    [InlineData("relay3.example", "relay3.example", "relay3.example")]
    [InlineData(null, null, null)]
    public void AnalyticInfo_SplitsTheRelayPrefix(string relay, string address, string ab)
    {
        var info = new AnalyticInfo { relay = relay };

        Assert.Equal(address, info.relay_address);
        Assert.Equal(ab, info.relay_ab);
    }

    [Theory]
    [InlineData(1, "Console", 0, false, true, true)]
    [InlineData(2, "RDP-Tcp#0", 0, true, false, true)]
    [InlineData(3, "RDP-Tcp#1", 4, true, false, false)]
    [InlineData(0, "Services", 4, false, false, false)]
    public void Session_KindAndState(int id, string station, int state, bool rdp, bool console, bool active)
    {
        var session = new Session(id, "user", "DOMAIN", state, station, "pc", TimeSpan.Zero);

        Assert.Equal(rdp, session.IsRDP);
        Assert.Equal(console, session.IsConsole);
        Assert.Equal(active, session.IsActive);
    }

    [Fact]
    public void SessionSelector_SelectsASessionById()
    {
        var sessions = new List<Session>
        {
            new Session(1, "admin", "HOME", 0, "Console", "pc-1", TimeSpan.Zero),
            new Session(2, "bob", "HOME", 0, "RDP-Tcp#0", "pc-2", TimeSpan.Zero),
        };
        var selector = new SessionSelector(SessionSelectorEvent.Response, sessions);
        Assert.Equal(-1, selector.SelectedSessionId);
        Assert.Null(selector.SelectedSession);

        selector.SelectedSessionId = 7;
        Assert.Equal(-1, selector.SelectedSessionId);

        selector.SelectedSessionId = 2;
        Assert.Equal(2, selector.SelectedSessionId);
        Assert.Same(sessions[1], selector.SelectedSession);
    }

    [Fact]
    public void SessionSelector_ConstructorsRefuseAWrongEvent()
    {
        var session = new Session(1, "admin", "HOME", 0, "Console", "pc-1", TimeSpan.Zero);

        Assert.Throws<ArgumentException>(() => new SessionSelector(SessionSelectorEvent.Response));
        Assert.Throws<ArgumentException>(() => new SessionSelector(SessionSelectorEvent.Request, session));
        Assert.Throws<ArgumentException>(() => new SessionSelector(SessionSelectorEvent.Request, new List<Session> { session }));
        Assert.Equal(SessionSelectorEvent.Connect, new SessionSelector(SessionSelectorEvent.Connect, session).Event);
    }
}

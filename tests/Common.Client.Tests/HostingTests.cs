using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Client.Networking;
using Common.Client;
using Common.Client.Messages;
using Common.Client.Networking.Messaging;
using Xunit;

namespace Common.Client.Tests;

public class HostingTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(8);

    /// <summary>A Hosting with what it hands to its caller.</summary>
    private sealed class Side : IDisposable
    {
        public readonly BlockingCollection<Message> Received = new();
        public readonly BlockingCollection<DirectConnectionChangeEvent> Events = new();
        public readonly Hosting Hosting;
        public readonly PeerInfo Info;

        public Side(bool eventHandlerFailsOnce = false)
        {
            Hosting = new Hosting(_ => { }, Received.Add, change =>
            {
                Events.Add(change);
                if (eventHandlerFailsOnce && !(eventHandlerFailsOnce = false))
                    throw new InvalidOperationException("the caller's handler failed");
            });
            Assert.True(Hosting.IsConnectionReady);
            Info = Hosting.MyPeerInfo;
            Info.ClientId = Guid.NewGuid(); // the id the relay would assign
        }

        public DirectConnectionChangeEvent NextEvent()
        {
            Assert.True(Events.TryTake(out var change, Timeout), "no connection event");
            return change;
        }

        public void Dispose() => Hosting.Dispose();
    }

    [Fact]
    public void TwoPeersConnectCarryAFragmentedMessageAndSayGoodbye()
    {
        using var alice = new Side();
        using var bob = new Side();
        Assert.Equal(IPAddress.None, alice.Info.PublicIpAddress);
        Assert.NotEqual(IPAddress.None, alice.Info.LocalIpAddress);

        alice.Hosting.RespondToConnectionRequest(bob.Info);
        bob.Hosting.RespondToConnectionRequest(alice.Info);

        var aliceSees = alice.NextEvent();
        var bobSees = bob.NextEvent();
        Assert.Equal(DirectConnectionStatus.Connected, aliceSees.ConnectionStatus);
        Assert.Equal(bob.Info.ClientId, aliceSees.PeerInfo.ClientId);
        Assert.Equal(DirectConnectionStatus.Connected, bobSees.ConnectionStatus);
        Assert.True(alice.Hosting.AreClientsConnected && bob.Hosting.AreClientsConnected);

        var chat = new ChatMessage("Alice", string.Concat(Enumerable.Repeat("Hello Bob, ça va ? ", 500)));
        Assert.True(chat.SplitIntoFragments().Count > 3);
        Assert.True(alice.Hosting.SendMessage(chat));

        Assert.True(bob.Received.TryTake(out Message received, Timeout), "no message");
        var arrived = Assert.IsType<ChatMessage>(received);
        Assert.Equal((chat.Username, chat.Text, chat.Id, chat.SentTime), (arrived.Username, arrived.Text, arrived.Id, arrived.SentTime));
        Assert.True(bob.Hosting.IsReceivingRecomposedMessages);

        alice.Hosting.Dispose();
        var goodbye = bob.NextEvent();
        Assert.Equal(DirectConnectionStatus.Aborted, goodbye.ConnectionStatus);
        Assert.Equal(DirectConnectionStatusChangeReason.ValidRequest, goodbye.Reason);
        Assert.Equal(alice.Info.ClientId, goodbye.PeerInfo.ClientId);
        Assert.False(bob.Hosting.SendMessage(chat));
    }

    private static void Connect(Side alice, Side bob)
    {
        alice.Hosting.RespondToConnectionRequest(bob.Info);
        bob.Hosting.RespondToConnectionRequest(alice.Info);
        Assert.Equal(DirectConnectionStatus.Connected, alice.NextEvent().ConnectionStatus);
        Assert.Equal(DirectConnectionStatus.Connected, bob.NextEvent().ConnectionStatus);
    }

    private static object Field(Hosting hosting, string name)
        => typeof(Hosting).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hosting);

    [Fact]
    public void PacketsAreStillHandledAfterTheHandlingOfOneFails()
    {
        using var alice = new Side(eventHandlerFailsOnce: true);
        using var bob = new Side();
        Connect(alice, bob);

        Assert.True(bob.Hosting.SendMessage(new ChatMessage("Bob", "still there?")));
        Assert.True(alice.Received.TryTake(out Message received, Timeout), "no message");
        Assert.Equal("still there?", Assert.IsType<ChatMessage>(received).Text);
    }

    [Fact]
    public void AMissingFragmentIsSentAgainWhenTwoCachedFragmentsShareItsHashCode()
    {
        using var alice = new Side();
        using var bob = new Side();
        Connect(alice, bob);
        var chat = new ChatMessage("Alice", "sent again");
        var fragment = chat.SplitIntoFragments().Single();
        var sameHashCode = new MessageFragment(fragment.MessageId + (1L << 16), 0, 1, new byte[1]);
        Assert.Equal(fragment.GetHashCode(), sameHashCode.GetHashCode());
        var recentMessages = (ConcurrentQueue<MessageFragment>)Field(alice.Hosting, "_recentMessages");
        recentMessages.Enqueue(fragment);
        recentMessages.Enqueue(sameHashCode);

        // Bob asks Alice for the fragment
        ((UdpClient)Field(bob.Hosting, "_udpClient")).Client.SendTo(new EncryptedMessage(new MessageQueryMessage(fragment.GetHashCode())).GetBytes(),
            new IPEndPoint(alice.Info.LocalIpAddress, alice.Info.LocalPort));

        Assert.True(bob.Received.TryTake(out Message received, Timeout), "no message");
        Assert.Equal(chat.Text, Assert.IsType<ChatMessage>(received).Text);
    }

    [Fact]
    public void APeerThatTimesOutAndReconnectsIsKeptEveryTime()
    {
        var peerTimeout = typeof(Hosting).GetField("_peerTimeout", BindingFlags.NonPublic | BindingFlags.Static);
        object tenSeconds = peerTimeout.GetValue(null);
        peerTimeout.SetValue(null, TimeSpan.FromSeconds(3)); // shorter than the 5 s between keep-alives
        try
        {
            using var alice = new Side();
            using var bob = new Side();
            Connect(alice, bob);

            // as many timeouts as there are reconnection tries
            for (int timeout = 0; timeout < 3; timeout++)
            {
                Assert.Equal(DirectConnectionStatus.Reconnecting, alice.NextEvent().ConnectionStatus);
                Assert.Equal(DirectConnectionStatus.Connected, alice.NextEvent().ConnectionStatus);
            }
        }
        finally
        {
            peerTimeout.SetValue(null, tenSeconds);
        }
    }

    [Theory]
    [InlineData("port 0", DirectConnectionStatusChangeReason.InvalidPort)]
    [InlineData("empty client id", DirectConnectionStatusChangeReason.InvalidClientId)]
    [InlineData("no local address", DirectConnectionStatusChangeReason.InvalidIpAddress)]
    [InlineData("already added", DirectConnectionStatusChangeReason.AlreadyAdded)]
    public void RefusedPeerInfoIsReportedWithItsReason(string fault, DirectConnectionStatusChangeReason reason)
    {
        using var side = new Side();
        var own = side.Info;
        var peer = new PeerInfo(own.PublicIpAddress, own.PublicPort + 1, own.LocalIpAddress, own.LocalPort + 1, own.PublicKey, Guid.NewGuid());
        switch (fault)
        {
            case "port 0": peer.LocalPort = 0; break;
            case "empty client id": peer.ClientId = Guid.Empty; break;
            case "no local address": peer.LocalIpAddress = IPAddress.None; break;
            case "already added": side.Hosting.RespondToConnectionRequest(peer); break;
        }

        side.Hosting.RespondToConnectionRequest(peer);

        var change = side.NextEvent();
        Assert.Equal(DirectConnectionStatus.Aborted, change.ConnectionStatus);
        Assert.Equal(reason, change.Reason);
        Assert.Same(peer, change.PeerInfo);
    }
}

using System.Collections.Concurrent;
using System.Net;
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

        public Side()
        {
            Hosting = new Hosting(_ => { }, Received.Add, Events.Add);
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

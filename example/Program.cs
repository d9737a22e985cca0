// Two direct-connection peers on this machine: they exchange their peer infos (the relay's part in the
// product), connect over UDP, and the first one sends the second a chat message, which is printed.
using System.Collections.Concurrent;
using Client.Networking;
using Common.Client;
using Common.Client.Messages;
using Common.Client.Networking.Messaging;

var connected = new CountdownEvent(2);
var received = new BlockingCollection<ChatMessage>();

Action<DirectConnectionChangeEvent> onChange = change =>
{
    if (change.ConnectionStatus == DirectConnectionStatus.Connected)
        connected.Signal();
};

var alice = new Hosting(_ => { }, _ => { }, onChange);
var bob = new Hosting(_ => { }, message => { if (message is ChatMessage chat) received.Add(chat); }, onChange);

PeerInfo aliceInfo = alice.MyPeerInfo, bobInfo = bob.MyPeerInfo;
aliceInfo.ClientId = Guid.NewGuid(); // the ids the relay would assign
bobInfo.ClientId = Guid.NewGuid();
alice.RespondToConnectionRequest(bobInfo);
bob.RespondToConnectionRequest(aliceInfo);

if (!connected.Wait(TimeSpan.FromSeconds(10)))
{
    Console.WriteLine($"The peers did not connect (local address {aliceInfo.LocalIpAddress}).");
    return 1;
}

alice.SendMessage(new ChatMessage("Alice", "Hello Bob, this message came over the direct connection."));

int exitCode = 1;
if (received.TryTake(out ChatMessage message, TimeSpan.FromSeconds(10)))
{
    Console.WriteLine($"{message.Username}: {message.Text}");
    exitCode = 0;
}
else
{
    Console.WriteLine("No message arrived.");
}

alice.Dispose();
bob.Dispose();
return exitCode;

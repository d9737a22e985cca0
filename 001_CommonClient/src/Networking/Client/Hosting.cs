/*
 * Runs a UDP peer-to-peer link over one socket bound to an OS-chosen port. A listener thread
 * copies each datagram into the _udpPackets queue, and a processing thread drops packets from
 * unknown endpoints, decrypts the rest with the sender's public key and dispatches them by message
 * type. Peers enter _connectedPeers through RespondToConnectionRequest; periodic loops then send
 * hole-punching queries to Connecting peers and connection requests to Connected ones, recording
 * each request's hash in _pendingEncryptionRequest so the ConnectionResponseMessage echoing it
 * marks the peer as alive. A status loop retries or removes peers that stay silent past the
 * timeout, and a cleanup loop drops stale hashes. Outgoing messages are split into fragments,
 * cached for resend, and sent to every connected peer; incoming fragments go to MessageBuffer,
 * which returns complete messages through HandleRecomposedMessage.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Client;
using Common.Client.Networking.Messaging;

namespace Client.Networking
{
    /// <summary>
    /// Owns the socket and all background loops from construction onward; routing addresses are
    /// filled in asynchronously, so members that need them wait on _networkStatusAvailableEvent.
    /// </summary>
    public class Hosting
    {
        public bool IsListening { get; private set; } = false;
        internal int ListenerPort { get; private set; } = 0;
        /// <summary>
        /// Blocks the caller for up to 5 seconds waiting for the network-info load; returns false
        /// if loading has not finished by then or if the listener has stopped.
        /// </summary>
        public bool IsConnectionReady => _networkStatusAvailableEvent.WaitOne(5000) && IsListening;
        /// <summary>
        /// Compares local wall-clock times set by HandleRecomposedMessage; starts false because the
        /// stored time begins at DateTime.MinValue, and turns false again 10 seconds after the last
        /// complete message.
        /// </summary>
        public bool IsReceivingRecomposedMessages => DateTime.Now - _lastRecomposedMessageTime < TimeSpan.FromSeconds(10);
        /// <summary>
        /// True when at least one registered peer is in Connected state.
        /// </summary>
        public bool AreClientsConnected => _connectedPeers.Any(p => PeerStatus.Connected.Equals(p.Value.Status));
        /// <summary>
        /// Counts every registered peer whatever its status, so a peer that is still hole punching
        /// already makes this false.
        /// </summary>
        public bool IsWaitingForPeers => _connectedPeers.Count() == 0;

        public PeerInfo MyPeerInfo
        {
            get
            {
                // WaitOne without a timeout blocks until LoadNetworkInfo has set the event, so the
                // first call may wait for the public IP lookup.
                if (!_networkStatusAvailableEvent.WaitOne())
                    throw new ApplicationException("Networking is not initialized.");
                // Advertises the single bound listener port for both the public and the local
                // endpoint, paired with this node's public key from CryptoHelper.
                return new PeerInfo(_publicIpAddress, ListenerPort, _localIpAddress, ListenerPort, CryptoHelper.Instance.GetPublicKey(), null);
            }
        }

        // UDP and concurrency stuff
        private Action<string> _infoLogginAction;
        /// <summary>
        /// Receives both complete messages rebuilt from fragments and any decrypted message type
        /// that the processing switch does not handle itself.
        /// </summary>
        private Action<Message> _dataReceivedAction;
        /// <summary>
        /// Raised for peer state changes: rejection, reconnect, connection, removal and shutdown.
        /// </summary>
        private Action<DirectConnectionChangeEvent> _directConnectionChangeEventAction;
        private UdpClient _udpClient = null;
        private readonly Thread _receiveCycleThread;
        private Thread _sendConnectionRequestMessageThread;
        private Thread _sendHolePunchingQueryThread;
        private Thread _reconnectToPeerThread;
        private Thread _clearCacheThread;
        private Thread _handleUdpPackagesThread;
        /// <summary>
        /// Collects incoming fragments and calls HandleRecomposedMessage once a message is
        /// complete; it is given this class's cancellation source by reference.
        /// </summary>
        private MessageBuffer _messageBuffer;
        private const int _timeoutPeerIntervalInMs = 1000;
        private const int _timeoutPeerCheckerIntervalInMs = 5000;
        private const int _intervalKeepAliveInMs = 1000;
        /// <summary>
        /// Limit used by SendMessage for _recentMessages, the fragments kept so MessageQueryMessage
        /// requests can be answered.
        /// </summary>
        private const int _recentMessageCacheSize = 4096;
        /// <summary>
        /// Silence longer than this makes CheckPeersStatus count a reconnect attempt.
        /// </summary>
        private static TimeSpan _peerTimeout = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Age after which ClearCachedPendingRequests drops a sent request hash, so any later
        /// response carrying that hash is ignored.
        /// </summary>
        private static TimeSpan _pendingRequestTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Cancelled only by Dispose; every loop checks it, and Task.Delay or Take abort with
        /// OperationCanceledException when it fires.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource = new();
        /// <summary>
        /// Maps the hash of each sent ConnectionRequestMessage or HolePunchingQueryMessage to the
        /// target peer's id and the UTC send time. The peer answers with a
        /// ConnectionResponseMessage carrying that hash, which is how a response is tied back to a
        /// peer.
        /// </summary>
        ConcurrentDictionary<string, KeyValuePair<Guid, DateTime>> _pendingEncryptionRequest = new();
        /// <summary>
        /// Keyed by client id; holds every registered peer whatever its status, not only connected
        /// ones.
        /// </summary>
        ConcurrentDictionary<Guid, Peer> _connectedPeers = new();
        /// <summary>
        /// Hands datagrams from the listener thread to the processing thread; it has no bound and
        /// is first-in first-out because it wraps a ConcurrentQueue.
        /// </summary>
        BlockingCollection<KeyValuePair<IPEndPoint, byte[]>> _udpPackets = new(new ConcurrentQueue<KeyValuePair<IPEndPoint, byte[]>>());
        /// <summary>
        /// Fragments recently sent by SendMessage, oldest first, kept so a peer can ask for one
        /// again by its hash code.
        /// </summary>
        ConcurrentQueue<MessageFragment> _recentMessages = new();
        /// <summary>
        /// All three start as IPAddress.None and are filled in by LoadNetworkInfo; None is treated
        /// throughout as unknown.
        /// </summary>
        IPAddress _publicIpAddress = IPAddress.None;
        IPAddress _localIpAddress = IPAddress.None;
        IPAddress _subnetMask = IPAddress.None;
        /// <summary>
        /// Manual reset: once LoadNetworkInfo sets it, it stays signalled, so every later wait
        /// returns at once.
        /// </summary>
        ManualResetEvent _networkStatusAvailableEvent = new (false);
        DateTime _lastRecomposedMessageTime = DateTime.MinValue;

        /// <summary>
        /// Order matters here. Network-info loading starts first so it can run while the socket is
        /// set up, and the MessageBuffer is created before the threads that feed it. Binding to
        /// port 0 lets the OS pick a free port, which is then read back into ListenerPort. The
        /// worker threads are background threads and do not keep the process alive; the
        /// network-info thread is not one of them.
        /// </summary>
        public Hosting(Action<string> infoLogginAction, Action<Message> dataReceivedAction, Action<DirectConnectionChangeEvent> directConnectionChangeEventAction)
        {
            _infoLogginAction = infoLogginAction;
            _directConnectionChangeEventAction = directConnectionChangeEventAction;
            _dataReceivedAction = dataReceivedAction;
            StartLoadingNetworkInfo();
            _infoLogginAction.Invoke($"P2P networking started at {DateTimeOffset.Now}");

            _messageBuffer = new MessageBuffer(_infoLogginAction, HandleRecomposedMessage, ref _cancellationTokenSource);

            _udpClient = new UdpClient();
            // Exclusive use prevents another socket from binding the same address and port.
            _udpClient.Client.ExclusiveAddressUse = true;
            _udpClient.Client.Bind(new IPEndPoint(IPAddress.Any, 0));
            ListenerPort = ((IPEndPoint)_udpClient.Client.LocalEndPoint).Port;
            IsListening = true;
            _receiveCycleThread = new Thread(StartListening) { IsBackground = true, Name = $"Listener thread" };
            _receiveCycleThread.Start();

            _handleUdpPackagesThread = new Thread(ProcessUdpPackages) { IsBackground = true, Priority = ThreadPriority.AboveNormal, Name = $"UDP packet processing" };
            _handleUdpPackagesThread.Start();

            // Each Run* method is async void: its thread runs only until the first await that does
            // not complete at once, and the loop then continues on thread-pool threads.
            _sendConnectionRequestMessageThread = new Thread(RunConnectionRequestSender) { IsBackground = true, Priority = ThreadPriority.AboveNormal, Name = $"Send connection requests thread" };
            _sendConnectionRequestMessageThread.Start();

            _sendHolePunchingQueryThread = new Thread(RunHolePunchingQuerySender) { IsBackground = true, Priority = ThreadPriority.AboveNormal, Name = $"Send hole punching queries thread" };
            _sendHolePunchingQueryThread.Start();

            _reconnectToPeerThread = new Thread(RunPeerStatusCheck) { IsBackground = true, Name = $"Reconnect to peers thread" };
            _reconnectToPeerThread.Start();

            _clearCacheThread = new Thread(RunCacheCleanup) { IsBackground = true, Name = $"Clear cache" };
            _clearCacheThread.Start();
        }

        /// <summary>
        /// Matches a sender against registered peers. The port must equal the peer's local or
        /// public port, and the address must equal its public or local address, in any pairing. For
        /// example, a peer with local L:5000 and public P:6000 also matches P:5000. Unusable
        /// endpoints (null, None, Any, port 0) match nothing, and the first match in enumeration
        /// order wins.
        /// </summary>
        private bool TryGetPeerByEndpoint(IPEndPoint endpoint, out Peer peer)
        {
            peer = null;
            if (endpoint == null || IPAddress.None.Equals(endpoint.Address) || endpoint.Port == 0 || IPAddress.Any.Equals(endpoint.Address))
                return false;

            foreach (KeyValuePair<Guid, Peer> entry in _connectedPeers)
            {
                if (entry.Value.Info.LocalPort.Equals(endpoint.Port) || entry.Value.Info.PublicPort.Equals(endpoint.Port))
                {
                    if (entry.Value.Info.PublicIpAddress.Equals(endpoint.Address) || entry.Value.Info.LocalIpAddress.Equals(endpoint.Address))
                    {
                        peer = entry.Value;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks both advertised endpoints, so a peer reachable under either one cannot be
        /// registered twice under a new client id.
        /// </summary>
        private bool IsPeerAlreadyAdded(PeerInfo peerInfo)
        {
            return TryGetPeerByEndpoint(new IPEndPoint(peerInfo.LocalIpAddress, peerInfo.LocalPort), out _)
                || TryGetPeerByEndpoint(new IPEndPoint(peerInfo.PublicIpAddress, peerInfo.PublicPort), out _);
        }

        /// <summary>
        /// Uses a plain foreground thread; because LoadNetworkInfo is async void, this thread ends
        /// at the first await that does not complete at once, and the rest runs on the thread pool.
        /// </summary>
        private void StartLoadingNetworkInfo()
        {
            new Thread(LoadNetworkInfo).Start();
        }

        /// <summary>
        /// Chooses where to send to a peer. It uses the peer's public endpoint when both public
        /// addresses are known and differ. Otherwise it uses the local endpoint when both local
        /// addresses are known and share a subnet under this node's mask. Otherwise it returns
        /// null, which callers treat as unreachable and skip. Two peers sharing one public address
        /// therefore talk over the local network.
        /// </summary>
        private IPEndPoint GetCorrectPeerEndpoint(PeerInfo peerInfo)
        {
            if (!IPAddress.None.Equals(_publicIpAddress) && !IPAddress.None.Equals(peerInfo.PublicIpAddress) && !peerInfo.PublicIpAddress.Equals(_publicIpAddress))
                return new IPEndPoint(peerInfo.PublicIpAddress, peerInfo.PublicPort);

            if (!IPAddress.None.Equals(_localIpAddress) && !IPAddress.None.Equals(peerInfo.LocalIpAddress) && SubnetHelper.IsInSameSubnet(peerInfo.LocalIpAddress, _localIpAddress, _subnetMask))
                return new IPEndPoint(peerInfo.LocalIpAddress, peerInfo.LocalPort);

            return null;
        }

        /// <summary>
        /// Callback from MessageBuffer with a complete message's bytes; unparsable data is dropped
        /// silently and does not refresh the timestamp behind IsReceivingRecomposedMessages.
        /// </summary>
        private void HandleRecomposedMessage(byte[] data)
        {
            if (Message.TryParse(data, out Message message))
            {
                _lastRecomposedMessageTime = DateTime.Now;
                _dataReceivedAction?.Invoke(message);
            }
        }

        /// <summary>
        /// Validates a peer that asked for a direct connection and registers it. Each failed check
        /// raises one Aborted event with the matching reason and stops. On success the peer is only
        /// added to _connectedPeers, with no event, and the periodic senders and the processing
        /// loop take it from there. Blocks until network info has been loaded.
        /// </summary>
        public void RespondToConnectionRequest(PeerInfo peerInfo)
        {
            _infoLogginAction.Invoke($"Client {peerInfo} is requesting a direct connection. A punch-hole message will be sent.");
            if (!_networkStatusAvailableEvent.WaitOne())
            {
                _infoLogginAction.Invoke("Networking is not initialized.");
                _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                {
                    PeerInfo = peerInfo,
                    ConnectionStatus = DirectConnectionStatus.Aborted,
                    Reason = DirectConnectionStatusChangeReason.FailedToLoadNetworkInfo
                });
            }
            else if (!IsListening)
            {
                _infoLogginAction.Invoke("This component is not listening to any port.");
                _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                {
                    PeerInfo = peerInfo,
                    ConnectionStatus = DirectConnectionStatus.Aborted,
                    Reason = DirectConnectionStatusChangeReason.ListenerNotStarted
                });
            }
            else if (IPAddress.None.Equals(peerInfo.LocalIpAddress))
            {
                _infoLogginAction.Invoke("The specified IP address is invalid or not a numeric address.");
                _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                {
                    PeerInfo = peerInfo,
                    ConnectionStatus = DirectConnectionStatus.Aborted,
                    Reason = DirectConnectionStatusChangeReason.InvalidIpAddress
                });
            }
            else if (peerInfo.LocalPort == 0 || peerInfo.PublicPort == 0)
            {
                _infoLogginAction.Invoke("The specified port is invalid or not a numeric port.");
                _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                {
                    PeerInfo = peerInfo,
                    ConnectionStatus = DirectConnectionStatus.Aborted,
                    Reason = DirectConnectionStatusChangeReason.InvalidPort
                });
            }
            else if (Guid.Empty.Equals(peerInfo.ClientId))
            {
                _infoLogginAction.Invoke("The client Id can not be null.");
                _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                {
                    PeerInfo = peerInfo,
                    ConnectionStatus = DirectConnectionStatus.Aborted,
                    Reason = DirectConnectionStatusChangeReason.InvalidClientId
                });
            }
            else if (GetCorrectPeerEndpoint(peerInfo) == null)
            {
                _infoLogginAction.Invoke("The peers are not on the same subnet address.");
                _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                {
                    PeerInfo = peerInfo,
                    ConnectionStatus = DirectConnectionStatus.Aborted,
                    Reason = DirectConnectionStatusChangeReason.NotInTheSameSubnet
                });
            }
            else if (IsPeerAlreadyAdded(peerInfo) || !_connectedPeers.TryAdd(peerInfo.ClientId, new Peer() { Info = peerInfo }))
            {
                _infoLogginAction.Invoke("Client id already added.");
                _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                {
                    PeerInfo = peerInfo,
                    ConnectionStatus = DirectConnectionStatus.Aborted,
                    Reason = DirectConnectionStatusChangeReason.AlreadyAdded
                });
                return;
            }
        }

        /// <summary>
        /// Keep-alive loop. Every 5 seconds, for each Connected peer with a usable endpoint, it
        /// sends an encrypted ConnectionRequestMessage and records its hash, so the reply refreshes
        /// LastCommunicationTime in ProcessUdpPackages. Without these replies a connected peer
        /// would look silent, and CheckPeersStatus would start retrying it after 10 seconds.
        /// </summary>
        private async Task SendConnectionRequestMessages()
        {
            try
            {
                while (!_cancellationTokenSource.IsCancellationRequested)
                {
                    await Task.Delay(5000, _cancellationTokenSource.Token);

                    // Runs once either address is known, since GetCorrectPeerEndpoint can route
                    // through either one.
                    if (!IPAddress.None.Equals(_publicIpAddress) || !IPAddress.None.Equals(_localIpAddress))
                    {
                        var connectedPeers = _connectedPeers.Where(x => PeerStatus.Connected.Equals(x.Value.Status));
                        if (connectedPeers.Any())
                        {
                            foreach (var peer in connectedPeers)
                            {
                                var endpoint = GetCorrectPeerEndpoint(peer.Value.Info);
                                if (endpoint != null)
                                {
                                    var message = new ConnectionRequestMessage();
                                    var hash = CryptoHelper.ComputeHash(message.GetBytes());
                                    // TryAdd keeps the existing entry if the same hash is already
                                    // pending, so the recorded time stays that of the earlier
                                    // send.
                                    _pendingEncryptionRequest.TryAdd(hash, new KeyValuePair<Guid, DateTime>(key: peer.Key, value: DateTime.UtcNow));
                                    // The hash is taken over the plain message while the encrypted
                                    // wrapper goes on the wire; the receiver hashes the decrypted
                                    // message, so both sides arrive at the same value.
                                    _udpClient?.Client?.SendTo(new EncryptedMessage(message).GetBytes(), endpoint);
                                }
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _infoLogginAction.Invoke($"Operation canceled.");
            }
            catch (Exception ex)
            {
                _infoLogginAction.Invoke($"Connection request sender cycle fatal error. Exception message: {ex.Message}");
            }
        }

        /// <summary>
        /// Handshake loop. Every second, for each peer still Connecting with a usable endpoint, it
        /// sends an encrypted HolePunchingQueryMessage and records its hash. The first matching
        /// ConnectionResponseMessage handled in ProcessUdpPackages moves the peer to Connected.
        /// </summary>
        private async Task SendHolePunchingQueries()
        {
            try
            {
                while (!_cancellationTokenSource.IsCancellationRequested)
                {
                    await Task.Delay(1000, _cancellationTokenSource.Token);

                    if (!IPAddress.None.Equals(_publicIpAddress) || !IPAddress.None.Equals(_localIpAddress))
                    {
                        var notConnectedPeers = _connectedPeers.Where(x => PeerStatus.Connecting.Equals(x.Value.Status));
                        if (notConnectedPeers.Any())
                        {
                            foreach (var peer in notConnectedPeers)
                            {
                                var endpoint = GetCorrectPeerEndpoint(peer.Value.Info);
                                if (endpoint != null)
                                {
                                    var message = new HolePunchingQueryMessage();
                                    var hash = CryptoHelper.ComputeHash(message.GetBytes());
                                    _pendingEncryptionRequest.TryAdd(hash, new KeyValuePair<Guid, DateTime>(key: peer.Key, value: DateTime.UtcNow));
                                    _udpClient?.Client?.SendTo(new EncryptedMessage(message).GetBytes(), endpoint);
                                }
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _infoLogginAction.Invoke($"Operation canceled.");
            }
            catch (Exception ex)
            {
                _infoLogginAction.Invoke($"Hole punching query sender cycle fatal error. Exception message: {ex.Message}");
            }
        }

        /// <summary>
        /// Every second, this finds peers silent for more than 10 seconds: Connecting peers are
        /// timed from HolePunchingStartTime, all others from LastCommunicationTime. Ids are
        /// gathered in one pass and handled in a second, each looked up again because a Goodbye may
        /// have removed it meanwhile. Each timeout raises ReConnectionTriesCount. At 1 and 2 the
        /// peer is reset to Connecting with a fresh start time and a Reconnecting event; at 3 it is
        /// removed with MaxRetryAttemptReached. The count returns to 0 only when a response moves
        /// the peer to Connected.
        /// </summary>
        private async Task CheckPeersStatus()
        {
            try
            {
                while (!_cancellationTokenSource.IsCancellationRequested)
                {
                    await Task.Delay(1000, _cancellationTokenSource.Token);
                    var inactivePeers = new List<Guid>();
                    foreach (var peerWithSession in _connectedPeers)
                    {
                        Peer peer = peerWithSession.Value;
                        var idleCheck = false;
                        if (PeerStatus.Connecting.Equals(peer.Status))
                        {
                            idleCheck = (DateTime.UtcNow - peer.HolePunchingStartTime) > _peerTimeout;
                        }
                        else
                        {
                            idleCheck = (DateTime.UtcNow - peer.LastCommunicationTime) > _peerTimeout;
                        }

                        if (idleCheck)
                        {
                            inactivePeers.Add(peerWithSession.Key);
                        }
                    }
                    foreach (var inactivePeer in inactivePeers)
                    {
                        if (_connectedPeers.TryGetValue(inactivePeer, out Peer peer))
                        {
                            peer.ReConnectionTriesCount++;
                            if (peer.ReConnectionTriesCount < 3)
                            {
                                // The logged attempt number is the count plus one, so the first
                                // retry logs attempt 2.
                                _infoLogginAction.Invoke($"Peer {inactivePeer} is inactive. Another direct connection request will be done. Attempt: {peer.ReConnectionTriesCount + 1}");
                                peer.Status = PeerStatus.Connecting;
                                peer.HolePunchingStartTime = DateTime.UtcNow;
                                _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                                {
                                    PeerInfo = peer.Info,
                                    ConnectionStatus = DirectConnectionStatus.Reconnecting,
                                    Reason = DirectConnectionStatusChangeReason.Timeout
                                });
                            }
                            else
                            {
                                _infoLogginAction.Invoke($"Peer {inactivePeer} is inactive. Maximum number of retry attempts reached. This peer will be removed.");
                                if (_connectedPeers.TryRemove(inactivePeer, out Peer removedPeer))
                                {
                                    _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                                    {
                                        PeerInfo = removedPeer.Info,
                                        ConnectionStatus = DirectConnectionStatus.Aborted,
                                        Reason = DirectConnectionStatusChangeReason.MaxRetryAttemptReached
                                    });
                                }
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                _infoLogginAction.Invoke($"Operation canceled.");
            }
            catch (Exception ex)
            {
                _infoLogginAction.Invoke($"Peer reconnection cycle fatal error. Exception message: {ex.Message}");
            }
        }

        /// <summary>
        /// Every second, removes pending request hashes older than 10 seconds, comparing against
        /// one UTC reference time taken per pass; both insertion and this check use UtcNow.
        /// </summary>
        private async Task ClearCachedPendingRequests()
        {
            try
            {
                while (!_cancellationTokenSource.IsCancellationRequested)
                {
                    await Task.Delay(TimeSpan.FromSeconds(1), _cancellationTokenSource.Token);
                    List<string> idsToRemove = new();
                    DateTime referenceTime = DateTime.UtcNow;
                    foreach (KeyValuePair<string, KeyValuePair<Guid, DateTime>> element in _pendingEncryptionRequest)
                    {
                        if (element.Value.Value.Add(_pendingRequestTimeout) < referenceTime)
                        {
                            idsToRemove.Add(element.Key);
                        }
                    }

                    foreach (var id in idsToRemove)
                        _pendingEncryptionRequest.TryRemove(id, out _);
                }
            }
            catch (OperationCanceledException)
            {
                _infoLogginAction.Invoke($"Operation canceled.");
            }
            catch (Exception ex)
            {
                _infoLogginAction.Invoke($"Data sender cache cleanup thread fatal error. Exception message: {ex.Message}");
            }
        }

        /// <summary>
        /// Consumer for _udpPackets. Each packet must pass four checks in order: a known sender
        /// endpoint, parsable bytes, the Encrypted type, and successful decryption with the matched
        /// peer's public key. The inner message is then dispatched by type. Exceptions are caught
        /// per packet, so one bad packet does not end the loop; after cancellation the caught
        /// OperationCanceledException is logged and the while condition ends the loop. A continue
        /// inside the switch skips to the next packet.
        /// </summary>
        private void ProcessUdpPackages()
        {
            while (!_cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // Blocks until a packet arrives or the token is cancelled.
                    KeyValuePair<IPEndPoint, byte[]> incomingPackage = _udpPackets.Take(_cancellationTokenSource.Token);
                    var messageSender = incomingPackage.Key;
                    var incomingBytes = incomingPackage.Value;
                    if (!TryGetPeerByEndpoint(messageSender, out Peer client))
                    {
                        _infoLogginAction.Invoke($"Packet from endpoint {messageSender.Address} will be discared. Client ID doesn't exist.");
                        continue;
                    }

                    if (!Message.TryParse(incomingBytes, out Message request))
                    {
                        _infoLogginAction.Invoke($"Packet will be discared. Unparsable data.");
                        continue;
                    }

                    var encryptedMessage = request as EncryptedMessage;
                    if (!MessageType.Encrypted.Equals(request.Type) || encryptedMessage == null)
                    {
                        _infoLogginAction.Invoke($"Packet will be discared. Message is not encrypted.");
                        continue;
                    }

                    // Uses the public key stored for the peer found by endpoint; if TryDecrypt
                    // fails with it, the packet is dropped.
                    if (!encryptedMessage.TryDecrypt(client.Info.PublicKey, out request))
                    {
                        _infoLogginAction.Invoke($"Decryption failed, package will be discarded.");
                        continue;
                    }

                    switch (request)
                    {
                        case MessageFragment fragment:
                            _messageBuffer.IncomingFragments.TryAdd(fragment);
                            break;
                        // A reply to one of this node's requests. The echoed hash must still be
                        // pending (sent less than 10 seconds ago) and point to a registered peer.
                        // Any valid reply refreshes LastCommunicationTime; only a reply received
                        // while Connecting flips the status, resets the retry count and raises
                        // Connected. The pending entry is left for the cleanup loop.
                        case ConnectionResponseMessage response:
                            if (!_pendingEncryptionRequest.TryGetValue(response.Sha256, out KeyValuePair<Guid, DateTime> requestKeyPair))
                            {
                                _infoLogginAction.Invoke($"Pending requests doesn't have this hash key.");
                                continue;
                            }
                            var clientToUpdate = requestKeyPair.Key;
                            if (!_connectedPeers.ContainsKey(clientToUpdate))
                            {
                                _infoLogginAction.Invoke($"Package coming from an unregistered peer {clientToUpdate}.");
                                continue;
                            }
                            Peer respondingPeer = _connectedPeers[clientToUpdate];
                            respondingPeer.LastCommunicationTime = DateTime.UtcNow;
                            if (PeerStatus.Connecting.Equals(respondingPeer.Status))
                            {
                                respondingPeer.Status = PeerStatus.Connected;
                                respondingPeer.ReConnectionTriesCount = 0;
                                _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                                {
                                    PeerInfo = respondingPeer.Info,
                                    ConnectionStatus = DirectConnectionStatus.Connected
                                });
                            }
                            break;
                        // Answers both request types with the same ConnectionResponseMessage,
                        // carrying the hash of the decrypted request, which the sender looks up in
                        // its pending table. The sender must match a peer by address and by public
                        // port. With no match, FirstOrDefault returns a default pair whose key is
                        // Guid.Empty, and that packet gets no reply.
                        case HolePunchingQueryMessage _:
                        case ConnectionRequestMessage _:
                            KeyValuePair<Guid, Peer> alreadyConnectedClient = _connectedPeers.FirstOrDefault(p => DoesPeerMatchEndpoints(p, messageSender));
                            if (Guid.Empty.Equals(alreadyConnectedClient.Key))
                                continue;
                            var requestHash = CryptoHelper.ComputeHash(request.GetBytes());
                            _udpClient?.Client?.SendTo(new EncryptedMessage(new ConnectionResponseMessage(requestHash)).GetBytes(), messageSender);
                            break;
                        // Removes the peer under its own client id; if it was already gone, the
                        // Aborted event is not raised a second time.
                        case Goodbye _:
                            _infoLogginAction.Invoke($"Peer {client.Info.ClientId} said goodbye. Connection will be removed.");
                            if (!_connectedPeers.TryRemove(client.Info.ClientId, out _))
                                continue;
                            _infoLogginAction.Invoke($"Peer has been removed.");
                            _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                            {
                                PeerInfo = client.Info,
                                ConnectionStatus = DirectConnectionStatus.Aborted,
                                Reason = DirectConnectionStatusChangeReason.ValidRequest
                            });
                            break;
                        // Resends a cached fragment whose GetHashCode equals the requested value,
                        // only to the asking endpoint; fragments already evicted from
                        // _recentMessages cannot be recovered.
                        case MessageQueryMessage queryMessage:
                            _infoLogginAction.Invoke($"Client {client.Info.ClientId} is requesting data from Message ID = {queryMessage.FragmentHashCode}");
                            var missingMessage = _recentMessages.FirstOrDefault(m => m.GetHashCode() == queryMessage.FragmentHashCode);

                            if (missingMessage != null)
                            {
                                _infoLogginAction.Invoke($"Missing message {queryMessage.FragmentHashCode} has been recovered for requesting peer {client.Info.ClientId}");
                                _udpClient?.Client?.SendTo(new EncryptedMessage(missingMessage).GetBytes(), messageSender);
                            }
                            else
                            {
                                _infoLogginAction.Invoke($"Missing message {queryMessage.FragmentHashCode} has not been recovered.");
                            }
                            break;
                        // Any other decrypted message goes straight to the data callback,
                        // bypassing MessageBuffer.
                        default:
                            _dataReceivedAction?.Invoke(request);
                            break;
                    }
                }
                catch (OperationCanceledException)
                {
                    _infoLogginAction.Invoke($"Operation canceled.");
                }
                catch (Exception ex)
                {
                    _infoLogginAction.Invoke($"Packet could not be handled because of an exception: {ex.Message}.");
                }
            }
        }

        /// <summary>
        /// Returns false without caching anything when no peer is Connected. Otherwise it splits
        /// the message, caches every fragment and queues one send job per connected peer on the
        /// thread pool, returning true once the jobs are queued, not once they are sent. The filter
        /// is a lazy query, so the foreach reads the dictionary again and may see a different set
        /// than the Any check.
        /// </summary>
        public bool SendMessage(Message message)
        {
            var connectedClients = _connectedPeers.Where(x => PeerStatus.Connected.Equals(x.Value.Status));
            if (!connectedClients.Any())
            {
                _infoLogginAction.Invoke($"No connected peers. The message will not be sent.");
                return false;
            }

            List<MessageFragment> fragments = message.SplitIntoFragments();
            foreach (var fragment in fragments)
            {
                // Drops one entry before each enqueue once the count exceeds the limit: at 4097
                // one is removed and one added, so with a single caller the cache stays near 4097
                // entries.
                if (_recentMessages.Count() > _recentMessageCacheSize)
                {
                    _recentMessages.TryDequeue(out _);
                }
                _recentMessages.Enqueue(fragment);
            }

            foreach (var peer in connectedClients)
            {
                // The PeerInfo is passed as the state argument; all jobs share the same fragment
                // list.
                ThreadPool.QueueUserWorkItem(state => SendFragments((PeerInfo)state, fragments), peer.Value.Info);
            }

            return true;
        }

        /// <summary>
        /// Sends the fragments in order to the endpoint chosen for the peer. An unreachable peer is
        /// skipped silently, and a send failure stops the remaining fragments for that peer and is
        /// only logged.
        /// </summary>
        private void SendFragments(PeerInfo info, List<MessageFragment> fragments)
        {
            try
            {
                IPEndPoint endpoint = GetCorrectPeerEndpoint(info);
                if (endpoint == null)
                    return;
                foreach (var fragment in fragments)
                {
                    _udpClient?.Client?.SendTo(new EncryptedMessage(fragment).GetBytes(), endpoint);
                }
            }
            catch (Exception ex)
            {
                _infoLogginAction.Invoke($"Could not send message to {info.ClientId}. Something went wrong. Exception message: {ex.Message}.");
            }
        }

        /// <summary>
        /// Asks every connected peer for each fragment of the given message that MessageBuffer
        /// reports missing, sending one MessageQueryMessage per fragment per reachable peer.
        /// Returns true if at least one query went out. Returns false with no buffer, no connected
        /// peer, no missing fragment or no reachable endpoint. The endpoints query is lazy and is
        /// evaluated again for each fragment id.
        /// </summary>
        internal bool RequestMissingFragments(long messageId)
        {
            if (_messageBuffer == null)
                return false;

            var connectedClients = _connectedPeers.Where(x => PeerStatus.Connected.Equals(x.Value.Status));
            if (!connectedClients.Any())
                return false;

            IEnumerable<IPEndPoint> endpoints = connectedClients.Select(GetCorrectPeerEndpoint);

            IEnumerable<int> fragmentIds = _messageBuffer.GetMissingFragmentIds(messageId);
            bool requestSent = false;
            foreach (var fragmentId in fragmentIds)
            {
                _infoLogginAction.Invoke($"Requesting missing fragment {fragmentId}.");
                foreach (var endpoint in endpoints)
                {
                    if (endpoint != null)
                    {
                        _udpClient?.Client?.SendTo(new EncryptedMessage(new MessageQueryMessage(fragmentId)).GetBytes(), endpoint);
                        requestSent = true;
                    }
                }
            }

            return requestSent;
        }

        /// <summary>
        /// Receive loop on the listener thread. One reusable buffer is sized to the socket's
        /// receive buffer, and each datagram is copied into an exact-length array before queuing,
        /// because the next receive overwrites the buffer. While IsListening is true, socket errors
        /// are logged and skipped; once Dispose has cleared it, the filter no longer matches and
        /// the error reaches the outer handler, which ends the loop.
        /// </summary>
        private void ListenForUdpPackages()
        {
            try
            {
                byte[] buffer = new byte[_udpClient.Client.ReceiveBufferSize];
                EndPoint endpoint = new IPEndPoint(IPAddress.Any, 0);
                while (IsListening && !_cancellationTokenSource.IsCancellationRequested)
                {
                    int length;
                    try
                    {
                        // ReceiveFrom blocks and writes the sender into endpoint, which is cast
                        // back to IPEndPoint for the queue.
                        length = _udpClient.Client.ReceiveFrom(buffer, ref endpoint);
                    }
                    catch (SocketException ex) when (IsListening)
                    {
                        _infoLogginAction.Invoke($"Packet could not be received: {ex.Message}.");
                        continue;
                    }
                    byte[] incomingData = new byte[length];
                    Buffer.BlockCopy(buffer, 0, incomingData, 0, length);
                    _udpPackets.TryAdd(new KeyValuePair<IPEndPoint, byte[]>((IPEndPoint)endpoint, incomingData));
                }
                _infoLogginAction.Invoke($"Listener stopped.");
            }
            catch (OperationCanceledException)
            {
                _infoLogginAction.Invoke($"Operation canceled.");
            }
            catch (Exception ex)
            {
                // Also reached when Dispose closes the socket during a blocking receive, so in
                // that case too IsListening ends false and a fatal message is logged.
                IsListening = false;
                _infoLogginAction.Invoke($"Listener stopped because of a fatal exception: {ex.Message}.");
            }
        }

        /// <summary>
        /// Shuts down in this order: a Goodbye to each connected peer while the socket is still
        /// open, an Aborted event for every registered peer, then the stop flag, cancellation and
        /// socket close, and finally waits of up to one second per joined thread. Peers stay in
        /// _connectedPeers. A send failure for one peer is logged and does not stop the others.
        /// </summary>
        public void Dispose()
        {
            foreach (KeyValuePair<Guid, Peer> peer in _connectedPeers.Where(p => PeerStatus.Connected.Equals(p.Value.Status)))
            {
                PeerInfo info = peer.Value.Info;
                try
                {
                    IPEndPoint endpoint = GetCorrectPeerEndpoint(info);
                    if (endpoint == null)
                        continue;
                    _udpClient?.Client?.SendTo(new EncryptedMessage(new Goodbye()).GetBytes(), endpoint);
                }
                catch (Exception ex)
                {
                    _infoLogginAction?.Invoke($"Could not send message to {info.ClientId}. Something went wrong. Exception message: {ex.Message}.");
                }
            }

            foreach (KeyValuePair<Guid, Peer> peer in _connectedPeers)
            {
                _directConnectionChangeEventAction?.Invoke(new DirectConnectionChangeEvent
                {
                    PeerInfo = peer.Value.Info,
                    ConnectionStatus = DirectConnectionStatus.Aborted,
                    Reason = DirectConnectionStatusChangeReason.ValidRequest,
                });
            }

            IsListening = false;
            // Cancellation wakes the delays and the blocking Take; closing the socket is what
            // unblocks ReceiveFrom.
            _cancellationTokenSource.Cancel();
            _udpClient?.Close();

            if (_sendConnectionRequestMessageThread is not null)
                _sendConnectionRequestMessageThread.Join(1000);

            if (_receiveCycleThread is not null)
                _receiveCycleThread.Join(1000);

            if (_messageBuffer != null)
                _messageBuffer.Dispose();

            if (_reconnectToPeerThread is not null)
                _reconnectToPeerThread.Join(1000);

            if (_handleUdpPackagesThread is not null)
                _handleUdpPackagesThread.Join(1000);

            if (_clearCacheThread is not null)
                _clearCacheThread.Join(1000);
        }

        /// <summary>
        /// Runs once at startup. It resolves the public address, then scans for the first
        /// non-loopback interface that is up and has an IPv4 gateway, taking that interface's first
        /// IPv4 unicast address and mask. If no interface qualifies, both stay None and only the
        /// public route can be used. The event is set at the end, releasing waiters in MyPeerInfo,
        /// IsConnectionReady and RespondToConnectionRequest.
        /// </summary>
        private async void LoadNetworkInfo()
        {
            _publicIpAddress = await PublicIpResolver.GetPublicIpAddressAsync();
            _infoLogginAction.Invoke("Public IP address: " + _publicIpAddress?.ToString());
            _localIpAddress = IPAddress.None;
            _subnetMask = IPAddress.None;
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Stops scanning as soon as an earlier interface supplied both values; the inner
                // break only leaves the address loop.
                if (!_localIpAddress.Equals(IPAddress.None) && !_subnetMask.Equals(IPAddress.None))
                    break;

                if (NetworkInterfaceType.Loopback.Equals(networkInterface.NetworkInterfaceType))
                    continue;

                if (networkInterface.GetIPProperties().GatewayAddresses.Any(g => g.Address.AddressFamily == AddressFamily.InterNetwork)
                    && networkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            _localIpAddress = address.Address;
                            _subnetMask = address.IPv4Mask;
                            break;
                        }
                    }
                }
            }
            _infoLogginAction.Invoke("Subnet mask: " + _subnetMask?.ToString());
            _infoLogginAction.Invoke("Local IP address: " + _localIpAddress?.ToString());
            _networkStatusAvailableEvent.Set();
        }

        private void StartListening()
        {
            ListenForUdpPackages();
        }

        /// <summary>
        /// Thread entry points for the async loops; each loop catches its own exceptions, so
        /// nothing escapes these async void wrappers.
        /// </summary>
        private async void RunConnectionRequestSender()
        {
            await SendConnectionRequestMessages();
        }

        private async void RunHolePunchingQuerySender()
        {
            await SendHolePunchingQueries();
        }

        private async void RunPeerStatusCheck()
        {
            await CheckPeersStatus();
        }

        private async void RunCacheCleanup()
        {
            await ClearCachedPendingRequests();
        }

        /// <summary>
        /// Stricter than TryGetPeerByEndpoint: the port must equal the peer's public port, while
        /// the address may be either the public or the local one.
        /// </summary>
        private static bool DoesPeerMatchEndpoints(KeyValuePair<Guid, Peer> client, IPEndPoint endpoint)
            => (endpoint.Address.Equals(client.Value.Info.PublicIpAddress) || endpoint.Address.Equals(client.Value.Info.LocalIpAddress)) && client.Value.Info.PublicPort.Equals(endpoint.Port);

        /// <summary>
        /// Overload shaped for Select over dictionary entries in RequestMissingFragments.
        /// </summary>
        private IPEndPoint GetCorrectPeerEndpoint(KeyValuePair<Guid, Peer> client)
        {
            return GetCorrectPeerEndpoint(client.Value.Info);
        }
    }
}

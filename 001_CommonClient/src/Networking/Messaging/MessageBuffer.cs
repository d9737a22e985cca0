using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Common.Client.Networking.Messaging
{
    /// <summary>
    /// Collects the fragments that arrive (<see cref="IncomingFragments"/>) and hands the bytes of each message
    /// whose fragments are all there to the recomposed-message action.
    /// </summary>
    public class MessageBuffer : IDisposable
    {
        public BlockingCollection<MessageFragment> IncomingFragments { get; } = new BlockingCollection<MessageFragment>(new ConcurrentQueue<MessageFragment>());

        private readonly Action<string> _log;
        private readonly Action<byte[]> _onRecomposed;
        private readonly CancellationToken _cancellationToken;
        private readonly ConcurrentDictionary<long, MessageFragment[]> _pendingMessages = new ConcurrentDictionary<long, MessageFragment[]>();
        private readonly Thread _worker;

        public MessageBuffer(Action<string> log, Action<byte[]> onRecomposed, ref CancellationTokenSource cancellationTokenSource)
        {
            _log = log;
            _onRecomposed = onRecomposed;
            _cancellationToken = cancellationTokenSource.Token;
            _worker = new Thread(Recompose) { IsBackground = true, Name = "Message recomposition" };
            _worker.Start();
        }

        public IEnumerable<int> GetMissingFragmentIds(long messageId)
        {
            if (!_pendingMessages.TryGetValue(messageId, out MessageFragment[] fragments))
                return Enumerable.Empty<int>();
            return Enumerable.Range(0, fragments.Length)
                .Where(index => fragments[index] == null)
                .Select(index => MessageFragment.ComputeHashCode(messageId, index))
                .ToList();
        }

        private void Recompose()
        {
            try
            {
                while (!_cancellationToken.IsCancellationRequested)
                {
                    MessageFragment fragment = IncomingFragments.Take(_cancellationToken);
                    if (fragment.Count < 1 || fragment.Index < 0 || fragment.Index >= fragment.Count)
                        continue;
                    MessageFragment[] fragments = _pendingMessages.GetOrAdd(fragment.MessageId, _ => new MessageFragment[fragment.Count]);
                    if (fragments.Length != fragment.Count)
                        continue;
                    fragments[fragment.Index] = fragment;
                    if (fragments.Any(f => f == null))
                        continue;

                    _pendingMessages.TryRemove(fragment.MessageId, out _);
                    var data = new byte[fragments.Sum(f => f.Payload.Length)];
                    int offset = 0;
                    foreach (var part in fragments)
                    {
                        Buffer.BlockCopy(part.Payload, 0, data, offset, part.Payload.Length);
                        offset += part.Payload.Length;
                    }
                    _onRecomposed?.Invoke(data);
                }
            }
            catch (OperationCanceledException)
            {
                _log?.Invoke("Message recomposition stopped.");
            }
            catch (Exception ex)
            {
                _log?.Invoke($"Message recomposition stopped because of a fatal exception: {ex.Message}.");
            }
        }

        public void Dispose()
        {
            IncomingFragments.CompleteAdding();
            _worker.Join(1000);
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.IO;
using Common.Client;
using Common.Client.File;
using Common.Models.Command;

namespace Common.Models
{
    /// <summary>
    /// A client's end of the file transfer: sends packets through its transport and takes the incoming ones,
    /// handing file packets to a <see cref="FileDownloader"/> that writes into <see cref="DestinationFolder"/>.
    /// </summary>
    public class ClientProvider
    {
        private readonly Action<Packet> _transport;
        private readonly ConcurrentDictionary<int, FileDownloader> _downloads = new ConcurrentDictionary<int, FileDownloader>();

        public MessageProgressTransit ClientSideMessageTransitHelper { get; } = new MessageProgressTransit();
        public ClientSideCore ClientSideCoreInjectionHelper { get; } = new ClientSideCore();
        public string DestinationFolder { get; private set; }

        public ClientProvider(Action<Packet> transport, string destinationFolder)
        {
            _transport = transport;
            DestinationFolder = destinationFolder;
        }

        public void Send(Packet packet)
        {
            _transport(packet);
        }

        public void Receive(Packet packet)
        {
            switch (packet)
            {
                case TransferFilePacket command when command.Action == UploadAction.Send:
                    var destination = Path.Combine(DestinationFolder, Path.GetFileName(command.FileName));
                    var downloader = new FileDownloader(command.UploadId, command.FileName, command.Length, destination);
                    if (!_downloads.TryAdd(command.UploadId, downloader))
                        downloader.Dispose();
                    break;
                case TransferFilePacket command when command.Action == UploadAction.Cancel:
                    if (_downloads.TryRemove(command.UploadId, out var canceled))
                        canceled.Dispose();
                    break;
                case FilePartResponse part:
                    if (_downloads.TryGetValue(part.UploadId, out var download) && download.AddFilePart(part))
                    {
                        _downloads.TryRemove(part.UploadId, out _);
                        download.Dispose();
                    }
                    break;
            }
        }
    }
}

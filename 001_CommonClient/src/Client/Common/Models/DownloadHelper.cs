using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Common.Client;
using Common.Logging;
using log4net;

namespace Common.Models
{
    public class DownloadHelper
    {
        public CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();

        private const int MaxBytesPerSecond = 1024 * 1024 * 5;

        private Action<Packet> _sendPacketFunc;
        private MessageProgressTransit _messageTransitInfo;
        private ClientSideCore _clientSideCoreInjection;

        public DownloadHelper(ClientProvider provider, List<string> fileList, Action<string> displayMessage = null)
        {
            _sendPacketFunc = provider.Send;
            _messageTransitInfo = provider.ClientSideMessageTransitHelper;
            _clientSideCoreInjection = provider.ClientSideCoreInjectionHelper;
            FileList = fileList;
            _displayMessage = displayMessage ?? Console.WriteLine;
        }

        public DownloadHelper(Action<Packet> sendPacketFunc, MessageProgressTransit messageTransitInfo, ClientSideCore clientSideCoreInjection, List<string> fileList, Action<string> displayMessage = null)
        {
            _sendPacketFunc = sendPacketFunc;
            _messageTransitInfo = messageTransitInfo;
            _clientSideCoreInjection = clientSideCoreInjection;
            FileList = fileList;
            _displayMessage = displayMessage ?? Console.WriteLine;
        }


        public void Cancel()
        {
            CancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Is used to validate if the process of downloading a file has already been executed.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                if (_downloadFinishedEvent == null)
                {
                    return false;
                }

                return !_downloadFinishedEvent.IsSet;
            }
        }

        public List<string> FileList;
        public Action<string> _displayMessage;
        public Action<int> FileProgress;

        public long _overallProgressRead = 0;

        public long _overallTotalSize = 0;

        public double PercentageProgress
        {
            get
            {
                if (_overallTotalSize == 0)
                {
                    return 0;
                }
                return (((double)Interlocked.Read(ref _overallProgressRead)) / Interlocked.Read(ref _overallTotalSize)) * 100;
            }
        }

        public void Transfer()
        {
            _downloadFinishedEvent = new CountdownEvent(FileList.Count);

            foreach (var file in FileList)
            {
                ThreadPool.QueueUserWorkItem(o => StartTransfer(CancellationTokenSource.Token, file));
            }
        }

        private void StartTransfer(CancellationToken cancellationToken, string fileName)
        {
            try
            {
                var file = new FileInfo(fileName);

                if (!file.Exists)
                {
                    _displayMessage?.Invoke(Language.DownloadHelperFileNotFound + fileName);
                    return;
                }

                using var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);

                if (fileStream.Length > long.MaxValue)
                {
                    throw new ApplicationException(Language.DownloadHelperFileNameError + fileName + Language.DownloadHelperFileSizeTooBig + _clientSideCoreInjection.GetSizeString(fileStream.Length - long.MaxValue) + Language.DownloadHelperExceededLimit);
                }

                var statusChange = new StatusChangedEventArgs(ProcessDescription.ProcessGeneral, Language.DownloadHelperSendingFile + fileName.Replace(@"/", "\\"));

                _messageTransitInfo?.RaiseStatusChanged(statusChange);

                if (_overallTotalSize > long.MaxValue - fileStream.Length)
                {
                    throw new ApplicationException(Language.DownloadHelperFileNameError + fileName + Language.DownloadHelperTotalFileSizeTooBig + _clientSideCoreInjection.GetSizeString(int.MaxValue) + Language.DownloadHelperExceededLimit);
                }

                Interlocked.Add(ref _overallTotalSize, fileStream.Length);

                var requestNumber = new Random().Next();

                var packet = new TransferFilePacket(UploadAction.Send, requestNumber, fileStream.Length, file.Name);

                _sendPacketFunc(packet);

                var buffer = new byte[65518];

                // Determine the total amount of packets we will receive. We need to make sure we have no decimals when we send empty files, so we have to convert it to a double and round it up to the ceiling.
                // Additionally we must guarantee at least one packet is sent for very small files, so we return the max of either the number of packets calculated or just 1.
                var totalPackets = Math.Max(1, Convert.ToInt32(Math.Ceiling(fileStream.Length / 65518d)));

                var currentSecondStarted = DateTime.MinValue;
                var bytesSent = 0;
                var bytesSentThisSecond = 0;

                // Loop through the amount of packets we have to send and send them as we read bytes into the buffer
                for (var currentPacket = 0; currentPacket < totalPackets; currentPacket++)
                {
                    // Check for if the file transfer has been cancelled (User initiated). This is why we have a shared cancellationToken source shared between this and the client's UI
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // Send a cancel packet
                        var requestCanceledPacket = new TransferFilePacket(UploadAction.Cancel, requestNumber, fileStream.Length, file.Name);

                        _sendPacketFunc(requestCanceledPacket);

                        statusChange = new StatusChangedEventArgs(ProcessDescription.ProcessGeneral, Language.DownloadHelperFileHasBeenCanceled + file.Name.Replace(@"/", "\\"));

                        _messageTransitInfo?.RaiseStatusChanged(statusChange);

                        return;
                    }

                    // Read the data into the buffer and pass it to the packet and then send the packet
                    var count = fileStream.Read(buffer, 0, buffer.Length);
                    var bytes = new byte[count];
                    Buffer.BlockCopy(buffer, 0, bytes, 0, count);

                    var filePacket = new TransferFilePacketResponse(requestNumber, currentPacket + 1, bytes, count);

                    _sendPacketFunc(filePacket);

                    bytesSentThisSecond += count;

                    if (bytesSent == 0)
                    {
                        currentSecondStarted = DateTime.UtcNow;
                    }

                    bytesSent += count;

                    var delayMS = (int)((currentSecondStarted.AddSeconds(1) - DateTime.UtcNow).TotalMilliseconds);

                    // This is in case we've sent too many bytes within the current second, so we wait for the rest of it.
                    if (delayMS > 0 && bytesSent > MaxBytesPerSecond)
                    {
                        Thread.Sleep(delayMS);
                        bytesSent = 0;
                    }
                    else if (delayMS <= 0)
                    {
                        // Must reset this counter in case the sleep said we actually transmitted less than 1 second worth.
                        // We don't need to sleep if we have less than a second anyway.
                        bytesSent = 0;
                    }

                    Interlocked.Add(ref _overallProgressRead, count);
                    FileProgress?.Invoke((int)Math.Floor(PercentageProgress));
                }

                if (fileStream.Length == 0)
                {
                    FileProgress?.Invoke(100);
                }

                statusChange = new StatusChangedEventArgs(ProcessDescription.ProcessGeneral, Language.DownloadHelperSend + file.Name.Replace(@"/", "\\"));

                _messageTransitInfo?.RaiseStatusChanged(statusChange);

                AchievementManager.ShowProgress(Api.Models.Achievements.UploadFile);
            }
            catch (Exception ex)
            {
                _displayMessage?.Invoke(string.Format(Language.DownloadHelperErrorSending, fileName, ex.Message));
            }
            finally
            {
                _downloadFinishedEvent.Signal();
            }
        }
        private CountdownEvent _downloadFinishedEvent;
    }
}

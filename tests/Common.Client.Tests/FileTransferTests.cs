using System.Collections.Concurrent;
using Common.Client;
using Common.Client.File;
using Common.Models;
using Common.Models.Command;
using Xunit;

namespace Common.Client.Tests;

public class FileTransferTests : IDisposable
{
    private const int PartSize = 65518;
    private readonly string _source = Directory.CreateTempSubdirectory("ft-src").FullName;
    private readonly string _destination = Directory.CreateTempSubdirectory("ft-dst").FullName;
    private readonly ConcurrentQueue<Message> _sent = new();
    private readonly ConcurrentQueue<string> _statuses = new();
    private readonly ConcurrentQueue<string> _displayed = new();
    private readonly ConcurrentQueue<int> _progress = new();

    public void Dispose()
    {
        Directory.Delete(_source, true);
        Directory.Delete(_destination, true);
    }

    /// <summary>A sending end whose packets go through their bytes to a receiving end writing into the destination.</summary>
    private DownloadHelper Sender(List<string> files, Action<Message> onSent = null)
    {
        var receiver = new ClientProvider(_ => { }, _destination);
        var sender = new ClientProvider(packet =>
        {
            Assert.True(Message.TryParse(packet.GetBytes(), out Message parsed));
            _sent.Enqueue(parsed);
            receiver.Receive(parsed);
            onSent?.Invoke(parsed);
        }, _source);
        sender.ClientSideMessageTransitHelper.StatusChanged += (_, e) => _statuses.Enqueue(e.Status);
        var helper = new DownloadHelper(sender, files, _displayed.Enqueue);
        helper.FileProgress = _progress.Enqueue;
        return helper;
    }

    private string SourceFile(string name, int length)
    {
        var path = Path.Combine(_source, name);
        System.IO.File.WriteAllBytes(path, Enumerable.Range(0, length).Select(i => (byte)(i * 7 + i / 251)).ToArray());
        return path;
    }

    private static void WaitUntilDone(DownloadHelper helper)
    {
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (helper.IsBusy && DateTime.UtcNow < deadline)
            Thread.Sleep(20);
        Assert.False(helper.IsBusy);
    }

    [Fact]
    public void FilesArriveEqualWithProgressAndStatusesAndAMissingOneIsReported()
    {
        var files = new List<string> { SourceFile("big.bin", PartSize * 2 + 1234), SourceFile("empty.txt", 0), SourceFile("small é.txt", 42) };
        var missing = Path.Combine(_source, "nowhere", "missing.doc");
        var helper = Sender(files.Append(missing).ToList());
        Assert.False(helper.IsBusy);

        helper.Transfer();
        WaitUntilDone(helper);

        foreach (var file in files)
            Assert.Equal(System.IO.File.ReadAllBytes(file), System.IO.File.ReadAllBytes(Path.Combine(_destination, Path.GetFileName(file))));
        Assert.Equal(3, Directory.GetFiles(_destination).Length);
        Assert.Equal(3 + 1 + 1, _sent.OfType<FilePartResponse>().Count());
        Assert.Equal(100, helper.PercentageProgress);
        Assert.Equal(100, _progress.Max());
        Assert.Equal(6, _statuses.Count);
        Assert.All(files, f => Assert.Equal(2, _statuses.Count(s => s.Contains(Path.GetFileName(f)))));
        var report = Assert.Single(_displayed);
        Assert.Contains(missing, report);
    }

    [Fact]
    public void CancelSendsTheCancelPacketAndTheReceiverDropsItsPendingFile()
    {
        var file = SourceFile("large.bin", PartSize * 4);
        DownloadHelper helper = null;
        helper = Sender(new List<string> { file }, packet =>
        {
            if (packet is FilePartResponse { SequenceNumber: 1 })
                helper.Cancel();
        });

        helper.Transfer();
        WaitUntilDone(helper);

        var cancel = Assert.IsType<TransferFilePacket>(_sent.Last());
        Assert.Equal(UploadAction.Cancel, cancel.Action);
        Assert.Single(_sent.OfType<FilePartResponse>());
        Assert.Empty(Directory.GetFiles(_destination));
        Assert.Equal(2, _statuses.Count);
        Assert.Empty(_displayed);
    }

    [Fact]
    public void FileDownloaderRefusesForeignOrBrokenPartsAndThrowsOnAMissingSequence()
    {
        var path = Path.Combine(_destination, "out.bin");
        using var downloader = new FileDownloader(5, "out.bin", PartSize + 10, path);

        Assert.False(downloader.AddFilePart(new FilePartResponse(6, 1, new byte[10], 10)));
        Assert.False(downloader.AddFilePart(new FilePartResponse(5, 0, new byte[10], 10)));
        Assert.False(downloader.AddFilePart(new FilePartResponse(5, 3, new byte[10], 10)));
        Assert.False(downloader.AddFilePart(new FilePartResponse(5, 2, new byte[10], 11)));
        Assert.True(System.IO.File.Exists(downloader.PendingFilePath));

        Assert.ThrowsAny<Exception>(() => downloader.AddFilePart(new FilePartResponse(5, 2, new byte[PartSize + 10], PartSize + 10)));
        Assert.False(System.IO.File.Exists(path));
    }
}

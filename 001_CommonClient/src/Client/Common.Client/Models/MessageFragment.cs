namespace Common.Client.Abstractions {
    public interface ISessionMessageSender {
        void Send(global::녳.놪 message, bool force = false);
    }

    public interface IMessageHandler {
        void Handle(global::놆.뇁 message);
    }

    public interface IDirectMessageReceiver {
        bool IsReceivingDirectMessages { get; }
    }

    public interface ITrafficStatistics {
        long NbBytesUploaded   { get; }
        long NbBytesDownloaded { get; }
    }

    public interface IScreenViewer<TImage> {
        IScreenDecoder<TImage>   ScreenDecoder  { get; }
        ISessionRecorder<TImage> SessionRecorder { get; }
        TImage                   CurrentOriginalImage { get; }

        System.Threading.CancellationTokenSource framesToDisplayCancellationTokenSource { get; }
        System.Collections.Concurrent.BlockingCollection<global::녳.놉> FramesToDisplay { get; }
        bool DoDisplayFrames { get; set; }
        long NbFrames        { get; set; }
        long LastNbFrames    { get; set; }
        long NbFrameDrops    { get; set; }

        int               SharerWidth      { get; }
        int               SharerHeight     { get; }
        global::녳.놉 LastFrameAdded { get; }

        bool TryAddFrame(global::녳.놉 frame, out long frameNumber);
        void StartDisplayingFrames();
        void StopDisplayingFrames();
    }

    public interface IContainerInfo {
        bool IsContainerChangingSize { get; }
        int ContainerWidth { get; }
        int ContainerHeight { get; }
        bool ScaleToContainer { get; }
    }

    public interface IStatusDescriber {
        string Describe(bool detailed);
    }

    public interface ICaptureState {
        bool IsCapturing { get; }
        int CurrentScreenIndexShared { get; }
    }

    public interface IEventReporter {
        void Report(string eventName, global::놆.뇨 data = null);
    }
}

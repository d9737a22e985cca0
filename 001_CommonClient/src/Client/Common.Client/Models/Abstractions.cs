namespace Common.Client.Abstractions {
    public interface ISessionMessageSender {
        void Send(global::Common.Client.Messages.ChatMessage message, bool force = false);
    }

    public interface IMessageHandler {
        void Handle(global::Common.Client.Message message);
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
        System.Collections.Concurrent.BlockingCollection<global::Common.Client.Messages.ScreenFrame> FramesToDisplay { get; }
        bool DoDisplayFrames { get; set; }
        long NbFrames        { get; set; }
        long LastNbFrames    { get; set; }
        long NbFrameDrops    { get; set; }

        int               SharerWidth      { get; }
        int               SharerHeight     { get; }
        global::Common.Client.Messages.ScreenFrame LastFrameAdded { get; }

        bool TryAddFrame(global::Common.Client.Messages.ScreenFrame frame, out long frameNumber);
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
        void Report(string eventName, global::Common.Client.Function.AnalyticInfo data = null);
    }
}

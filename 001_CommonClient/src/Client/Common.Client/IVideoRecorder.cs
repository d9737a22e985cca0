using System;
using Common.Client;

namespace Common.Client.Abstractions;

public interface IVideoRecorder<TImage> : IDisposable {
    System.Threading.CancellationTokenSource RecordingCancellationTokenSource { get; }
    System.Collections.Concurrent.ConcurrentDictionary<long, IRecordedImage<TImage>> ImagesToRecord { get; }
    long GetCurrentTimestamp();
    void AddImage(long timestamp, IRecordedImage<TImage> image);
    VideoRecordingState RecordingState { get; set; }
    bool IsRecording { get; set; }
    bool CanRecord { get; }
    string FinalDestinationFilePath { get; }
    void Stop(object state);
    bool ChangeState(VideoRecordingState state);
    void WriteImage(IRecordedImage<TImage> image);
    void ReleaseImage(IRecordedImage<TImage> image);
    void Initialize(int width, int height, DateTime startTime);
}

public interface IRecordedImage<TImage> {
    TImage Image { get; set; }
    byte[] RGBArray { get; set; }
    int Width { get; set; }
    int Height { get; set; }
    DateTime Timestamp { get; set; }
    IntPtr Cursor { get; set; }
    float MousePercentageX { get; set; }
    float MousePercentageY { get; set; }
}

public interface ISessionRecorder<TImage> {
    IVideoRecorder<TImage> Recorder { get; }
    void RecordFrame(TImage image, int width, int height);
    IntPtr CurrentCursorHandle { get; }
    float MousePercentageX { get; }
    float MousePercentageY { get; }
}

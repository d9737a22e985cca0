namespace Common.Client.Abstractions {
    public interface IFrameEncoder<TImage> : System.IDisposable {
        System.Action<global::Common.Client.Messages.ScreenFrame> FrameEncoded { get; }

        int Encode(TImage image, long timestamp, bool forceKeyFrame, bool isLastFrame);
        int Encode(byte[] data, int width, int height, long timestamp, bool forceKeyFrame, bool isLastFrame, int stride);
    }

    public interface IScreenEncoder<TImage> : System.IDisposable {
        int Encode(TImage image, long timestamp, bool forceKeyFrame, bool isLastFrame);
        int Encode(byte[] data, int width, int height, long timestamp, bool forceKeyFrame, bool isLastFrame, int stride);
    }

    public interface IScreenDecoder<TImage> : System.IDisposable {
        bool   Decode(byte[] data, int length);
        TImage GetImage(out int width, out int height);
        TImage GetImage(int targetWidth, int targetHeight, out int width, out int height);
    }
}

/*
 * Wraps a native video codec for macOS and builds recording and transcoding on top of it.
 * MacVideoDecoder turns compressed bytes into NSImage frames, and MacVideoEncoder turns CGImage or
 * raw pixel buffers into encoded frames that arrive through a callback. MacFrameEncoder routes
 * those encoded frames to a session handle. MacVideoFileManager runs an ffmpeg executable
 * synchronously to concatenate and re-mux recordings. MacVideoFileWriter queues numbered NSImage
 * frames in a concurrent dictionary and drains them in frame-number order on a writer loop, while
 * a recording state machine decides whether each frame initialises the encoder, starts encoding or
 * is appended.
 */
using System;
using System.IO;
using System.Dynamic;
using System.Collections.Generic;
using System.Linq;

using CoreGraphics;
using AppKit;
using log4net;
using Common.Client;
using Common.Client.Abstractions;
using System.Threading;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using Foundation;

namespace Common.Client.Mac
{
	using File = System.IO.File;

	/// <summary>
	/// Owns one native decoder handle for its whole lifetime: Decode feeds compressed data in, and
	/// GetFrame pulls the most recent decoded picture out.
	/// </summary>
	public class MacVideoDecoder : IScreenDecoder<NSImage>, IDisposable
	{
	    private readonly IntPtr decoderHandle;
	    public MacVideoDecoder()
	    {
	        decoderHandle = NativeVideoCodec.CreateDecoder();
	    }

	    public Boolean Decode(Byte[] data, Int32 length)
	    {
	        return NativeVideoCodec.Decode(decoderHandle, data, length);
	    }

	    public NSImage GetFrame(out Int32 width, out Int32 height)
	    {
	        // The native call returns a pointer to pixel memory and fills in the dimensions;
	        // IntPtr.Zero means no frame is ready, which callers see as null.
	        var frame = NativeVideoCodec.GetDecodedFrame(decoderHandle, out width, out height);
	        if (frame == IntPtr.Zero)
	        {
	            return null;
	        }

	        // CreateImage copies the pixels into a managed array before wrapping them, so the
	        // NSImage does not read the native frame memory afterwards.
	        return CreateImage(frame, width, height);
	    }

	    /// <summary>
	    /// Scaled retrieval is not implemented, so the interface's sized GetImage overload also
	    /// throws NotSupportedException.
	    /// </summary>
	    public NSImage GetFrame(Int32 requestedWidth, Int32 requestedHeight, out int width, out int height)
	    {
	        throw new NotSupportedException();
	    }

	    NSImage IScreenDecoder<NSImage>.GetImage(out Int32 width, out Int32 height) => GetFrame(out width, out height);

	    NSImage IScreenDecoder<NSImage>.GetImage(Int32 targetWidth, Int32 targetHeight, out Int32 width, out Int32 height) => GetFrame(targetWidth, targetHeight, out width, out height);

	    public void Dispose()
	    {
	        Thread.Sleep(1000);
	        NativeVideoCodec.DestroyDecoder(decoderHandle);
	    }

	    /// <summary>
	    /// A single sRGB colour space is created once and shared by every CreateImage call.
	    /// </summary>
	    static readonly CGColorSpace ColorSpace = CGColorSpace.CreateSrgb();
	    private static NSImage CreateImage(IntPtr frame, Int32 width, Int32 height)
	    {
	        NSImage image = null;
	        try
	        {
	            // Four bytes per pixel with no row padding: a 1920x1080 frame copies 1920*1080*4 =
	            // 8,294,400 bytes.
	            var pixels = new Byte[width * height * 4];
	            Marshal.Copy(frame, pixels, 0, width * height * 4);

	            const Int32 bitsPerComponent = 8;
	            const Int32 bitsPerPixel = 4 * bitsPerComponent;
	            // Works out to 4*width, e.g. 32*1920/8 = 7680 bytes per row, so the native frame
	            // must be tightly packed.
	            var bytesPerRow = bitsPerPixel * width / 8;

	            // NoneSkipLast makes the fourth byte of each pixel padding rather than alpha.
	            var alphaInfo = CGImageAlphaInfo.NoneSkipLast;

	            var renderingIntent = CGColorRenderingIntent.Default;

	            using (new NSAutoreleasePool())
	            {
	                using (var provider = new CGDataProvider(pixels))
	                {
	                    using (var cgImage = new CGImage(width, height, bitsPerComponent, bitsPerPixel, bytesPerRow, ColorSpace, alphaInfo, provider, null, true, renderingIntent))
	                    {
	                        image = new NSImage(cgImage, new CGSize(width, height));
	                    }
	                }
	            }
	            return image;
	        }
	        catch (Exception exception)
	        {
	            // A failure is logged and reported as null, the same result as having no frame.
	            Console.WriteLine("Problem while encoding screen: {0}", exception);
	            return null;
	        }
	    }
	}

	/// <summary>
	/// Holds one native encoder handle; encoded output is delivered through the callback given to
	/// the constructor, not through Encode's return value.
	/// </summary>
	public class MacVideoEncoder : IScreenEncoder<CGImage>, IDisposable
	{
	    private readonly IntPtr encoderHandle;
	    /// <summary>
	    /// Keeping the delegate in a field keeps it referenced for as long as the encoder exists,
	    /// so the garbage collector cannot reclaim it while native code may still call it.
	    /// </summary>
	    private readonly Vpx.VpxNative.EncodedFrameCallback callback;
	    /// <summary>
	    /// Reused across calls to the instance TryGetImageBytes; it is reallocated only when the
	    /// image's byte count changes.
	    /// </summary>
	    private Byte[] buffer;

	    /// <summary>
	    /// Leaves encoderHandle as IntPtr.Zero and callback null, so Encode on such an instance
	    /// passes a zero handle to the native codec.
	    /// </summary>
	    public MacVideoEncoder() { }
	    public MacVideoEncoder(Int32 width, Int32 height, Int32 frameRate, Int32 bitRate, Vpx.VpxNative.EncodedFrameCallback frameCallback)
	    {
	        callback = frameCallback;
	        encoderHandle = NativeVideoCodec.CreateEncoder(width, height, frameRate, bitRate, callback);
	    }

	    /// <summary>
	    /// Allocates a fresh array on every call. On failure it returns false, with data left empty
	    /// and width and height left at 0.
	    /// </summary>
	    public static Boolean TryGetImageBytes(NSImage image, out Byte[] data, out Int32 width, out Int32 height)
	    {
	        var success = true;
	        data = new Byte[0];
	        width = 0;
	        height = 0;
	        try
	        {
	            using (new NSAutoreleasePool())
	            {
	                using (var cgImage = image.CGImage)
	                {
	                    // CopyData returns the bytes exactly as the image stores them, so row
	                    // padding and component order follow the source image's layout.
	                    using (var imageData = cgImage.DataProvider.CopyData())
	                    {
	                        data = new Byte[imageData.Length];
	                        width = (Int32)cgImage.Width;
	                        height = (Int32)cgImage.Height;
	                        Marshal.Copy(imageData.Bytes, data, 0, (int)imageData.Length);
	                    }
	                }
	            }
	        }
	        catch (Exception exception)
	        {
	            Serilog.Log.Error(exception, "Problem while decoding NSImage");
	            success = false;
	        }
	         
	        return success;
	    }

	    /// <summary>
	    /// Swaps bytes 0 and 2 of every 4-byte pixel in place, e.g. B,G,R,A becomes R,G,B,A. data
	    /// must hold at least width*height*4 bytes, because the pointer accesses are not
	    /// bounds-checked.
	    /// </summary>
	    public static unsafe void SwapRedAndBlue(Byte[] data, Int32 width, Int32 height)
	    {
	        try
	        {
	            // Pinning keeps the garbage collector from moving the array while the raw pointer
	            // is in use.
	            fixed (Byte* pixels = data)
	            {
	                for (var index = 0; index < height * width * 4; index += 4)
	                {
	                    var third = pixels[index + 2];
	                    var second = pixels[index + 1];
	                    var first = pixels[index];

	                    pixels[index] = third;
	                    pixels[index + 1] = second;
	                    pixels[index + 2] = first;
	                }
	            }
	        }
	        catch (Exception exception)
	        {
	            Serilog.Log.Error(exception, "Problem while decoding NSImage");
	        }
	    }

	    /// <summary>
	    /// Returns the shared buffer rather than a copy, so the next call overwrites data; a caller
	    /// must finish using it before extracting another frame.
	    /// </summary>
	    public Boolean TryGetImageBytes(CGImage image, out Byte[] data, out Int32 width, out Int32 height)
	    {
	        var success = true;
	        data = new Byte[0];
	        width = 0;
	        height = 0;
	        try
	        {
	            using (new NSAutoreleasePool())
	            {
	                using (var imageData = image.DataProvider.CopyData())
	                {
	                    if (buffer == null || buffer.Length != (int)imageData.Length)
	                    {
	                        buffer = new Byte[imageData.Length];
	                    }

	                    data = buffer; 
	                    width = (Int32)image.Width;
	                    height = (Int32)image.Height;

	                    Marshal.Copy(imageData.Bytes, buffer, 0, (int)imageData.Length);
	                }
	            }
	        }
	        catch (Exception exception)
	        {
	            Serilog.Log.Error(exception, "Problem while decoding NSImage");
	            success = false;
	        }

	        return success;
	    }

	    /// <summary>
	    /// Passes image.BytesPerRow as the stride, so padded rows reach the native encoder with
	    /// their real row length; -1 means the pixel bytes could not be extracted.
	    /// </summary>
	    public Int32 Encode(CGImage image, Int64 timestamp, Boolean forceKeyFrame, Boolean flush)
	    {
	        if (this.TryGetImageBytes(image, out Byte[] data, out Int32 width, out Int32 height))
	        {
	            return NativeVideoCodec.Encode(encoderHandle, data, width, height, timestamp, forceKeyFrame, flush, (int)image.BytesPerRow);
	        }

	        return -1;
	    }

	    /// <summary>
	    /// The caller supplies the stride, e.g. width*4 for tightly packed 4-byte pixels.
	    /// </summary>
	    public Int32 Encode(Byte[] data, Int32 width, Int32 height, Int64 timestamp, Boolean forceKeyFrame, Boolean flush, Int32 stride)
	    {
	        return NativeVideoCodec.Encode(encoderHandle, data, width, height, timestamp, forceKeyFrame, flush, stride);
	    }

	    public void Dispose()
	    {
	        Thread.Sleep(1000);
	        NativeVideoCodec.DestroyEncoder(encoderHandle);
	    }
	}

	/// <summary>
	/// Every ffmpeg call runs the executable at /Applications/ffmpeg and blocks until it exits.
	/// </summary>
	public class MacVideoFileManager : VideoFileManager
	{
	    public MacVideoFileManager() { }

	    /// <summary>
	    /// Wraps the value in double quotes and backslash-escapes embedded quotes so that a path
	    /// with spaces stays one argument; null becomes "", and a"b becomes "a\"b".
	    /// </summary>
	    private static String QuoteArgument(String value)
	    {
	        return "\"" + (value ?? String.Empty).Replace("\"", "\\\"") + "\"";
	    }

	    /// <summary>
	    /// Places the file on the Desktop; role is not used. Overwrite returns the path unchanged
	    /// only for .mkv names. Otherwise a counter is added until the name is free: if rec.mkv and
	    /// rec (1).mkv both exist, the result is rec (2).mkv. Each candidate is rebuilt from the
	    /// original name, so suffixes never stack.
	    /// </summary>
	    public override String GetRecordingFilePath(ConnectionSettings.ConnectionRole role, String fileName, Boolean overwrite = false)
	    {
	        var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), fileName);
	        if (overwrite && filePath.EndsWith(".mkv"))
	        {
	            return filePath;
	        }

	        var candidate = filePath;
	        var counter = 0;
	        while (File.Exists(candidate))
	        {
	            counter++;
	            candidate = Path.GetDirectoryName(filePath) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(filePath) + " ("
	                 + counter + ")" + Path.GetExtension(filePath);
	        }

	        return candidate;
	    }

	    /// <summary>
	    /// Checks that every entry exists as a file or directory, then feeds ffmpeg a concat list
	    /// on stdin. Success means the output file exists; ffmpeg's exit code is only logged.
	    /// </summary>
	    public override Boolean CombineFiles(List<String> files, out String destination)
	    {
	        destination = "";
	        if (files == null || files.Count == 0)
	        {
	            Serilog.Log.Error("No files or folder received for combination");
	            return false;
	        }

	        Serilog.Log.Debug("Combining files and folders: ", String.Join(", ", files));

	        foreach (var file in files)
	        {
	            if (!File.Exists(file) && !Directory.Exists(file))
	            {
	                Serilog.Log.Error("File or directory does not exist: ", file);
	                return false;
	            }
	        }

	        // The random name already has its own extension, so the result looks like name.ext.mkv
	        // inside the temp directory.
	        destination = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + ".mkv";
	        if (File.Exists(destination))
	        {
	            Serilog.Log.Debug("Files to combine have same path as temp file", destination);
	            File.Delete(destination);
	        }

	        // Builds one line per entry; a directory points at its own concat.txt, e.g. folder
	        // /tmp/seg gives "file file:/tmp/seg/concat.txt", while /tmp/a.mkv gives "file
	        // file:/tmp/a.mkv".
	        var fileList = string.Join("\n",
	            files.Select(file => "file file:" + Path.GetDirectoryName(file) + "/" + Path.GetFileName(file) + (Directory.Exists(file) ? "/concat.txt" : "")));

	        // "-i -" reads the list from stdin, which is why pipe is whitelisted; "-safe 0" lets
	        // the list use absolute paths.
	        var arguments = "-loglevel quiet -f concat -safe 0 -protocol_whitelist file,pipe -i - " + QuoteArgument(destination);

	        try
	        {
	            using var process = new System.Diagnostics.Process
	            {
	                StartInfo = new System.Diagnostics.ProcessStartInfo
	                {
	                    FileName = "/Applications/ffmpeg",
	                    Arguments = arguments,
	                    UseShellExecute = false,
	                    RedirectStandardOutput = false,
	                    RedirectStandardInput = true,
	                    CreateNoWindow = true,
	                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
	                }
	            };

	            process.Start();
	            process.StandardInput.Write(fileList);
	            // Closing stdin marks the end of the list; without it ffmpeg would keep waiting
	            // for more input and WaitForExit would not return.
	            process.StandardInput.Close();
	            process.WaitForExit();
	            Serilog.Log.Debug("Process exited with code {0}", process.ExitCode);
	            return File.Exists(destination);
	        }
	        catch (Exception e)
	        {
	            Serilog.Log.Error(e, "Problem while combining files: " + string.Join(", ", files) + " into destination file");
	            return false;
	        }
	    }

	    /// <summary>
	    /// Uses the folder's concat.txt directly as ffmpeg's list file and names the output after
	    /// the folder, e.g. /x/session1 becomes &lt;temp&gt;/session1.mkv, removing any earlier
	    /// file with that name first.
	    /// </summary>
	    public override Boolean CombineFolder(String folder, out String destination)
	    {
	        destination = "";
	        Serilog.Log.Debug("Combining folder: {0}", folder);

            if (!Directory.Exists(folder))
	        {
	            Serilog.Log.Error("Directory does not exist: {0}", folder);
	            return false;
	        }

            var fileName = Path.GetFileName(folder) + ".mkv";
            destination = Path.Combine(Path.GetTempPath(), fileName);
	        if (File.Exists(destination))
	        {
	            Serilog.Log.Debug("Files to combine have same path as temp file", destination);
	            File.Delete(destination);
	        }

            var arguments = "-loglevel quiet -f concat -safe 0 -protocol_whitelist file,pipe -i " + QuoteArgument(Path.GetDirectoryName(folder) + "/" + Path.GetFileName(folder) + "/concat.txt") + " " + QuoteArgument(destination);

	        try
	        {
	            using var process = new System.Diagnostics.Process
	            {
	                StartInfo = new System.Diagnostics.ProcessStartInfo
	                {
	                    FileName = "/Applications/ffmpeg",
	                    Arguments = arguments,
	                    UseShellExecute = false,
	                    RedirectStandardOutput = false,
	                    CreateNoWindow = true,
	                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
	                }
	            };

	            process.Start();
	            process.WaitForExit();
	            Serilog.Log.Debug("Process exited with code {0}", process.ExitCode);
	            return File.Exists(destination);
	        }
	        catch (Exception e)
	        {
	            Serilog.Log.Error("Problem while combining directory: {0}" + folder + " into destination file", e);
	            return false;
	        }
	    }

	    /// <summary>
	    /// Requires an existing .mkv input and an existing destination directory. Unlike the
	    /// combine methods, success here is ffmpeg exiting with code 0.
	    /// </summary>
	    public override Boolean TranscodeFile(String inputFile, String destinationDirectory)
	    {
	        Serilog.Log.Debug("Transcoding input file (to original width/height): {0}", inputFile);

	        if (string.IsNullOrEmpty(inputFile) || !File.Exists(inputFile))
	        {
	            Serilog.Log.Error("No video file received, or does not exist: ", inputFile);
	            return false;
	        }

	        if (!inputFile.EndsWith(".mkv"))
	        {
	            Serilog.Log.Error("Video file does not have correct .mkv extension: ", inputFile);
	            return false;
	        }

	        if (!Directory.Exists(destinationDirectory))
	        {
	            Serilog.Log.Error("Destination directory does not exist: ", destinationDirectory);
	            return false;
	        }

	        // The output keeps the input's file name, e.g. /tmp/a.mkv with destination /out is
	        // written to /out/a.mkv.
	        var arguments = "-i " + QuoteArgument(inputFile) + " -loglevel quiet " + QuoteArgument(destinationDirectory + "/" + Path.GetFileName(inputFile));

	        try
	        {
	            using var process = new System.Diagnostics.Process
	            {
	                StartInfo = new System.Diagnostics.ProcessStartInfo
	                {
	                    FileName = "/Applications/ffmpeg",
	                    Arguments = arguments,
	                    UseShellExecute = false,
	                    RedirectStandardOutput = false,
	                    CreateNoWindow = true,
	                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
	                }
	            };

	            process.Start();
	            process.WaitForExit();
	            Serilog.Log.Debug("Process exited with code {0}", process.ExitCode);
	            return process.ExitCode == 0;
	        }
	        catch (Exception e)
	        {
	            Serilog.Log.Error("Problem while transcoding file: {0}" + inputFile + " into destination file", e);
	            return false;
	        }
	    }
	}

	public partial class MacVideoFileWriter : IVideoFileWriter<NSImage>, IDisposable
	{
	    private Boolean disposed;
	    private const String TempDirectoryName = "temp";

	    private readonly String destinationDirectory;
	    private String tempFilePath;
	    private IntPtr encoderHandle;
        /// <summary>
        /// encoder performs the actual frame encoding, while a non-zero encoderHandle is what makes
        /// CanRecord true.
        /// </summary>
        private IFrameEncoder<CGImage> encoder;
        public CancellationTokenSource RecordingCancellationTokenSource { get; private set; }
        /// <summary>
        /// Keyed by frame number: producers call NextFrameNumber and then AddImage, and the writer
        /// loop takes only the entry equal to nextFrameToWrite.
        /// </summary>
        public ConcurrentDictionary<long, RecordedImage<NSImage>> ImagesToRecord { get; private set; }
        private DateTime recordingStartTime;
        /// <summary>
        /// Holds the last timestamp written before a pause; it is added to later timestamps so the
        /// stream continues on from that point after resuming.
        /// </summary>
        private Int64 pausedTimestampOffset;
        private Int64 lastTimestamp;

        private readonly Thread writerThread;
        /// <summary>
        /// Counts WriteImage calls in flight; ReleaseEncoder and Dispose wait for it to drop to
        /// zero before touching the encoder.
        /// </summary>
        private Int64 pendingWrites;
        private Int64 nextFrameToWrite;
        private Int64 frameCounter;

        private VideoRecordingState recordingState;

        public Int64 NextFrameNumber()
	    {
	        // Returns the value after incrementing, so after a reset to 0 the first number handed
	        // out is 1.
	        return Interlocked.Increment(ref frameCounter);
	    }

	    public void AddImage(Int64 frameNumber, RecordedImage<NSImage> image)
	    {
	        // A second image under the same frame number replaces the first.
	        ImagesToRecord.AddOrUpdate(frameNumber, image, (key, existing) => image);
	    }

	    public VideoRecordingState RecordingState
	    {
	        get
	        {
	            return recordingState;
	        }
	        set
	        {
	            recordingState = value;

	            // Stopping resets both counters and drops all queued images; the other states only
	            // store the new value.
	            if (recordingState.Equals(VideoRecordingState.NotRecording))
	            {
	                Interlocked.Exchange(ref frameCounter, 0);
	                Interlocked.Exchange(ref nextFrameToWrite, 0);
	                ImagesToRecord.Clear();
	            }
	        }
	    }

	    private ManualResetEvent recordingEvent;
	    private Boolean isRecording;
	    /// <summary>
	    /// Signals or resets recordingEvent. While it is reset, each pass of the writer loop waits
	    /// up to five seconds before checking again.
	    /// </summary>
	    public Boolean IsRecording
	    {
	        get { return isRecording; }
	        set
	        {
	            isRecording = value;
	            if (isRecording)
	            {
	                recordingEvent.Set();
	            }
	            else
	            {
	                recordingEvent.Reset();
	            }
	        }
	    }

	    public Boolean CanRecord => encoderHandle != IntPtr.Zero;
	    public string FinalDestinationFilePath
	    {
	        get
	        {
	            // Keeps the temp file's base name and places it in destinationDirectory with .mkv,
	            // e.g. temp /t/rec42.tmp becomes <destination>/rec42.mkv.
	            var fileName = Path.GetFileNameWithoutExtension(tempFilePath);
	            return Path.Combine(destinationDirectory, fileName + ".mkv");
	        }
	    }

	    private void ProcessImages()
	    {
	        while (!RecordingCancellationTokenSource.IsCancellationRequested)
	        {
	            try
	            {
	                // The wait times out even when the event is unsignalled, so cancellation is
	                // re-checked at least every five seconds while paused.
	                recordingEvent.WaitOne(5000);

	                var frameNumber = Interlocked.Read(ref nextFrameToWrite);

	                // Frames are written strictly in order: if the next number has not arrived,
	                // the loop goes round again and later frames stay queued.
	                if (!ImagesToRecord.TryGetValue(frameNumber, out var image))
	                {
	                    continue;
	                }

	                var record = (NSImageRecord)image;

	                if (!VideoRecordingState.GoingToRecord.Equals(RecordingState)
	                    && !VideoRecordingState.Recording.Equals(RecordingState))
	                {
	                    // When not recording, the frame stays in the dictionary rather than being
	                    // dropped.
	                    continue;
	                }

	                ImagesToRecord.TryRemove(frameNumber, out _);

	                // The increment is balanced by the decrement in WriteImage's finally block;
	                // nextFrameToWrite advances only after the write returns.
	                Interlocked.Increment(ref pendingWrites);
	                WriteImage(record);
	                Interlocked.Increment(ref nextFrameToWrite);
	            }
	            catch (OperationCanceledException)
	            {
	                Logger.Info("File writing thread has been cancelled gracefully");
	            }
	            catch (ThreadAbortException)
	            {
	                Logger.Info("File writing thread has been canceled, exiting");
	            }
	            catch (Exception e)
	            {
	                Logger.Error("Problem while processing raw images", e);
	            }
	        }
	    }


	    private void RunWriterThread()
	    {
	        ProcessImages();
	    }

	    public void WriteImage(object state)
	    {
	        var record = state as NSImageRecord;

	        using (new NSAutoreleasePool())
	        {
	            try
	            {
	                // An early return still runs the finally block, so the pending count stays
	                // balanced and the image is released.
	                record.Prepare();
	                if (!MacVideoEncoder.TryGetImageBytes(record.Image, out var data, out var width, out var height))
	                {
	                    Serilog.Log.Error("Could not get byte array from image");
	                    return;
	                }

	                record.RGBArray = data;

	                switch (RecordingState)
	                {
	                    // The first GoingToRecord frame without a recorder only initialises the
	                    // encoder and is not encoded here; a later one calls BeginEncoding, which
	                    // switches to Recording.
	                    case VideoRecordingState.GoingToRecord:
	                        if (!CanRecord)
	                        {
	                            InitializeEncoder(record.Width, record.Height, record.Timestamp);
	                        }
	                        else
	                        {
	                            BeginEncoding(record);
	                        }
	                        break;
	                    case VideoRecordingState.Recording:
	                        EncodeImage(record);
	                        break;
	                    default:
	                        break;
	                }
	            }
	            catch (Exception e)
	            {
	                Console.WriteLine("Problem while writing file: {0}", e);
	            }
	            finally
	            {
	                Interlocked.Decrement(ref pendingWrites);
	                // The image is disposed after every attempt, so callers must not use an
	                // NSImage after queueing it.
	                record?.Image?.Dispose();
	            }
	        }
	    }

	    public void EncodeImage(RecordedImage<NSImage> image)
	    {
	        MacVideoEncoder.SwapRedAndBlue(image.RGBArray, image.Width, image.Height);
	        // The cast truncates to whole milliseconds before scaling by 1,000,000: 1.5 s after
	        // the start gives 1,500,000,000, and with a pause offset of 2,000,000,000 it gives
	        // 3,500,000,000.
	        lastTimestamp = (Int64)(image.Timestamp - recordingStartTime).TotalMilliseconds * 1000L * 1000L + pausedTimestampOffset;
            // The stride is given as width*4, which treats RGBArray rows as tightly packed 4-byte
            // pixels.
            encoder.Encode(image.RGBArray, image.Width, image.Height, lastTimestamp, false, false, image.Width * 4);
	    }

	    /// <summary>
	    /// Anchors time zero at this frame and jumps nextFrameToWrite to the current counter,
	    /// skipping any lower-numbered frames still queued. For example, with the counter at 40 the
	    /// writer expects 41 once this call returns, because ProcessImages then increments it.
	    /// </summary>
	    public void BeginEncoding(RecordedImage<NSImage> image)
	    {
	        RecordingState = VideoRecordingState.Recording;

	        recordingStartTime = image.Timestamp;
	        Interlocked.Exchange(ref nextFrameToWrite, frameCounter);
	        EncodeImage(image);
	    }

	    /// <summary>
	    /// Only the NotRecording path can return false, when the output file is missing; Recording
	    /// and any other state change nothing and return true.
	    /// </summary>
	    public Boolean SetRecordingState(VideoRecordingState state)
	    {
	        switch (state)
	        {
	            case VideoRecordingState.GoingToRecord:
	                RecordingState = VideoRecordingState.GoingToRecord;
	                IsRecording = true;
	                break;
	            case VideoRecordingState.Paused:
	                RecordingState = VideoRecordingState.Paused;
	                IsRecording = false;
	                // Resumed frames are timed from a new start frame, so adding the last
	                // timestamp makes them continue on from where the pause began.
	                pausedTimestampOffset = lastTimestamp;
	                break;
	            case VideoRecordingState.NotRecording:
	                RecordingState = VideoRecordingState.NotRecording;
	                IsRecording = false;
	                ReleaseEncoder();
	                return MoveOutputFile();
	        }
	        return true;
	    }

	    /// <summary>
	    /// Waits in 500 ms steps for in-flight writes, so the encoder is not disposed in the middle
	    /// of an encode; the zeroed handle then makes CanRecord false.
	    /// </summary>
	    private void ReleaseEncoder()
	    {
	        while (Interlocked.Read(ref pendingWrites) > 0)
	        {
	            Thread.Sleep(500);
	        }

	        encoder?.Dispose();

	        if (CanRecord)
	        {
	            NativeVideoCodec.DestroyRecorder(encoderHandle);
	        }

	        encoderHandle = IntPtr.Zero;
	        recordingStartTime = DateTime.MinValue;
	    }

	    /// <summary>
	    /// Copies with overwrite and then deletes the temp file, so an existing file at the final
	    /// path is replaced; the destination directory is created if needed.
	    /// </summary>
	    private Boolean MoveOutputFile()
	    {
	        if (File.Exists(tempFilePath))
	        {
	            Directory.CreateDirectory(destinationDirectory); 
	            File.Copy(tempFilePath, FinalDestinationFilePath, true);
	            File.Delete(tempFilePath);
	            return true;
	        }

	        Logger.Error("Could not find x264 output file: " + tempFilePath + " into destination file");
	        return false;
	    }

	    private static readonly ILog Logger = LogManager.GetLogger("Write to file");

	    #region IDisposable Member

	    public void Dispose()
	    {
	        Dispose(true);
	        GC.SuppressFinalize(this);
	    }

	    protected virtual void Dispose(Boolean disposing)
	    {
	        if (disposed)
	        {
	            return;
	        }

	        if (disposing)
	        {
	            // Cancelling before setting the event means the writer loop, once woken, sees the
	            // cancellation and exits, so Join can return.
	            RecordingCancellationTokenSource.Cancel();

	            while (Interlocked.Read(ref pendingWrites) > 0)
	            {
	                Thread.Sleep(500);
	            }

	            recordingEvent.Set();
	            writerThread?.Join();
	        }

	        // Native resources are released whether or not Dispose was called with disposing set
	        // to true.
	        encoder?.Dispose();

	        if (CanRecord)
	        {
	            NativeVideoCodec.DestroyRecorder(encoderHandle);
	        }

	        disposed = true;
	    }
	    #endregion
	}

	/// <summary>
	/// Adapts MacVideoEncoder so that each encoded frame is sent to a native session.
	/// </summary>
	public class MacFrameEncoder : IFrameEncoder<CGImage>, IDisposable
	{
	    private Boolean disposed;
	    private readonly MacVideoEncoder encoder;

        /// <summary>
        /// Process-wide values shared by all instances and accessed only through Interlocked; the
        /// encode paths here never change them.
        /// </summary>
        private static long secondaryCounter = 0;
        private static long primaryCounter = 0;

        public static void SetCounters(long primary, long secondary)
        {
            Interlocked.Exchange(ref primaryCounter, primary);
            Interlocked.Exchange(ref secondaryCounter, secondary);
        }

        public static long GetPrimaryCounter()
        {
            return Interlocked.Read(ref primaryCounter);
        }

        public static long GetSecondaryCounter()
        {
            return Interlocked.Read(ref secondaryCounter);
        }

        private Action<global::Common.Client.Messages.ScreenFrame> frameEncoded;
	    public Action<global::Common.Client.Messages.ScreenFrame> FrameEncoded
	    {
	        get
	        {
	            return frameEncoded;
	        }
	        private set
	        {
	            frameEncoded = value;
	        }
	    }

	    public MacFrameEncoder(IntPtr sessionHandle, Int32 width, Int32 height, Int32 frameRate, Int32 bitRate)
	    {
	        // The callback captures sessionHandle; with a zero handle every encoded frame is
	        // discarded, and lastPartition is ignored.
	        encoder = new MacVideoEncoder(width, height, frameRate, bitRate, (data, length, isKeyFrame, timestamp, lastPartition) =>
	        {
	            if (sessionHandle != IntPtr.Zero)
	            {
	                NativeVideoCodec.SendEncodedFrame(sessionHandle, data, length, isKeyFrame, timestamp);
	            }
	        });
	    }

	    public Int32 Encode(CGImage image, Int64 timestamp, Boolean forceKeyFrame, Boolean flush)
	    {
            return encoder.Encode(image, timestamp, forceKeyFrame, flush);
	    }


	    public Int32 Encode(Byte[] data, Int32 width, Int32 height, Int64 timestamp, Boolean forceKeyFrame, Boolean flush, Int32 stride)
	    {
	        return encoder.Encode(data, width, height, timestamp, forceKeyFrame, flush, stride);
	    }

	    #region IDisposable Member

	    public void Dispose()
	    {
	        Dispose(true);
	        GC.SuppressFinalize(this);
	    }

	    protected virtual void Dispose(Boolean disposing)
	    {
	        if (disposed)
	        {
	            return;
	        }

	        if (disposing)
	        {
	            // The inner encoder's Dispose blocks for a second before destroying its native
	            // handle.
	            encoder?.Dispose();
	        }

	        disposed = true;
	    }
	    #endregion
	}
}

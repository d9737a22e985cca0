using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace Common.Client.Mac
{
	/// <summary>
	/// The set-up half of the file writer: its writer thread, and the VP8 encoder and WebM file that each
	/// recording opens in the temporary folder before it is moved to the destination folder.
	/// </summary>
	public partial class MacVideoFileWriter
	{
		private const Int32 FrameRate = 15;
		private const Int32 BitRate = 1500 * 1000;

		public MacVideoFileWriter(String destinationDirectory)
		{
			this.destinationDirectory = destinationDirectory;
			RecordingCancellationTokenSource = new CancellationTokenSource();
			ImagesToRecord = new ConcurrentDictionary<long, RecordedImage<AppKit.NSImage>>();
			recordingEvent = new ManualResetEvent(false);

			writerThread = new Thread(RunWriterThread) { IsBackground = true, Name = "Video file writer" };
			writerThread.Start();
		}

		/// <summary>
		/// Opens a new WebM file, named after the recording's first image, under "temp" in the temporary folder,
		/// and the encoder that writes into it.
		/// </summary>
		private void InitializeEncoder(Int32 width, Int32 height, DateTime timestamp)
		{
			var tempDirectory = Path.Combine(Path.GetTempPath(), TempDirectoryName);
			Directory.CreateDirectory(tempDirectory);
			tempFilePath = Path.Combine(tempDirectory, "Recording_" + timestamp.ToString("yyyyMMdd_HHmmss_fff") + ".webm");

			encoderHandle = NativeVideoCodec.CreateRecorder(tempFilePath, width, height, FrameRate);
			if (!CanRecord)
			{
				Logger.Error("Could not create video file: " + tempFilePath);
				return;
			}

			encoder = new MacFrameEncoder(encoderHandle, width, height, FrameRate, BitRate);
		}
	}
}

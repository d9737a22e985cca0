using System;

namespace Common.Client.Mac
{
	/// <summary>
	/// Records numbered images of a session into a video file while its state says so.
	/// </summary>
	public interface IVideoFileWriter<TImage> : IDisposable
	{
		VideoRecordingState RecordingState { get; set; }

		/// <summary>A new number for the next image to add.</summary>
		Int64 NextFrameNumber();

		void AddImage(Int64 frameNumber, RecordedImage<TImage> image);

		/// <summary>Goes to record, pauses, or stops and moves the file to its destination.</summary>
		Boolean SetRecordingState(VideoRecordingState state);
	}
}

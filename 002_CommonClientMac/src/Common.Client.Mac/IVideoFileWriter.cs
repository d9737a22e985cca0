using System;

namespace Common.Client.Mac
{
	/// <summary>
	/// Records numbered images of a session into a video file while its state says so.
	/// </summary>
	public interface IVideoFileWriter<TImage>
	{
		VideoRecordingState RecordingState { get; }

		/// <summary>A new number for the next image to add.</summary>
		Int64 NextFrameNumber();

		void AddImage(Int64 frameNumber, RecordedImage<TImage> image);
	}
}

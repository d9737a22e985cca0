using System;

namespace Common.Client.Mac
{
	/// <summary>
	/// Records a viewed screen session: the file writer that records its images, where the mouse is on the
	/// viewed screen and the image the viewer shows.
	/// </summary>
	public class ScreenSessionRecorder<TImage>
	{
		public IVideoFileWriter<TImage> Recorder { get; }

		public Single MousePercentageX { get; set; }

		public Single MousePercentageY { get; set; }

		public TImage CurrentViewImage { get; private set; }

		public Int32 CurrentViewWidth { get; private set; }

		public Int32 CurrentViewHeight { get; private set; }

		public ScreenSessionRecorder(IVideoFileWriter<TImage> recorder)
		{
			Recorder = recorder;
		}

		/// <summary>Keeps the image the viewer shows now, and its size.</summary>
		public void AddCurrentViewImage(TImage image, Int32 width, Int32 height)
		{
			CurrentViewImage = image;
			CurrentViewWidth = width;
			CurrentViewHeight = height;
		}
	}
}

using System;
using Common.Client.Abstractions;

namespace Common.Client.Mac
{
	/// <summary>
	/// An image of the session to record, with its time and where the mouse was on it.
	/// </summary>
	public class RecordedImage<TImage> : IRecordedImage<TImage>
	{
		public TImage Image { get; set; }

		public Byte[] RGBArray { get; set; }

		public Int32 Width { get; set; }

		public Int32 Height { get; set; }

		public DateTime Timestamp { get; set; }

		public IntPtr Cursor { get; set; }

		public Single MousePercentageX { get; set; }

		public Single MousePercentageY { get; set; }
	}
}

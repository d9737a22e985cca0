using AppKit;

namespace Common.Client.Mac
{
	/// <summary>
	/// A recorded screen image of the Mac viewer.
	/// </summary>
	public class NSImageRecord : RecordedImage<NSImage>
	{
		/// <summary>
		/// Readies the image for writing: draws the cursor on it where the mouse was.
		/// </summary>
		public void Prepare()
		{
			CursorHelper.LoadCursors();
			var imageWithCursor = CursorHelper.OverlayCursor(Image, CursorHelper.WhiteCursor, MousePercentageX, MousePercentageY);
			if (imageWithCursor == null)
			{
				return;
			}

			Image.Dispose();
			Image = imageWithCursor;
		}
	}
}

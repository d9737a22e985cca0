using AppKit;
using CoreGraphics;

namespace Common.Client.Mac
{
	/// <summary>
	/// A cursor as the client draws it: its image and the hot spot it points with (origin top left).
	/// </summary>
	public class ClientCursor
	{
		public NSImage Image { get; }

		public CGPoint HotSpot { get; }

		public ClientCursor( NSCursor cursor )
		{
			Image = cursor.Image;
			HotSpot = cursor.HotSpot;
		}
	}
}

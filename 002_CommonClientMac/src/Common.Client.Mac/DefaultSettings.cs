namespace Common.Client.Mac
{
	/// <summary>
	/// Fixed names the Mac client uses: NSCursor class selectors, notification and thread names, log formats.
	/// </summary>
	public static class DefaultSettings
	{
		public const string ResizeUpDownSelector = "resizeUpDownCursor";

		public const string ResizeLeftRightSelector = "resizeLeftRightCursor";

		public const string DragCopyCursorSelector = "dragCopyCursor";

		public const string DragLinkSelector = "dragLinkCursor";

		public const string IsRecordingEvent = "IsRecording";

		public const string FrameDecoderThreadName = "Frame Decoder";

		public const string LogTimeFormat = "HH:mm:ss.fff";
	}
}

namespace Common.Client.Mac
{
	/// <summary>
	/// Log texts of the cursor helpers.
	/// </summary>
	public static class CoreIosResources
	{
		public static string LCouldNotLoadSystemCursors => "Could not load the system cursors";

		public static string LCursorIdentifierFailure => "Could not identify the system cursor";

		public static string LCursorOverlayDrawFailure => "Could not draw the cursor over the screen image";

		public static string LCursorOverlaySystemCursorFailure => "Could not overlay the system cursor";
	}

	/// <summary>
	/// Log texts of the client services.
	/// </summary>
	public static class CommonClientResources
	{
		public static string LProductUuidCouldNotBeRetrieved => "The product UUID could not be retrieved";
	}

	/// <summary>
	/// Log texts of the Mac client.
	/// </summary>
	public static class ClientMacResources
	{
		public static string LError => "Error";

		public static string LCouldNotDecodeFrame => "Could not decode the frame";
	}
}

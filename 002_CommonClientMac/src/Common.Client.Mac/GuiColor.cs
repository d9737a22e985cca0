namespace Common.Client.Mac
{
	/// <summary>
	/// A colour as the GUI gives it: red, green, blue and alpha from 0 to 1.
	/// </summary>
	public struct GuiColor
	{
		public float R { get; set; }

		public float G { get; set; }

		public float B { get; set; }

		public float A { get; set; }
	}
}

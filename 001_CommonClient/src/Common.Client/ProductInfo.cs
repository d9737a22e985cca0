namespace Common.Client
{
	/// <summary>
	/// The product's name, shown in dialog titles, texts and the user agent.
	/// </summary>
	public static class ProductInfo
	{
		public const string Name = "Supremo";
	}
}

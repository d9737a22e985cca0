namespace Common.Client.Mac
{
	/// <summary>
	/// Base of the platform helpers that hash the machine's details into a unique id.
	/// </summary>
	public abstract class HashHelperBase
	{
	}
}

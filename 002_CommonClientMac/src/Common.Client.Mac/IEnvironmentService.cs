namespace Common.Client.Mac
{
	/// <summary>
	/// What the client reads from the machine it runs on, and its configuration values.
	/// </summary>
	public interface IEnvironmentService
	{
	}
}

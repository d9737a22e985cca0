namespace Common.Client.Mac
{
	/// <summary>
	/// Base of the models that the views observe; TImage is the platform's image type.
	/// </summary>
	public abstract class ObservableModelBase<TImage>
	{
	}
}

namespace SupremoCS.Common
{
    /// <summary>
    /// The customization info of a client, carried serialized by CustomizationInfoMessage.
    /// </summary>
    public class CustomizationInfo
    {
    }
}

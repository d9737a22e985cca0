namespace Common.Client.Config
{
    /// <summary>What the running client lends to the variables of its configuration texts.</summary>
    public class ClientContext
    {
        /// <summary>The folder that relative file paths of FileVersion, FileLine and Ini variables start from (the current folder when empty).</summary>
        public string BaseDirectory { get; set; }
    }
}

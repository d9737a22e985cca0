namespace Common.Streaming
{
    /// <summary>
    /// Video quality levels. CaptureConfig scales the captured size by Math.Sqrt((short)quality) / 10,
    /// so each level is a square: VeryHigh keeps the full size, each lower step 0.2 of it less.
    /// </summary>
    public enum VideoQuality : short
    {
        Uninitialized = 0,
        VeryLow = 4,
        Low = 16,
        Medium = 36,
        High = 64,
        VeryHigh = 100,
        Automatic = 101
    }
}

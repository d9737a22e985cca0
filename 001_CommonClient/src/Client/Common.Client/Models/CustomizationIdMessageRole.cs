namespace Common.Client.Messages {
    public enum CustomizationIdMessageRole : byte {
        Viewer = 1,
        Sharer = 2
    }
}

namespace Common.Client.OS {
    public enum SystemDialogCriticity {
        Information,
        Warning,
        Error
    }
}

namespace Common.Client.Models;

public enum ClipboardContentType : byte {
    Text          = 0,
    Audio         = 1,
    Image         = 2,
    FileDropList  = 3
}

namespace Common.Client;

public enum SharerInfoMessageType : byte {
    Request = 1,
    Answer = 2
}

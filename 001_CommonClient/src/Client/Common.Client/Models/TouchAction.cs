namespace Common.Client.Models;

public enum TouchAction : byte {
    Unknown = 0,
    Move = 1,
    Down = 2,
    Up = 3,
    Pointer2Down = 4,
    Pointer2Up = 5,
    Pointer3Down = 6,
    Pointer3Up = 7,
    Scroll = 8
}

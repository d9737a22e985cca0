namespace Common.Client;

/// <summary>Windows virtual-key codes (SendCommand carries one as an int).</summary>
public enum WindowsKeys {
    None = 0,
    Back = 0x08,
    Tab = 0x09,
    Return = 0x0D,
    ShiftKey = 0x10,
    ControlKey = 0x11,
    Menu = 0x12,
    Escape = 0x1B,
    Space = 0x20,
    Delete = 0x2E,
    LWin = 0x5B,
    RWin = 0x5C
}

namespace obrenix.allinone.common.Enum
{
    /// <summary>
    /// The button function byte of a keyboard key assignment (the driver's AssignShortcut).
    /// </summary>
    public enum KeyFunction : byte
    {
        KeyBoardKey = 17
    }
}

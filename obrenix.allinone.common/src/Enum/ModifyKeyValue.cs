namespace obrenix.allinone.common.Enum
{
    /// <summary>
    /// Modifier bits, combined with OR into one byte.
    /// </summary>
    [Flags]
    public enum ModifyKeyValue : byte
    {
        Ctrl = 1,
        Shift = 2,
        Alt = 4,
        Win = 8
    }
}

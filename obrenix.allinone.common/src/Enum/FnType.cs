namespace obrenix.allinone.common.Enum
{
    /// <summary>
    /// The modifier byte given to buttons assigned the Fn function.
    /// </summary>
    public enum FnType : byte
    {
        Default
    }
}

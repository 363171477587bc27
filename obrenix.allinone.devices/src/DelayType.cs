namespace obrenix.allinone.devices.MOJO7
{
    /// <summary>
    /// How a recorded macro step gets its delay: the set value, or the measured gap.
    /// </summary>
    public enum DelayType
    {
        Fixed,
        Auto
    }
}

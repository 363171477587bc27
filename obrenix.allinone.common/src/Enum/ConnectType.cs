namespace obrenix.allinone.common.Enum
{
    /// <summary>
    /// How a device is linked: DirectRF is the wired (USB cable) link, Dongle the receiver.
    /// </summary>
    public enum ConnectType
    {
        None,
        DirectRF,
        Dongle
    }
}

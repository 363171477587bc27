/*
 * Two wake triggers: an unset field defaults to Key, value 0.
 */
namespace obrenix.allinone.common.Enum
{
    public enum WakeMode
    {
        Key,
        Move
    }
}

/*
 * Three battery levels, from Full through Medium to Low.
 */
namespace obrenix.allinone.common.Enum
{
    public enum BatteryStatus
    {
        Full,
        Medium,
        Low
    }
}

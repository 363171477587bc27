/*
 * Two recording states: an unset field reads as Recording, value 0.
 */
namespace obrenix.allinone.common.Enum
{
    public enum RecordStatus
    {
        Recording,
        Stopping,
    }
}

/*
 * Two positions for an insert, After or Before.
 */
namespace obrenix.allinone.common.Enum
{
    public enum ActionInsertEvent
    {
        After,
        Before
    }
}

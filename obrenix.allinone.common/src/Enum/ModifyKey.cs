/*
 * Modifier choices numbered 0–4 in order, with None as 0 and the default.
 */
namespace obrenix.allinone.common.Enum
{
    public enum ModifyKey
    {
        None,
        Ctrl, 
        Shift,
        Alt,
        Win
    }
}

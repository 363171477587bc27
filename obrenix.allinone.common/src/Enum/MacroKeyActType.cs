/*
 * Two key step states: Press is 0 and the default, Release 1.
 */
namespace obrenix.allinone.common.Enum
{
    public enum MacroKeyActType
    {
        Press,
        Release,
    }
}

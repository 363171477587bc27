/*
 * Two layouts: Normal is 0 and the default, Fn is 1.
 */
namespace obrenix.allinone.common.Enum
{
    public enum LayoutType
    {
        Normal, Fn
    }
}

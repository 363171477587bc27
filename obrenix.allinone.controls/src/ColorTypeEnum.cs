/*
 * Declares an enum with three named color kinds: RGB, HSL and HEX.
 */
namespace obrenix.allinone.controls
{
    public enum ColorTypeEnum
    {
        RGB,
        HSL,
        HEX
    }
}

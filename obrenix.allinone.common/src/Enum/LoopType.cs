/*
 * Byte-backed loop modes with explicit values 0, 1 and 2; the default is LoopCount.
 */
namespace obrenix.allinone.common.Enum
{
    public enum LoopType : byte
    {
        LoopCount = 0x00,
        LoopToPressAgain = 0x01, 
        LoopToRelease = 0x02
    }
}

/*
 * Names a byte light-mode value with an index and display text, passing all three unchanged to
 * ItemBase.
 */
using obrenix.allinone.model;

namespace obrenix.allinone.devices.MOJO7.Model
{
    public class LightModeItem(int index, byte value, string text) : ItemBase<byte>(index, value, text)
    {
    }
}

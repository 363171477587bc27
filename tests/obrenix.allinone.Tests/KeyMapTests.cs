using obrenix.allinone.common.Enum;
using Xunit;

namespace obrenix.allinone.Tests
{
    public class KeyMapTests
    {
        [Fact]
        public void RecordedAndTypedKeys_MapToTheirHidCodes()
        {
            Assert.Equal(HidKey.key_a, HidKeyMap.VirtualKeyToHidKey(0x41));
            Assert.Equal(HidKey.key_z, HidKeyMap.VirtualKeyToHidKey(0x5A));
            Assert.Equal(HidKey.key_0, HidKeyMap.VirtualKeyToHidKey(0x30));
            Assert.Equal(HidKey.key_9, HidKeyMap.VirtualKeyToHidKey(0x39));
            Assert.Equal(HidKey.key_num_0, HidKeyMap.VirtualKeyToHidKey(0x60));
            Assert.Equal(HidKey.key_num_9, HidKeyMap.VirtualKeyToHidKey(0x69));
            Assert.Equal(HidKey.key_f12, HidKeyMap.VirtualKeyToHidKey(0x7B));
            Assert.Equal(HidKey.key_f13, HidKeyMap.VirtualKeyToHidKey(0x7C));
            Assert.Equal(HidKey.key_l_ctrl, HidKeyMap.VirtualKeyToHidKey(0xA2));
            Assert.Equal(HidKey.key_none, HidKeyMap.VirtualKeyToHidKey(0xFF));

            Assert.Equal(HidKey.key_l_button, HidKeyMap.MouseButtonToHidKey(0));
            Assert.Equal(HidKey.key_r_button, HidKeyMap.MouseButtonToHidKey(2));
            Assert.Equal(HidKey.key_tr_button, HidKeyMap.MouseButtonToHidKey(8));
            Assert.Equal(HidKey.key_none, HidKeyMap.MouseButtonToHidKey(9));
        }
    }
}

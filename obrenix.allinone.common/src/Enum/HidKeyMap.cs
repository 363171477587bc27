/*
 * Translates key and button input into HidKey members with two switch lookups. VirtualKeyToHidKey
 * takes a Windows virtual-key byte, and MouseButtonToHidKey takes a button number as MouseInputBox
 * sets it. Both return key_none for any input they don't list, and neither keeps state.
 */
namespace obrenix.allinone.common.Enum
{
    /// <summary>
    /// Maps Windows virtual-key codes and mouse button numbers to HID key codes.
    /// </summary>
    public static class HidKeyMap
    {
        /// <summary>
        /// Letters, digits, numpad digits and function keys are mapped as runs: a base member plus
        /// the code's distance from the start of its run. These give the right key only while
        /// HidKey's members after each base follow in that order with consecutive values.
        /// </summary>
        public static HidKey VirtualKeyToHidKey(byte vk)
        {
            // Example: 0x43 is 2 past 0x41, giving key_a + 2, and 0x75 is 5 past 0x70, giving
            // key_f1 + 5. F13 to F24 start their own run at key_f13 rather than continuing from
            // key_f1. 0x30 and 0x60 are mapped alone, so key_0 and key_num_0 need not sit just
            // before key_1 and key_num_1. The generic Shift, Ctrl and Alt codes 0x10, 0x11 and
            // 0x12 fall to the left-hand keys.
            return vk switch
            {
                >= 0x41 and <= 0x5A => HidKey.key_a + (vk - 0x41),
                0x30 => HidKey.key_0,
                >= 0x31 and <= 0x39 => HidKey.key_1 + (vk - 0x31),
                0x60 => HidKey.key_num_0,
                >= 0x61 and <= 0x69 => HidKey.key_num_1 + (vk - 0x61),
                >= 0x70 and <= 0x7B => HidKey.key_f1 + (vk - 0x70),
                >= 0x7C and <= 0x87 => HidKey.key_f13 + (vk - 0x7C),
                0x08 => HidKey.key_bs,
                0x09 => HidKey.key_tab,
                0x0D => HidKey.key_enter,
                0x10 or 0xA0 => HidKey.key_l_shift,
                0x11 or 0xA2 => HidKey.key_l_ctrl,
                0x12 or 0xA4 => HidKey.key_l_alt,
                0xA1 => HidKey.key_r_shift,
                0xA3 => HidKey.key_r_ctrl,
                0xA5 => HidKey.key_r_alt,
                0x5B => HidKey.key_l_win,
                0x5C => HidKey.key_r_win,
                0x5D => HidKey.key_app,
                0x13 => HidKey.key_pause,
                0x14 => HidKey.key_cap,
                0x1B => HidKey.key_esc,
                0x20 => HidKey.key_space,
                0x21 => HidKey.key_pgup,
                0x22 => HidKey.key_pgdn,
                0x23 => HidKey.key_end,
                0x24 => HidKey.key_home,
                0x25 => HidKey.key_l_arrow,
                0x26 => HidKey.key_up_arrow,
                0x27 => HidKey.key_r_arrow,
                0x28 => HidKey.key_dn_arrow,
                0x2C => HidKey.key_print,
                0x2D => HidKey.key_insert,
                0x2E => HidKey.key_del,
                0x6A => HidKey.key_num_star,
                0x6B => HidKey.key_num_plus,
                0x6D => HidKey.key_num_neg,
                0x6E => HidKey.key_num_dot,
                0x6F => HidKey.key_num_div,
                0x90 => HidKey.key_num_lock,
                0x91 => HidKey.key_scroll,
                0xBA => HidKey.key_semicolon,
                0xBB => HidKey.key_equation,
                0xBC => HidKey.key_comma,
                0xBD => HidKey.key_neg,
                0xBE => HidKey.key_dot,
                0xBF => HidKey.key_interrogation,
                0xC0 => HidKey.key_tilde,
                0xDB => HidKey.key_l_brackets,
                0xDC => HidKey.key_code29,
                0xDD => HidKey.key_r_brackets,
                0xDE => HidKey.key_apostrophe,
                _ => HidKey.key_none,
            };
        }

        /// <summary>
        /// 0 to 4 are System.Windows.Input.MouseButton (Left, Middle, Right, XButton1, XButton2),
        /// 5 and 6 the wheel up and down, 7 and 8 the tilt left and right.
        /// </summary>
        public static HidKey MouseButtonToHidKey(int button)
        {
            // Any number outside 0 to 8 gives key_none. For example, 6, which MouseInputBox stores
            // for a downward wheel turn, gives key_scrolldn_button.
            return button switch
            {
                0 => HidKey.key_l_button,
                1 => HidKey.key_m_button,
                2 => HidKey.key_r_button,
                3 => HidKey.key_b4_button,
                4 => HidKey.key_b5_button,
                5 => HidKey.key_scrollup_button,
                6 => HidKey.key_scrolldn_button,
                7 => HidKey.key_tl_button,
                8 => HidKey.key_tr_button,
                _ => HidKey.key_none,
            };
        }
    }
}

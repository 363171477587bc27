/*
 * Names key and button codes and pairs each with a display label: a member's number is the code,
 * and its System.ComponentModel Description attribute holds the label text. Keyboard members from
 * key_a to key_f24 and the modifiers follow the USB HID Keyboard/Keypad usage IDs, while the media
 * and browser members use numbers from the HID Consumer page, so the two ranges overlap. Members
 * are grouped by kind rather than by number, and several numbers are shared by two names, so a
 * lookup by value can land on either name.
 */
using System.ComponentModel;

namespace obrenix.allinone.common.Enum
{
    /// <summary>
    /// Backed by int, since some members exceed 0xFF. Enum.GetValues returns members sorted by
    /// value, not in the order written here. Casting an unlisted number such as 0x66 yields a value
    /// with no name and no Description.
    /// </summary>
    public enum HidKey
    {
        /// <summary>
        /// key_none is 0, the default of any HidKey field. It and the three members after it share
        /// the same Description, so a reverse lookup from label text cannot tell these four apart.
        /// </summary>
        [Description("")]
        key_none = 0x00,
        [Description("")]
        key_25M = 0x01,
        [Description("")]
        key_50M = 0x02,
        [Description("")]
        key_100M = 0x03,
        /// <summary>
        /// Letters run contiguously from 0x04 to 0x1D, so a letter's code is 0x04 plus its alphabet
        /// index: key_z is 0x04 + 25 = 0x1D.
        /// </summary>
        [Description("A")]
        key_a = 0x04,
        [Description("B")]
        key_b = 0x05,
        [Description("C")]
        key_c = 0x06,
        [Description("D")]
        key_d = 0x07,
        [Description("E")]
        key_e = 0x08,
        [Description("F")]
        key_f = 0x09,
        [Description("G")]
        key_g = 0x0A,
        [Description("H")]
        key_h = 0x0B,
        [Description("I")]
        key_i = 0x0C,
        [Description("J")]
        key_j = 0x0D,
        [Description("K")]
        key_k = 0x0E,
        [Description("L")]
        key_l = 0x0F,
        [Description("M")]
        key_m = 0x10,
        [Description("N")]
        key_n = 0x11,
        [Description("O")]
        key_o = 0x12,
        [Description("P")]
        key_p = 0x13,
        [Description("Q")]
        key_q = 0x14,
        [Description("R")]
        key_r = 0x15,
        [Description("S")]
        key_s = 0x16,
        [Description("T")]
        key_t = 0x17,
        [Description("U")]
        key_u = 0x18,
        [Description("V")]
        key_v = 0x19,
        [Description("W")]
        key_w = 0x1A,
        [Description("X")]
        key_x = 0x1B,
        [Description("Y")]
        key_y = 0x1C,
        [Description("Z")]
        key_z = 0x1D,
        /// <summary>
        /// Digits follow top-row order, 1 through 9 then 0, so key_0 is 0x27 rather than 0x1E; 0x1E
        /// + n - 1 gives the code only for digits 1–9.
        /// </summary>
        [Description("1")]
        key_1 = 0x1E,
        [Description("2")]
        key_2 = 0x1F,
        [Description("3")]
        key_3 = 0x20,
        [Description("4")]
        key_4 = 0x21,
        [Description("5")]
        key_5 = 0x22,
        [Description("6")]
        key_6 = 0x23,
        [Description("7")]
        key_7 = 0x24,
        [Description("8")]
        key_8 = 0x25,
        [Description("9")]
        key_9 = 0x26,
        [Description("0")]
        key_0 = 0x27,
        [Description("Enter")]
        key_enter = 0x28,
        [Description("Esc")]
        key_esc = 0x29,
        [Description("BackSpace")]
        key_bs = 0x2A,
        [Description("Tab")]
        key_tab = 0x2B,
        [Description("Space")]
        key_space = 0x2C,
        /// <summary>
        /// Two-character labels name both the unshifted and the shifted symbol printed on one key;
        /// the same code covers both, and Shift decides which one is typed.
        /// </summary>
        [Description("-_")]
        key_neg = 0x2D,
        [Description("=+")]
        key_equation = 0x2E,
        [Description("[{")]
        key_l_brackets = 0x2F,
        [Description("]}")]
        key_r_brackets = 0x30,
        [Description("\\|")]
        key_code29 = 0x31,
        [Description("Code42")]
        key_code42 = 0x32,
        [Description(";:")]
        key_semicolon = 0x33,
        [Description("'\"")]
        key_apostrophe = 0x34,
        [Description("Tilde")]
        key_tilde = 0x35,
        [Description(",<")]
        key_comma = 0x36,
        [Description(".>")]
        key_dot = 0x37,
        [Description("/?")]
        key_interrogation = 0x38,
        [Description("CapsLock")]
        key_cap = 0x39,
        [Description("F1")]
        key_f1 = 0x3A,
        [Description("F2")]
        key_f2 = 0x3B,
        [Description("F3")]
        key_f3 = 0x3C,
        [Description("F4")]
        key_f4 = 0x3D,
        [Description("F5")]
        key_f5 = 0x3E,
        [Description("F6")]
        key_f6 = 0x3F,
        [Description("F7")]
        key_f7 = 0x40,
        [Description("F8")]
        key_f8 = 0x41,
        [Description("F9")]
        key_f9 = 0x42,
        [Description("F10")]
        key_f10 = 0x43,
        [Description("F11")]
        key_f11 = 0x44,
        [Description("F12")]
        key_f12 = 0x45,
        [Description("Print")]
        key_print = 0x46,
        [Description("Scroll")]
        key_scroll = 0x47,
        [Description("Pause")]
        key_pause = 0x48,
        [Description("Insert")]
        key_insert = 0x49,
        [Description("Home")]
        key_home = 0x4A,
        [Description("PageUp")]
        key_pgup = 0x4B,
        [Description("Del")]
        key_del = 0x4C,
        [Description("End")]
        key_end = 0x4D,
        [Description("PageDown")]
        key_pgdn = 0x4E,
        [Description("→")]
        key_r_arrow = 0x4F,
        [Description("←")]
        key_l_arrow = 0x50,
        [Description("↓")]
        key_dn_arrow = 0x51,
        [Description("↑")]
        key_up_arrow = 0x52,
        [Description("Num_Lock")]
        key_num_lock = 0x53,
        [Description("Num_Div")]
        key_num_div = 0x54,
        [Description("Num_Star")]
        key_num_star = 0x55,
        [Description("Num_Neg")]
        key_num_neg = 0x56,
        [Description("Num_Plus")]
        key_num_plus = 0x57,
        [Description("Num_Enter")]
        key_num_enter = 0x58,
        [Description("Num_1")]
        key_num_1 = 0x59,
        [Description("Num_2")]
        key_num_2 = 0x5A,
        [Description("Num_3")]
        key_num_3 = 0x5B,
        [Description("Num_4")]
        key_num_4 = 0x5C,
        [Description("Num_5")]
        key_num_5 = 0x5D,
        [Description("Num_6")]
        key_num_6 = 0x5E,
        [Description("Num_7")]
        key_num_7 = 0x5F,
        [Description("Num_8")]
        key_num_8 = 0x60,
        [Description("Num_9")]
        key_num_9 = 0x61,
        [Description("Num_0")]
        key_num_0 = 0x62,
        [Description("Num_Dot")]
        key_num_dot = 0x63,
        [Description("Code45")]
        key_code45 = 0x64,
        [Description("App")]
        key_app = 0x65,
        /// <summary>
        /// 0x66 is skipped, so numbering jumps from key_app at 0x65 to 0x67 here.
        /// </summary>
        [Description("=")]
        key_equal = 0x67,
        [Description("F13")]
        key_f13 = 0x68,
        [Description("F14")]
        key_f14 = 0x69,
        [Description("F15")]
        key_f15 = 0x6A,
        [Description("F16")]
        key_f16 = 0x6B,
        [Description("F17")]
        key_f17 = 0x6C,
        [Description("F18")]
        key_f18 = 0x6D,
        [Description("F19")]
        key_f19 = 0x6E,
        [Description("F20")]
        key_f20 = 0x6F,
        [Description("F21")]
        key_f21 = 0x70,
        [Description("F22")]
        key_f22 = 0x71,
        [Description("F23")]
        key_f23 = 0x72,
        [Description("F24")]
        key_f24 = 0x73,
        [Description("KB_Excel")]
        key_kb_excel = 0x74,
        [Description("KB_Help")]
        key_kb_help = 0x75,
        [Description("KB_Menu")]
        key_kb_menu = 0x76,
        [Description("KB_Select")]
        key_kb_select = 0x77,
        [Description("KB_Stop")]
        key_kb_stop = 0x78,
        [Description("KB_Again")]
        key_kb_again = 0x79,
        [Description("KB_Undo")]
        key_kb_undo = 0x7A,
        [Description("KB_Cut")]
        key_kb_cut = 0x7B,
        [Description("KB_Copy")]
        key_kb_copy = 0x7C,
        [Description("KB_Paste")]
        key_kb_paste = 0x7D,
        [Description("KB_Find")]
        key_kb_find = 0x7E,
        /// <summary>
        /// Codes 0x7F–0x84 and 0x86 have no member; numbering resumes at 0x85.
        /// </summary>
        [Description("Code107")]
        key_code107 = 0x85,
        [Description("Code56")]
        key_code56 = 0x87,
        [Description("Code133")]
        key_code133 = 0x88,
        [Description("Code14")]
        key_code14 = 0x89,
        [Description("Code132")]
        key_code132 = 0x8A,
        [Description("Code131")]
        key_code131 = 0x8B,
        /// <summary>
        /// key_hangul and key_code151 share 0x90, as key_hanja and key_code150 share 0x91. Both
        /// names parse to the same value, but converting that value back with ToString or
        /// Enum.GetName returns just one of them. .NET does not specify which, so the Description
        /// found may be either label.
        /// </summary>
        [Description("Hangul")]
        key_hangul = 0x90,
        [Description("Code151")]
        key_code151 = 0x90,
        [Description("Hanja")]
        key_hanja = 0x91,
        [Description("Code150")]
        key_code150 = 0x91,
        /// <summary>
        /// Modifiers occupy 0xE0–0xE7: left Ctrl, Shift, Alt and Win, then the same four on the
        /// right, so each right-hand code is its left-hand code plus 4.
        /// </summary>
        [Description("L_Ctrl")]
        key_l_ctrl = 0xE0,
        [Description("L_Shift")]
        key_l_shift = 0xE1,
        [Description("L_Alt")]
        key_l_alt = 0xE2,
        [Description("L_Win")]
        key_l_win = 0xE3,
        [Description("R_Ctrl")]
        key_r_ctrl = 0xE4,
        [Description("R_Shift")]
        key_r_shift = 0xE5,
        [Description("R_Alt")]
        key_r_alt = 0xE6,
        [Description("R_Win")]
        key_r_win = 0xE7,
        /// <summary>
        /// Mouse buttons and scroll steps take 0xF0–0xF8, just above the modifiers, and no other
        /// member uses these numbers.
        /// </summary>
        [Description("L_Button")]
        key_l_button = 0xF0,
        [Description("R_Button")]
        key_r_button = 0xF1,
        [Description("M_Button")]
        key_m_button = 0xF2,
        [Description("B4_Button")]
        key_b4_button = 0xF3,
        [Description("B5_Button")]
        key_b5_button = 0xF4,
        [Description("TL_Button")]
        key_tl_button = 0xF5,
        [Description("TR_Button")]
        key_tr_button = 0xF6,
        [Description("ScrollUp")]
        key_scrollup_button = 0xF7,
        [Description("ScrollDown")]
        key_scrolldn_button = 0xF8,
        /// <summary>
        /// Media members are listed after the mouse codes but hold smaller numbers (0xB5–0xEA)
        /// taken from the HID Consumer page. They therefore fall inside the keyboard code range,
        /// and the number alone does not say which page a value belongs to.
        /// </summary>
        [Description("NextTrack")]
        key_next_track = 0xB5,
        [Description("PrevTrack")]
        key_prev_track = 0xB6,
        [Description("Cd_Stop")]
        key_cd_stop = 0xB7,
        [Description("Play/Pause")]
        key_play_pause = 0xCD,
        /// <summary>
        /// key_mute is 0xE2, the same number as key_l_alt, so a value of 0xE2 converts back to only
        /// one of these two names and Descriptions.
        /// </summary>
        [Description("Mute")]
        key_mute = 0xE2,
        [Description("V_Plus")]
        key_v_plus = 0xE9,
        [Description("V_Neg")]
        key_v_neg = 0xEA,
        /// <summary>
        /// From here the numbers exceed 0xFF, so unlike every member above they need more than one
        /// byte to hold.
        /// </summary>
        [Description("Media")]
        key_media = 0x183,
        [Description("EMail")]
        key_e_mail = 0x18A,
        [Description("Calculator")]
        key_calculator = 0x192,
        [Description("Computer")]
        key_computer = 0x194,
        [Description("WWW_Search")]
        key_www_search = 0x221,
        [Description("WWW_H")]
        key_www_h = 0x223,
        [Description("WWW_B")]
        key_www_b = 0x224,
        [Description("WWW_F")]
        key_www_f = 0x225,
        [Description("WWW_Stop")]
        key_www_stop = 0x226,
        [Description("WWW_Refresh")]
        key_www_refresh = 0x227,
        [Description("WWW_Favorite")]
        key_www_favorite = 0x22A,

    }
}

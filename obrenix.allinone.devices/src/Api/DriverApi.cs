/*
 * Declares the managed entry points into two native HID libraries, one loaded from DLL_PATH and
 * one from DLL_DONGLE_PATH, that export the same set of functions, plus the packed byte layouts
 * their buffers carry. Each library has setup calls (Set_VIDPID, Open/Close_DevMonitor,
 * Open/Close_FeatureDevice), Send calls that take a pointer and a byte length, and Query calls
 * that fill a caller-supplied pointer. The nested structs use Pack = 1 and byte-sized fields, so
 * each one's marshalled size equals the default Length of its matching Send call: SENSOR 48, LIGHT
 * 9, KEYS 91, MACRO 127, RATE 2. Data crosses as IntPtr, so callers marshal a struct into
 * unmanaged memory before a Send and read it back after a Query.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace obrenix.allinone.devices.MOJO7.Api
{
    /// <summary>
    /// Holds only constants, extern declarations and nested data types; it has no instance state,
    /// and every call goes straight to one of the two native libraries.
    /// </summary>
    public class DriverApi
    {
        /// <summary>
        /// CTRL, SHIFT, ALT and WIN each occupy a single distinct bit, so combinations are built
        /// with bitwise OR, for example CTRL | ALT = 1 | 4 = 5, and tested with AND.
        /// </summary>
        public const byte CTRL = 1;
        public const byte SHIFT = 2;
        public const byte ALT = 4;
        public const byte WIN = 8;

        /// <summary>
        /// The path is relative, so the runtime resolves it on the first call to any of these
        /// externs and not at startup; a missing file shows up then as DllNotFoundException.
        /// </summary>
        private const string DLL_PATH = "MOJO7/Api/hidDriver.dll";

        /// <summary>
        /// SetLastError = true lets callers read the native error code with
        /// Marshal.GetLastWin32Error right after a call returns false. The bool return is
        /// marshalled as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool Set_VIDPID(uint dwVid, uint dwPid);

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool Open_DevMonitor(IntPtr handle, uint btnMsg, uint devMsg);

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool Close_DevMonitor();

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool Open_FeatureDevice();

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool Close_FeatureDevice();

        /// <summary>
        /// Length defaults to 2, the marshalled size of both PROFILE and RATE, so a caller that
        /// passes a marshalled PROFILE can omit it.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendProfileId(IntPtr pBuffer, uint Length = 2);

        /// <summary>
        /// Default Length 48 equals the packed SENSOR size: 6 single-byte fields, 8 DpiX bytes, 8
        /// DpiY bytes, CurrentDpiLevel, 24 indication bytes and DpiIndicationType.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendSensorSetting(IntPtr pbuffer, uint Length = 48);

        /// <summary>
        /// Default Length 2 equals the packed RATE size: one ProfileId byte plus the one-byte
        /// RATE_ENUM.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendPRate(IntPtr pbuffer, uint Length = 2);

        /// <summary>
        /// Default Length 9 equals the packed LIGHT size: 4 single bytes, 3 FixedColor bytes,
        /// SleepTime and Reserve.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendLight(IntPtr pbuffer, uint Length = 9);

        /// <summary>
        /// Default Length 91 equals the packed KEYS size: 1 ProfileId byte plus 30 BUTTON_INFO
        /// entries of 3 bytes each. SendKeys_Fn below takes the same 91-byte KEYS layout by
        /// default.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendKeys(IntPtr pbuffer, uint Length = 91);

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendKeys_Fn(IntPtr pbuffer, uint Length = 91);

        /// <summary>
        /// Default 127 equals the MACRO size: 27 header bytes plus 50 two-byte MACRO_KEY_INFO
        /// entries. Unlike the other Send calls, Length is declared as ulong.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendMacro(IntPtr pbuffer, ulong Length = 127);

        /// <summary>
        /// Query calls pass no length, so the pointer must reference unmanaged memory at least as
        /// large as what the library writes; allocating the size of the matching struct is the way
        /// to line them up.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryProfileId(IntPtr pBuffer);

        /// <summary>
        /// These per-profile queries take the profile id as a separate argument rather than reading
        /// it from the buffer.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QuerySensorSetting(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryLight(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryPRate(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryKeys(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryKeys_Fn(IntPtr pBuffer, int iProfileId);

        /// <summary>
        /// QueryMacro selects by macro index, not by profile id.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryMacro(IntPtr pBuffer, int iMacroIndex);

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryFWVersion(IntPtr pBuffer);

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryOneProfileData(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryWakeMode(IntPtr pBuffer);

        /// <summary>
        /// SendWakeMode takes its mode as a plain int argument instead of a buffer, so no struct
        /// has to be marshalled for it.
        /// </summary>
        [DllImport(DLL_PATH, CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendWakeMode(int iMode);

        /// <summary>
        /// The second library exports the same function names. The declarations below use
        /// EntryPoint to bind each *_Dongle method to the identically named export in this DLL, so
        /// the managed names can differ while the native names stay the same.
        /// </summary>
        private const string DLL_DONGLE_PATH = "MOJO7/Api/hidDriver_dongle.dll";

        /// <summary>
        /// Each *_Dongle method has the same signature and default Length as its counterpart above;
        /// only the library it loads from differs, so choosing between the two sets selects which
        /// DLL handles the call.
        /// </summary>
        [DllImport(DLL_DONGLE_PATH, EntryPoint = "Set_VIDPID", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool Set_VIDPID_Dongle(uint dwVid, uint dwPid);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "Open_DevMonitor", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool Open_DevMonitor_Dongle(IntPtr handle, uint btnMsg, uint devMsg);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "Close_DevMonitor", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool Close_DevMonitor_Dongle();

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "Open_FeatureDevice", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool Open_FeatureDevice_Dongle();

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "Close_FeatureDevice", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool Close_FeatureDevice_Dongle();

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "SendProfileId", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendProfileId_Dongle(IntPtr pBuffer, uint Length = 2);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "SendSensorSetting", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendSensorSetting_Dongle(IntPtr pbuffer, uint Length = 48);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "SendPRate", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendPRate_Dongle(IntPtr pbuffer, uint Length = 2);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "SendLight", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendLight_Dongle(IntPtr pbuffer, uint Length = 9);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "SendKeys", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendKeys_Dongle(IntPtr pbuffer, uint Length = 91);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "SendKeys_Fn", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendKeys_Fn_Dongle(IntPtr pbuffer, uint Length = 91);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "SendMacro", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendMacro_Dongle(IntPtr pbuffer, ulong Length = 127);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "QueryProfileId", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryProfileId_Dongle(IntPtr pBuffer);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "QuerySensorSetting", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QuerySensorSetting_Dongle(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "QueryLight", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryLight_Dongle(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "QueryPRate", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryPRate_Dongle(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "QueryKeys", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryKeys_Dongle(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "QueryKeys_Fn", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryKeys_Fn_Dongle(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "QueryMacro", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryMacro_Dongle(IntPtr pBuffer, int iMacroIndex);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "QueryFWVersion", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryFWVersion_Dongle(IntPtr pBuffer);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "QueryOneProfileData", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryOneProfileData_Dongle(IntPtr pBuffer, int iProfileId);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "QueryWakeMode", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern bool QueryWakeMode_Dongle(IntPtr pBuffer);

        [DllImport(DLL_DONGLE_PATH, EntryPoint = "SendWakeMode", CharSet = CharSet.Auto, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        public static extern int SendWakeMode_Dongle(int iMode);

        /// <summary>
        /// Two bytes in total. The constructor runs only for new RATE(); default(RATE) or array
        /// elements get ProfileId 0 and HZ 0 (HZ_125).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RATE
        {
            public byte ProfileId;
            /// <summary>
            /// Stored as the one-byte ordinal of RATE_ENUM, so the default HZ_1000 goes on the wire
            /// as 3.
            /// </summary>
            public RATE_ENUM HZ;

            /// <summary>
            /// Parameterless struct constructors run for explicit new RATE() but not for
            /// default(RATE) or for fresh array slots.
            /// </summary>
            public RATE()
            {
                this.ProfileId = (byte)0;
                this.HZ = RATE_ENUM.HZ_1000;
            }
        }

        /// <summary>
        /// Field order defines byte offsets inside the 48-byte buffer: DpiX starts at offset 6,
        /// DpiY at 14, CurrentDpiLevel at 22, DpiLevelIndication spans 23 to 46 and
        /// DpiIndicationType is at 47.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct SENSOR
        {
            public byte ProfileId;
            public byte Lift;
            public byte AngleSnap;
            public byte DpiFlag;
            public byte Reserve;
            public byte CenterOffset;
            /// <summary>
            /// ByValArray with SizeConst = 8 marshals exactly 8 inline bytes. An array of another
            /// length will not match the declared layout, so assign arrays of exactly this size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] DpiX;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] DpiY;
            public byte CurrentDpiLevel;
            /// <summary>
            /// Inline block of 24 bytes; like the DPI arrays it is written in place, not as a
            /// pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
            public byte[] DpiLevelIndication;
            public byte DpiIndicationType;

            /// <summary>
            /// Only new SENSOR() allocates the three arrays; a default(SENSOR) leaves DpiX, DpiY
            /// and DpiLevelIndication null.
            /// </summary>
            public SENSOR()
            {
                this.ProfileId = (byte)0;
                this.Lift = (byte)0;
                this.AngleSnap = (byte)0;
                this.DpiFlag = (byte)15;
                this.Reserve = (byte)0;
                this.CenterOffset = (byte)0;
                // DpiX and DpiY receive separate arrays with the same contents, so changing one
                // axis never changes the other.
                this.DpiX = new byte[8]
                {
                    (byte) 4,
                    (byte) 8,
                    (byte) 22,
                    (byte) 50,
                    (byte) 0,
                    (byte) 0,
                    (byte) 0,
                    (byte) 0
                };
                this.DpiY = new byte[8]
                {
                    (byte) 4,
                    (byte) 8,
                    (byte) 22,
                    (byte) 50,
                    (byte) 0,
                    (byte) 0,
                    (byte) 0,
                    (byte) 0
                };
                this.CurrentDpiLevel = (byte)1;
                // The 24 bytes fill DpiLevelIndication in order; their per-byte meaning is defined
                // by the native side.
                this.DpiLevelIndication = new byte[24]
                {
                    (byte) 255,
                    (byte) 0,
                    (byte) 0,
                    byte.MaxValue,
                    (byte) 64,
                    (byte) 0,
                    byte.MaxValue,
                    byte.MaxValue,
                    (byte) 0,
                    (byte) 0,
                    byte.MaxValue,
                    (byte) 0,
                    (byte) 0,
                    byte.MaxValue,
                    byte.MaxValue,
                    byte.MaxValue,
                    (byte) 0,
                    (byte) 0,
                    (byte) 0,
                    byte.MaxValue,
                    (byte) 0,
                    (byte) 0,
                    (byte) 0,
                    byte.MaxValue
                };
                this.DpiIndicationType = (byte)3;
            }
        }

        /// <summary>
        /// Byte-backed with explicit values 0 to 4. LIGHT.LightMode is declared as a raw byte
        /// rather than as this enum, so values have to be cast when assigning or comparing.
        /// </summary>
        public enum LIGHT_MODE : byte
        {
            Close = 0,
            Light = 1,
            Breathe = 2,
            Neon = 3,
            ColorLoop = 4
        }

        /// <summary>
        /// Nine bytes: ProfileId at 0, LightMode 1, BreathingSpeed 2, LightBrightness 3, FixedColor
        /// 4 to 6, SleepTime 7, Reserve 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct LIGHT
        {
            public byte ProfileId;
            public byte LightMode;
            public byte BreathingSpeed;
            public byte LightBrightness;
            /// <summary>
            /// Exactly three inline bytes, marshalled in array order.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] FixedColor;
            public byte SleepTime;
            public byte Reserve;

            /// <summary>
            /// Fills every field, including Reserve, so a new LIGHT() always sends fully defined
            /// bytes; default(LIGHT) leaves FixedColor null.
            /// </summary>
            public LIGHT()
            {
                this.ProfileId = (byte)0;
                this.LightMode = (byte)34;
                this.BreathingSpeed = (byte)2;
                this.LightBrightness = (byte)8;
                this.FixedColor = new byte[3] { (byte)byte.MaxValue, (byte)0, (byte)0 };
                this.SleepTime = (byte)2;
                this.Reserve = (byte)4;
            }
        }

        /// <summary>
        /// Values are explicit and serialized as one byte, so renumbering or reordering members
        /// would change what goes on the wire; some numbers in the range are not used by any
        /// member.
        /// </summary>
        public enum BUTTON_FUNCTION_TABLE : byte
        {
            ButtonFunctionBlocked = 0,
            ButtonOff = 1,
            Click = 2,
            Menu = 3,
            UniversalScrolling = 4,
            IEBackward = 5,
            IEForward = 6,
            DoubleClick = 7,
            Firebutton = 8,
            ScrollUp = 9,
            ScrollDown = 10,
            TiltLeft = 11,
            TiltRight = 12,
            DpiCycle = 13,
            DpiUp = 14,
            DpiDown = 15,
            EasyAimDpi = 16,
            AssignShortcut = 17,
            AssignMacro = 18,
            WindowsKey = 20,
            OpenPlayer = 21,
            PreTrack = 22,
            NextTrack = 23,
            PlayPause = 24,
            Stop = 25,
            Mute = 26,
            VolumeUp = 27,
            VolumeDown = 28,
            WindowsCalculator = 29,
            WindowsEMail = 30,
            WindowsWwwFavorites = 31,
            WindowsWwwForward = 32,
            WindowsWwwBack = 33,
            WindowsWwwStop = 34,
            WindowsMyComputer = 35,
            WindowsWwwRefresh = 36,
            WindowsIEBrowseHome = 37,
            WindowsWwwSearch = 38,
            FN = 39,
            ReportRateLoop = 40,
            ProfileCycle = 52,
            ProfileUp = 53,
            ProfileDown = 54,
            RFModeKeying = 60,
            LeftActive = 61,
            RightActive = 62,
        }

        /// <summary>
        /// Three bytes per button: function code, ModifyKeyCodeType and KeyIndex. With no
        /// constructor, new BUTTON_INFO() zeroes all three, so ButtonFunction defaults to
        /// ButtonFunctionBlocked (0).
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BUTTON_INFO
        {
            /// <summary>
            /// Marshalled as its underlying byte because BUTTON_FUNCTION_TABLE derives from byte.
            /// </summary>
            public BUTTON_FUNCTION_TABLE ButtonFunction;
            public byte ModifyKeyCodeType;
            public byte KeyIndex;
        }

        /// <summary>
        /// Members have implicit values 0 to 29, thirty in all, which matches the 30 BUTTON_INFO
        /// slots in KEYS; casting a member to int gives a slot position in ButtonSetting.
        /// </summary>
        public enum KEY_SETTING_INDEX : byte
        {
            KEY_LEFT,
            KEY_RIGHT,
            KEY_MIDDLE,
            KEY_INDEX_3,
            KEY_INDEX_4,
            KEY_PROFILE_CYCLE,
            KEY_LEFT_ACTIVE,
            KEY_RIGHT_ACTIVE,
            KEY_DPI_LOOP,
            KEY_FN,
            KEY_SHORTUCT_1,
            KEY_IE_BACKWARD,
            KEY_IE_FORWARD,
            KEY_SHORTUCT_2,
            KEY_SHORTUCT_3,
            KEY_SHORTUCT_4,
            KEY_SHORTUCT_5,
            KEY_SHORTUCT_6,
            KEY_SHORTUCT_7,
            KEY_DPI_EASY_AIM,
            KEY_INDEX_20,
            KEY_SHORTUCT_8,
            KEY_SHORTUCT_9,
            KEY_SHORTUCT_10,
            KEY_INDEX_24,
            KEY_INDEX_25,
            KEY_TILT_LEFT,
            KEY_TILT_RIGHT,
            KEY_SCROLL_UP,
            KEY_SCROLL_DOWN,
        }

        /// <summary>
        /// Slot i of ButtonSetting sits at byte offset 1 + 3 * i in the 91-byte buffer; for example
        /// slot 10 starts at offset 31.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct KEYS
        {
            public byte ProfileId;
            /// <summary>
            /// SizeConst = 30 means the array must hold exactly 30 entries to match the layout;
            /// each element is written inline as a 3-byte struct.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30, ArraySubType = UnmanagedType.Struct)]
            public BUTTON_INFO[] ButtonSetting;
            /// <summary>
            /// Runs only for new KEYS(); default(KEYS) leaves ButtonSetting null.
            /// </summary>
            public KEYS()
            {
                this.ProfileId = (byte)0;
                // Entries are positional, one per slot 0 to 29. Entries that set only
                // ButtonFunction leave ModifyKeyCodeType and KeyIndex at 0; only the
                // AssignShortcut entries set a KeyIndex.
                this.ButtonSetting = new BUTTON_INFO[]
                {
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.Click },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.Menu },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.UniversalScrolling },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.ButtonFunctionBlocked },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.ButtonFunctionBlocked },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.ProfileCycle },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.LeftActive },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.RightActive },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.DpiCycle },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.FN },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = (byte) 34 },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.IEForward },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.IEBackward },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = (byte) 35 },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = (byte) 36 },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = (byte) 32 },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = (byte) 31 },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = (byte) 30 },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = (byte) 33 },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.EasyAimDpi },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.ButtonFunctionBlocked },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = (byte) 39 },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = (byte) 37 },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = (byte) 38 },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.ButtonFunctionBlocked },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.ButtonFunctionBlocked },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.TiltLeft },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.TiltRight },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.ScrollDown },
                    new BUTTON_INFO(){ ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.ScrollUp }
                };
            }
        }

        /// <summary>
        /// Two bytes, the same size as the default Length of SendProfileId.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PROFILE
        {
            public byte ProfileId;
            public byte ProfileCount;
        }

        /// <summary>
        /// BREAK is 0x80, exactly bit 7 of MACRO_KEY_INFO.AttributeCode, while MAKE is 0, so OR-ing
        /// the action with a 7-bit delay value builds one attribute byte.
        /// </summary>
        public enum MACRO_ACTION_TYPE : byte
        {
            MAKE = 0,
            BREAK = 128, // 0x80
        }

        /// <summary>
        /// Implicit byte values 0, 1 and 2, stored in MACRO.MacroCodeType.
        /// </summary>
        public enum MACRO_CODE_TYPE : byte
        {
            LOOP_COUNT,
            LOOP_TO_PRESS_AGAIN,
            LOOP_TO_RELEASE,
        }

        /// <summary>
        /// Two bytes per recorded key event. For example BREAK | 5 gives AttributeCode 0x85 = 133,
        /// and AttributeCode &amp; 0x7F recovers the lower seven bits.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MACRO_KEY_INFO
        {
            public byte AttributeCode;//bit7: press or release   bit0~6: 0:no delay time
            public byte KeyCode;
        }

        /// <summary>
        /// Has no StructLayout attribute, but a struct defaults to sequential layout and every
        /// field is byte-sized, so the marshalled size is 127: Index, MacroCodeType, 3 Reserve,
        /// MacroExecBehavior, 20 MacroName, KeyMacroNumber, then 100 bytes of KeyInfo.
        /// </summary>
        public struct MACRO
        {
            public byte Index;
            public MACRO_CODE_TYPE MacroCodeType;
            /// <summary>
            /// Without a constructor these arrays start null, so a caller must assign arrays of
            /// exactly the SizeConst lengths (3, 20 and 50) before marshalling.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] Reserve;
            public byte MacroExecBehavior;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] MacroName;
            public byte KeyMacroNumber;
            /// <summary>
            /// Always occupies 50 entries (100 bytes) in the buffer whatever KeyMacroNumber says;
            /// unused entries are still written.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
            public MACRO_KEY_INFO[] KeyInfo;
        }

        /// <summary>
        /// Implicit byte values: HZ_125 = 0, HZ_250 = 1, HZ_500 = 2, HZ_1000 = 3, HZ_2000 = 4. The
        /// byte sent is this ordinal, not the rate itself.
        /// </summary>
        public enum RATE_ENUM : byte
        {
            HZ_125,
            HZ_250,
            HZ_500,
            HZ_1000,
            HZ_2000,
        }
    }
}

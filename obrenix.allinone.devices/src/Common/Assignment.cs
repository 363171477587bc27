/*
 * Defines the three enums that describe an assignment. AssignmentValue names each choice, and
 * AssignmentFunction gives the button function byte taken from DriverApi.BUTTON_FUNCTION_TABLE.
 * ModifyKeyCodeType gives the modifier byte of the precise-aim assignment.
 */
using obrenix.allinone.devices.MOJO7.Api;

namespace obrenix.allinone.devices.MOJO7.Common
{
    /// <summary>
    /// The names of the assignments; each is also the key of its text.
    /// </summary>
    public enum AssignmentValue
    {
        /// <summary>
        /// No member has an explicit value, so each member's number is its position; inserting or
        /// reordering a member renumbers every later one.
        /// </summary>
        Default, Unknow, Disable, Warning,
        LeftClick, RightClick, WheelClick, WheelUp, WheelDown, WheelLeft, WheelRight, ForwardClick, BackwardClick,
        AccurateClick, DpiLoop, SwitchProfile, Fn, LeftActive, RightActive, ShiftClickSwitch,
        PreviousTrack, NextTrack, VolumeUp, VolumeDown, Mute, PlayPause, StopMedia,
        WebHomePage, PreviousPage, NextPage, StopPage, RefreshPage, SearchPage, AddFavorite, NewTab, EMail,
        Cut, Copy, Paste, Delete, SearchWord, SelectAll, Recover, Revoke, New, Open, Save, Print,
        Explorer, ZoomOut, ZoomIn, Maximize, Minimize, Desktop, MyComputer, Suspend, PowerOff,
    }

    /// <summary>
    /// The button function byte an assignment sends: a value of DriverApi.BUTTON_FUNCTION_TABLE.
    /// </summary>
    public enum AssignmentFunction : byte
    {
        /// <summary>
        /// Each value is a DriverApi.BUTTON_FUNCTION_TABLE constant fixed at compile time, so a
        /// change there changes the byte with no edit here; Default sends ButtonFunctionBlocked.
        /// </summary>
        Default = DriverApi.BUTTON_FUNCTION_TABLE.ButtonFunctionBlocked,
        /// <summary>
        /// Names here only partly match AssignmentValue. LeftClick and WheelUp appear in both, but
        /// PreviousTrack there is MultimediaPreviousTrack here and SwitchProfile is
        /// SwitchConfigurationFile, so one enum can't be turned into the other by name alone.
        /// </summary>
        LeftClick = DriverApi.BUTTON_FUNCTION_TABLE.Click,
        /// <summary>
        /// Right click is the driver's Menu function, and wheel click below is its
        /// UniversalScrolling.
        /// </summary>
        RightClick = DriverApi.BUTTON_FUNCTION_TABLE.Menu,
        WheelClick = DriverApi.BUTTON_FUNCTION_TABLE.UniversalScrolling,
        BackwardClick = DriverApi.BUTTON_FUNCTION_TABLE.IEBackward,
        ForwardClick = DriverApi.BUTTON_FUNCTION_TABLE.IEForward,
        WheelUp = DriverApi.BUTTON_FUNCTION_TABLE.ScrollUp,
        WheelDown = DriverApi.BUTTON_FUNCTION_TABLE.ScrollDown,
        WheelLeft = DriverApi.BUTTON_FUNCTION_TABLE.TiltLeft,
        WheelRight = DriverApi.BUTTON_FUNCTION_TABLE.TiltRight,
        DpiLoop = DriverApi.BUTTON_FUNCTION_TABLE.DpiCycle,
        /// <summary>
        /// DPIAdjust is the driver's DpiUp and DPIReduce its DpiDown, apart from DpiLoop's
        /// DpiCycle.
        /// </summary>
        DPIAdjust = DriverApi.BUTTON_FUNCTION_TABLE.DpiUp,
        DPIReduce = DriverApi.BUTTON_FUNCTION_TABLE.DpiDown,
        EasyAim = DriverApi.BUTTON_FUNCTION_TABLE.EasyAimDpi,
        Shortcut = DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut,
        Macro = DriverApi.BUTTON_FUNCTION_TABLE.AssignMacro,
        MultimediaPreviousTrack = DriverApi.BUTTON_FUNCTION_TABLE.PreTrack,
        MultimediaNext = DriverApi.BUTTON_FUNCTION_TABLE.NextTrack,
        MultimediaPlay = DriverApi.BUTTON_FUNCTION_TABLE.PlayPause,
        MultimediaStop = DriverApi.BUTTON_FUNCTION_TABLE.Stop,
        MultimediaMute = DriverApi.BUTTON_FUNCTION_TABLE.Mute,
        MultimediaVolumeUp = DriverApi.BUTTON_FUNCTION_TABLE.VolumeUp,
        MultimediaVolumeDown = DriverApi.BUTTON_FUNCTION_TABLE.VolumeDown,
        LaunchEmail = DriverApi.BUTTON_FUNCTION_TABLE.WindowsEMail,
        AppWeb0 = DriverApi.BUTTON_FUNCTION_TABLE.WindowsWwwFavorites,
        AppWeb1 = DriverApi.BUTTON_FUNCTION_TABLE.WindowsWwwForward,
        AppWeb2 = DriverApi.BUTTON_FUNCTION_TABLE.WindowsWwwBack,
        AppWeb3 = DriverApi.BUTTON_FUNCTION_TABLE.WindowsWwwStop,
        AppWeb5 = DriverApi.BUTTON_FUNCTION_TABLE.WindowsWwwRefresh,
        AppWeb6 = DriverApi.BUTTON_FUNCTION_TABLE.WindowsIEBrowseHome,
        AppWeb7 = DriverApi.BUTTON_FUNCTION_TABLE.WindowsWwwSearch,
        Fn = DriverApi.BUTTON_FUNCTION_TABLE.FN,
        SwitchConfigurationFile = DriverApi.BUTTON_FUNCTION_TABLE.ProfileCycle,
        LeftActive = DriverApi.BUTTON_FUNCTION_TABLE.LeftActive,
        RightActive = DriverApi.BUTTON_FUNCTION_TABLE.RightActive,
    }

    /// <summary>
    /// The modifier byte of the precise-aim assignment: the factor its DPI byte is taken by.
    /// </summary>
    public enum ModifyKeyCodeType : byte
    {
        /// <summary>
        /// The byte is not the factor itself: 0 stands for taking the DPI byte by 1, and 1 for
        /// taking it by 2.
        /// </summary>
        KeyDPIArgMulToBy_1 = 0,
        KeyDPIArgMulToBy_2 = 1,
    }
}

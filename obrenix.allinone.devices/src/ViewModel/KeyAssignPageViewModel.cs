/*
 * Backs the button-assignment page of a MOJO7 device. It shows what each of 21 assignable buttons
 * does in one key layer of the current profile, lets the user pick a new function from eight
 * category lists, and writes the result to the device. Initialization builds the lists, the macro
 * wrappers and a lookup table of known items, then Refresh turns each stored ButtonModel of the
 * shown layer back into an item through FindAssignItem. A pick reaches SetKeyAssignItem, which
 * sets the bound property, rewrites the layer's ButtonModel through GetButtonInfo and records an
 * undo entry that CancelAction replays. Save converts both layers to driver structs, sends the
 * macros the profile uses and then the keys, and saves the profile file.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using obrenix.allinone.model;
using obrenix.allinone.controls;
using obrenix.allinone.devices.MOJO7.Common;
using obrenix.allinone.devices.MOJO7.Model;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.Controls;
using obrenix.allinone.common.Enum;
using obrenix.allinone.devices.MOJO7.Api;
using obrenix.allinone.interfaces.Model;
using obrenix.allinone.common.Utils;
using System.Threading;
using obrenix.allinone.viewmodel;
using obrenix.allinone.controls.KeyAssignControls;
using KeyAssignMenuItem = obrenix.allinone.model.KeyAssignMenuItem;

namespace obrenix.allinone.devices.MOJO7.ViewModel
{
    /// <summary>
    /// Initialization must run before the page is used: it creates the lists, the lookup table and
    /// the dictionaries that Refresh, GetFunctionList and the click handlers read. The static items
    /// below are single shared instances, so a change made to one of them, such as the Fn modifier
    /// or the accurate-click DPI, is seen by every page and list that holds it.
    /// </summary>
    public class KeyAssignPageViewModel : MOJO7ViewModelBase
    {
        /// <summary>
        /// Picking this item does not assign it: KeyAssignFunctionListItem_OnClick replaces it with
        /// the selected button's entry in MouseKeys. It is not in _assignmentItems, so
        /// OnLanguageChangedNotifyHandler renames it separately.
        /// </summary>
        private static AssignmentItem DEFAULT_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Default), GetString(nameof(AssignmentValue.Default))) { Function = (byte)AssignmentFunction.Default };
        private static AssignmentItem UNKNOW_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Unknow), GetString(nameof(AssignmentValue.Unknow))) { Function = (byte)AssignmentFunction.Default, IsEnable = false };
        /// <summary>
        /// Goes first into _assignmentItems, so it is what FindAssignItem returns for any stored
        /// button it cannot match.
        /// </summary>
        private static AssignmentItem DISABLE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Disable), GetString(nameof(AssignmentValue.Disable))) { Function = (byte)AssignmentFunction.Default };
        /// <summary>
        /// Every item holds its resource key as Value, its localized caption as Text and the driver
        /// function as a byte; the bound properties and lists keep references to these same
        /// objects.
        /// </summary>
        public static AssignmentItem LEFT_CLICK_ITEM = new AssignmentItem(0, nameof(AssignmentValue.LeftClick), GetString(nameof(AssignmentValue.LeftClick))) { Function = (byte)AssignmentFunction.LeftClick };
        public static AssignmentItem RIGHT_CLICK_ITEM = new AssignmentItem(0, nameof(AssignmentValue.RightClick), GetString(nameof(AssignmentValue.RightClick))) { Function = (byte)AssignmentFunction.RightClick };
        public static AssignmentItem WHEEL_CLICK_ITEM = new AssignmentItem(0, nameof(AssignmentValue.WheelClick), GetString(nameof(AssignmentValue.WheelClick))) { Function = (byte)AssignmentFunction.WheelClick };
        public static AssignmentItem WHEEL_UP_ITEM = new AssignmentItem(0, nameof(AssignmentValue.WheelUp), GetString(nameof(AssignmentValue.WheelUp))) { Function = (byte)AssignmentFunction.WheelUp };
        public static AssignmentItem WHEEL_DOWN_ITEM = new AssignmentItem(0, nameof(AssignmentValue.WheelDown), GetString(nameof(AssignmentValue.WheelDown))) { Function = (byte)AssignmentFunction.WheelDown };
        public static AssignmentItem WHEEL_LEFT_ITEM = new AssignmentItem(0, nameof(AssignmentValue.WheelLeft), GetString(nameof(AssignmentValue.WheelLeft))) { Function = (byte)AssignmentFunction.WheelLeft };
        public static AssignmentItem WHEEL_RIGHT_ITEM = new AssignmentItem(0, nameof(AssignmentValue.WheelRight), GetString(nameof(AssignmentValue.WheelRight))) { Function = (byte)AssignmentFunction.WheelRight };
        public static AssignmentItem FORWARD_CLICK_ITEM = new AssignmentItem(0, nameof(AssignmentValue.ForwardClick), GetString(nameof(AssignmentValue.ForwardClick))) { Function = (byte)AssignmentFunction.ForwardClick };
        public static AssignmentItem BACKWARD_CLICK_ITEM = new AssignmentItem(0, nameof(AssignmentValue.BackwardClick), GetString(nameof(AssignmentValue.BackwardClick))) { Function = (byte)AssignmentFunction.BackwardClick };
        /// <summary>
        /// Key and Modify here are only starting values: SetKeyAssignItem overwrites both on this
        /// shared object from the profile's AimDpi each time it is assigned.
        /// </summary>
        public static AssignmentItem ACCURATE_CLICK_ITEM = new AssignmentItem(0, nameof(AssignmentValue.AccurateClick), GetString(nameof(AssignmentValue.AccurateClick))) { Function = (byte)AssignmentFunction.EasyAim, Key = (byte)HidKey.key_d };
        /// <summary>
        /// Uses the literal constant as both Value and resource key instead of a
        /// nameof(AssignmentValue...) name.
        /// </summary>
        public static AssignmentItem DPI_PLUS_ITEM = new AssignmentItem(0, DPI_PLUS, GetString(DPI_PLUS)) { Function = (byte)AssignmentFunction.DPIAdjust };
        public static AssignmentItem DPI_REDUCE_ITEM = new AssignmentItem(0, DPI_REDUCE, GetString(DPI_REDUCE)) { Function = (byte)AssignmentFunction.DPIReduce };
        public static AssignmentItem DPI_LOOP_ITEM = new AssignmentItem(0, nameof(AssignmentValue.DpiLoop), GetString(nameof(AssignmentValue.DpiLoop))) { Function = (byte)AssignmentFunction.DpiLoop };
        public static AssignmentItem SWITCH_PROFILE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.SwitchProfile), GetString(nameof(AssignmentValue.SwitchProfile))) { Function = (byte)AssignmentFunction.SwitchConfigurationFile };
        /// <summary>
        /// Modify starts at 0 and is rewritten by the FnType setter whenever FnType changes; the
        /// item is in _assignmentItems but in none of the lists whose Items Initialization sets.
        /// </summary>
        public static AssignmentItem FN_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Fn), GetString(nameof(AssignmentValue.Fn))) { Function = (byte)AssignmentFunction.Fn, Modify = (byte)0 };

        /// <summary>
        /// Multimedia items carry a Function only; FindAssignItem's last branch matches them on
        /// Function and Key together.
        /// </summary>
        private static AssignmentItem PREVIOUS_TRACK_ITEM = new AssignmentItem(0, nameof(AssignmentValue.PreviousTrack), GetString(nameof(AssignmentValue.PreviousTrack))) { Function = (byte)AssignmentFunction.MultimediaPreviousTrack };
        private static AssignmentItem NEXT_TRACK_ITEM = new AssignmentItem(0, nameof(AssignmentValue.NextTrack), GetString(nameof(AssignmentValue.NextTrack))) { Function = (byte)AssignmentFunction.MultimediaNext };
        private static AssignmentItem VOLUME_UP_ITEM = new AssignmentItem(0, nameof(AssignmentValue.VolumeUp), GetString(nameof(AssignmentValue.VolumeUp))) { Function = (byte)AssignmentFunction.MultimediaVolumeUp };
        private static AssignmentItem VOLUME_DOWN_ITEM = new AssignmentItem(0, nameof(AssignmentValue.VolumeDown), GetString(nameof(AssignmentValue.VolumeDown))) { Function = (byte)AssignmentFunction.MultimediaVolumeDown };
        private static AssignmentItem MUTE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Mute), GetString(nameof(AssignmentValue.Mute))) { Function = (byte)AssignmentFunction.MultimediaMute };
        private static AssignmentItem PLAY_PAUSE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.PlayPause), GetString(nameof(AssignmentValue.PlayPause))) { Function = (byte)AssignmentFunction.MultimediaPlay };
        private static AssignmentItem STOP_MEDIA_ITEM = new AssignmentItem(0, nameof(AssignmentValue.StopMedia), GetString(nameof(AssignmentValue.StopMedia))) { Function = (byte)AssignmentFunction.MultimediaStop };

        private static AssignmentItem HOME_PAGE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.WebHomePage), GetString(nameof(AssignmentValue.WebHomePage))) { Function = (byte)AssignmentFunction.AppWeb6 };
        private static AssignmentItem PREVIOUS_PAGE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.PreviousPage), GetString(nameof(AssignmentValue.PreviousPage))) { Function = (byte)AssignmentFunction.AppWeb2 };
        private static AssignmentItem NEXT_PAGE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.NextPage), GetString(nameof(AssignmentValue.NextPage))) { Function = (byte)AssignmentFunction.AppWeb1 };
        private static AssignmentItem STOP_PAGE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.StopPage), GetString(nameof(AssignmentValue.StopPage))) { Function = (byte)AssignmentFunction.AppWeb3 };
        private static AssignmentItem REFRESH_PAGE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.RefreshPage), GetString(nameof(AssignmentValue.RefreshPage))) { Function = (byte)AssignmentFunction.AppWeb5 };
        private static AssignmentItem SEARCH_PAGE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.SearchPage), GetString(nameof(AssignmentValue.SearchPage))) { Function = (byte)AssignmentFunction.AppWeb7 };
        private static AssignmentItem ADD_FAVORITE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.AddFavorite), GetString(nameof(AssignmentValue.AddFavorite))) { Function = (byte)AssignmentFunction.AppWeb0 };
        /// <summary>
        /// The only browser item sent as a Ctrl shortcut rather than as an AppWeb or launch
        /// function.
        /// </summary>
        private static AssignmentItem NEW_TAB_ITEM = new AssignmentItem(0, nameof(AssignmentValue.NewTab), GetString(nameof(AssignmentValue.NewTab))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_t };
        private static AssignmentItem EMAIL_ITEM = new AssignmentItem(0, nameof(AssignmentValue.EMail), GetString(nameof(AssignmentValue.EMail))) { Function = (byte)AssignmentFunction.LaunchEmail };

        /// <summary>
        /// Editing items are all Shortcut functions, which FindAssignItem matches on Function, Key
        /// and Modify together, so a stored Ctrl+X maps back here but an X with another modifier
        /// does not.
        /// </summary>
        private static AssignmentItem CUT_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Cut), GetString(nameof(AssignmentValue.Cut))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_x };
        private static AssignmentItem COPY_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Copy), GetString(nameof(AssignmentValue.Copy))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_c };
        private static AssignmentItem PASTE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Paste), GetString(nameof(AssignmentValue.Paste))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_v };
        private static AssignmentItem DELETE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Delete), GetString(nameof(AssignmentValue.Delete))) { Function = (byte)AssignmentFunction.Shortcut, Key = (byte)HidKey.key_del };
        private static AssignmentItem SEARCH_WORD_ITEM = new AssignmentItem(0, nameof(AssignmentValue.SearchWord), GetString(nameof(AssignmentValue.SearchWord))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_f };
        private static AssignmentItem SELECT_ALL_ITEM = new AssignmentItem(0, nameof(AssignmentValue.SelectAll), GetString(nameof(AssignmentValue.SelectAll))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_a };
        private static AssignmentItem RECOVER_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Recover), GetString(nameof(AssignmentValue.Recover))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_z };
        private static AssignmentItem REVOKE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Revoke), GetString(nameof(AssignmentValue.Revoke))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_y };
        private static AssignmentItem NEW_ITEM = new AssignmentItem(0, nameof(AssignmentValue.New), GetString(nameof(AssignmentValue.New))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_n };
        private static AssignmentItem OPEN_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Open), GetString(nameof(AssignmentValue.Open))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_o };
        private static AssignmentItem SAVE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Save), GetString(nameof(AssignmentValue.Save))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_s };
        private static AssignmentItem PRINT_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Print), GetString(nameof(AssignmentValue.Print))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Ctrl, Key = (byte)HidKey.key_p };

        /// <summary>
        /// EXPLORER_ITEM and MY_COMPUTER_ITEM hold the same Win+E shortcut; only EXPLORER_ITEM is
        /// in _assignmentItems, so a stored Win+E always reads back as Explorer.
        /// </summary>
        private static AssignmentItem EXPLORER_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Explorer), GetString(nameof(AssignmentValue.Explorer))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Win, Key = (byte)HidKey.key_e };
        private static AssignmentItem ZOOM_OUT_ITEM = new AssignmentItem(0, nameof(AssignmentValue.ZoomOut), GetString(nameof(AssignmentValue.ZoomOut))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Win, Key = (byte)HidKey.key_neg };
        private static AssignmentItem ZOOM_IN_ITEM = new AssignmentItem(0, nameof(AssignmentValue.ZoomIn), GetString(nameof(AssignmentValue.ZoomIn))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Win, Key = (byte)HidKey.key_equal };
        private static AssignmentItem MAXIMIZE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Maximize), GetString(nameof(AssignmentValue.Maximize))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Win, Key = (byte)HidKey.key_up_arrow };
        private static AssignmentItem MINIMIZE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Minimize), GetString(nameof(AssignmentValue.Minimize))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Win, Key = (byte)HidKey.key_dn_arrow };
        private static AssignmentItem DESKTOP_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Desktop), GetString(nameof(AssignmentValue.Desktop))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Win, Key = (byte)HidKey.key_d };
        private static AssignmentItem MY_COMPUTER_ITEM = new AssignmentItem(0, nameof(AssignmentValue.MyComputer), GetString(nameof(AssignmentValue.MyComputer))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Win, Key = (byte)HidKey.key_e };
        private static AssignmentItem SUSPEND_ITEM = new AssignmentItem(0, nameof(AssignmentValue.Suspend), GetString(nameof(AssignmentValue.Suspend))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Alt, Key = (byte)HidKey.key_f4 };
        private static AssignmentItem POWER_OFF_ITEM = new AssignmentItem(0, nameof(AssignmentValue.PowerOff), GetString(nameof(AssignmentValue.PowerOff))) { Function = (byte)AssignmentFunction.Shortcut, Modify = (byte)ModifyKeyValue.Win, Key = (byte)HidKey.key_f4 };

        public static AssignmentItem SHIFT_MODEL_ITEM = new AssignmentItem(0, nameof(AssignmentValue.ShiftClickSwitch), GetString(nameof(AssignmentValue.ShiftClickSwitch))) { Function = (byte)AssignmentFunction.Default };

        /// <summary>
        /// Both active items appear in the mouse list and in _assignmentItems, and have their own
        /// switch cases in SetKeyAssignItem.
        /// </summary>
        public static AssignmentItem LEFT_ACTIVE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.LeftActive), GetString(nameof(AssignmentValue.LeftActive))) { Function = (byte)AssignmentFunction.LeftActive };
        public static AssignmentItem RIGHT_ACTIVE_ITEM = new AssignmentItem(0, nameof(AssignmentValue.RightActive), GetString(nameof(AssignmentValue.RightActive))) { Function = (byte)AssignmentFunction.RightActive };

        /// <summary>
        /// Starting items for the seven numbered buttons; each sends the single digit key that is
        /// also its Value and Text, so they are not localized. None is in _assignmentItems, so
        /// FindAssignItem never returns these instances and a stored digit reads back as whatever
        /// matching item the lookup table holds.
        /// </summary>
        public static AssignmentItem BUTTON_1_ITEM = new AssignmentItem(0, "5", "5") { Function = (byte)AssignmentFunction.Shortcut, Key = ((byte)HidKey.key_5) };
        public static AssignmentItem BUTTON_2_ITEM = new AssignmentItem(0, "6", "6") { Function = (byte)AssignmentFunction.Shortcut, Key = ((byte)HidKey.key_6) };
        public static AssignmentItem BUTTON_3_ITEM = new AssignmentItem(0, "7", "7") { Function = (byte)AssignmentFunction.Shortcut, Key = ((byte)HidKey.key_7) };
        public static AssignmentItem BUTTON_4_ITEM = new AssignmentItem(0, "3", "3") { Function = (byte)AssignmentFunction.Shortcut, Key = ((byte)HidKey.key_3) };
        public static AssignmentItem BUTTON_5_ITEM = new AssignmentItem(0, "2", "2") { Function = (byte)AssignmentFunction.Shortcut, Key = ((byte)HidKey.key_2) };
        public static AssignmentItem BUTTON_6_ITEM = new AssignmentItem(0, "1", "1") { Function = (byte)AssignmentFunction.Shortcut, Key = ((byte)HidKey.key_1) };
        public static AssignmentItem BUTTON_7_ITEM = new AssignmentItem(0, "4", "4") { Function = (byte)AssignmentFunction.Shortcut, Key = ((byte)HidKey.key_4) };

        /// <summary>
        /// Resource keys of the category captions, also used as the Value of each KeyAssignMenuItem
        /// so the captions can be re-localized.
        /// </summary>
        private const string RECOVER_DEFAULT = "RecoverToDefault";
        private const string KEYBOARD_FUNC = "KeyboardFunc";
        private const string MOUSE_FUNC = "MouseFunc";
        private const string MULTI_MEDIA = "MultiMedia";
        private const string INTERNET_FUNC = "InternetFunc";
        private const string WORD_FUNC = "WordFunc";
        private const string SYSTEM_FUNC = "SystemFunc";
        private const string MACRO_FUNC = "MacroFunc";

        /// <summary>
        /// SetKeyAssignItem switches on the Name of the selected control, so a button control must
        /// be named exactly as one of the button constants for a pick to take effect; the same
        /// texts equal the names of the bound properties.
        /// </summary>
        private const string DEFAULT = "Default";
        private const string LEFT_CLICK = "LeftClick";
        private const string RIGHT_CLICK = "RightClick";
        private const string WHEEL_CLICK = "WheelClick";
        private const string WHEEL_UP = "WheelUp";
        private const string WHEEL_DOWN = "WheelDown";
        private const string WHEEL_LEFT = "WheelLeft";
        private const string WHEEL_RIGHT = "WheelRight";
        private const string FORWARD_CLICK = "ForwardClick";
        private const string BACKWARD_CLICK = "BackwardClick";
        private const string ACCURATE_CLICK = "AccurateClick";
        private const string DPI_PLUS = "DPI+";
        private const string DPI_REDUCE = "DPI-";
        private const string DPI_LOOP = "DpiLoop";
        private const string SWITCH_PROFILE = "SwitchProfile";
        private const string LEFT_ACTIVE = "LeftActive";
        private const string RIGHT_ACTIVE = "RightActive";
        private const string FN = "Fn";

        private const string PREVIOUS_TRACK = "PreviousTrack";
        private const string NEXT_TRACK = "NextTrack";
        private const string VOLUME_UP = "VolumeUp";
        private const string VOLUME_DOWN = "VolumeDown";
        private const string MUTE = "Mute";
        private const string PLAY_PAUSE = "PlayPause";
        private const string STOP_MEDIA = "StopMedia";

        private const string HOME_PAGE = "WebHomePage";
        private const string PREVIOUS_PAGE = "PreviousPage";
        private const string NEXT_PAGE = "NextPage";
        private const string STOP_PAGE = "StopPage";
        private const string REFRESH_PAGE = "RefreshPage";
        private const string SEARCH_PAGE = "SearchPage";
        private const string ADD_FAVORITE = "AddFavorite";
        private const string NEW_TAB = "NewTab";
        private const string EMAIL = "EMail";


        private const string CUT = "Cut";
        private const string COPY = "Copy";
        private const string PASTE = "Paste";
        private const string DELETE = "Delete";
        private const string SEARCH_WORD = "SearchWord";
        private const string SELECT_ALL = "SelectAll";
        private const string RECOVER = "Recover";
        private const string REVOKE = "Revoke";
        private const string NEW = "New";
        private const string OPEN = "Open";
        private const string SAVE = "Save";
        private const string PRINT = "Print";


        private const string EXPLORER = "Explorer";
        private const string ZOOM_OUT = "ZoomOut";
        private const string ZOOM_IN = "ZoomIn";
        private const string MAXIMIZE = "Maximize";
        private const string MINIMIZE = "Minimize";
        private const string DESKTOP = "Desktop";
        private const string MY_COMPUTER = "MyComputer";
        private const string SUSPEND = "Suspend";
        private const string POWER_OFF = "PowerOff";

        private const string SHIFT_MODEL = "ShiftClickSwitch";
        /// <summary>
        /// Button1 to Button7 route to the layer's ShortutKey1 to ShortutKey7 slots.
        /// </summary>
        private const string BUTTON_1 = "Button1";
        private const string BUTTON_2 = "Button2";
        private const string BUTTON_3 = "Button3";
        private const string BUTTON_4 = "Button4";
        private const string BUTTON_5 = "Button5";
        private const string BUTTON_6 = "Button6";
        private const string BUTTON_7 = "Button7";

        private const string UNKNOW = "Unknow";
        private const string DISABLE = "Disable";

        /// <summary>
        /// Category lists keyed by the same numbers, 0 to 7, as the Index of the menu items, so a
        /// menu index can be passed straight to GetFunctionList.
        /// </summary>
        private Dictionary<int, IKeyAssignFunctionList> _functionListDic;
        /// <summary>
        /// Each entry holds the button name, the item it replaced and the new item. CancelAction
        /// pops them newest first. Only a fully successful Save or a change of layer or profile
        /// clears it.
        /// </summary>
        private Stack<KeyAssignAction> _assignStack = new Stack<KeyAssignAction>();
        /// <summary>
        /// One wrapper per device macro; this same instance becomes the macro list's Items, so
        /// editing it in place updates that list.
        /// </summary>
        private ObservableCollection<AssignmentItem> _macroKeys = new ObservableCollection<AssignmentItem>();
        /// <summary>
        /// Starts at 1; together with LoopType it is bound two-way to the macro list and copied
        /// into a macro when that macro is assigned.
        /// </summary>
        private byte _loopCount = 1;
        /// <summary>
        /// Lookup table for FindAssignItem; List.Find returns the first match, so the order in
        /// which Initialization fills it decides ties.
        /// </summary>
        private List<AssignmentItem> _assignmentItems = new List<AssignmentItem>();
        private ObservableCollection<KeyAssignMenuItem> _menuItems;
        /// <summary>
        /// Supplies the item a DEFAULT pick restores for each button control; this class never adds
        /// entries itself.
        /// </summary>
        private Dictionary<ISelectableControl, AssignmentItem> _mouseKeys;
        /// <summary>
        /// The button control being edited; its FrameworkElement Name picks the case in
        /// SetKeyAssignItem, and while it is null list clicks change nothing.
        /// </summary>
        private ISelectableControl _selectedKey;
        private LoopType _loopType;
        public ObservableCollection<KeyAssignMenuItem> MenuItems { get => _menuItems; set => SetProperty(ref _menuItems, value); }
        public Dictionary<ISelectableControl, AssignmentItem> MouseKeys { get => _mouseKeys; set => SetProperty(ref _mouseKeys, value); }
        public ObservableCollection<AssignmentItem> MacroKeys { get => _macroKeys; set => SetProperty(ref _macroKeys, value); }
        public ISelectableControl SelectedKey { get => _selectedKey; set => SetProperty(ref _selectedKey, value); }
        public LoopType LoopType { get => _loopType; set => SetProperty(ref _loopType, value); }
        public byte LoopCount { get => _loopCount; set => SetProperty(ref _loopCount, value); }

        /// <summary>
        /// Each property starts as the item of its own function, and buttons 1 to 7 as their digit
        /// shortcuts, until Refresh replaces them from the profile.
        /// </summary>
        private AssignmentItem _leftClick = LEFT_CLICK_ITEM;
        private AssignmentItem _rightClick = RIGHT_CLICK_ITEM;
        private AssignmentItem _wheelClick = WHEEL_CLICK_ITEM;
        private AssignmentItem _wheelUp = WHEEL_UP_ITEM;
        private AssignmentItem _wheelDown = WHEEL_DOWN_ITEM;
        private AssignmentItem _wheelLeft = WHEEL_LEFT_ITEM;
        private AssignmentItem _wheelRight = WHEEL_RIGHT_ITEM;
        private AssignmentItem _forwardClick = FORWARD_CLICK_ITEM;
        private AssignmentItem _backwardClick = BACKWARD_CLICK_ITEM;
        private AssignmentItem _accurateClick = ACCURATE_CLICK_ITEM;
        private AssignmentItem _dpiLoop = DPI_LOOP_ITEM;
        private AssignmentItem _rightActive = RIGHT_ACTIVE_ITEM;
        private AssignmentItem _leftActive = LEFT_ACTIVE_ITEM;

        private AssignmentItem _button1 = BUTTON_1_ITEM;
        private AssignmentItem _button2 = BUTTON_2_ITEM;
        private AssignmentItem _button3 = BUTTON_3_ITEM;
        private AssignmentItem _button4 = BUTTON_4_ITEM;
        private AssignmentItem _button5 = BUTTON_5_ITEM;
        private AssignmentItem _button6 = BUTTON_6_ITEM;
        private AssignmentItem _button7 = BUTTON_7_ITEM;

        private AssignmentItem _switchProfile = SWITCH_PROFILE_ITEM;

        /// <summary>
        /// Each setter passes the matching name constant, whose text equals the property's own
        /// name, to SetProperty.
        /// </summary>
        public AssignmentItem LeftClick { get => _leftClick; set => SetProperty(ref _leftClick, value, LEFT_CLICK); }
        public AssignmentItem RightClick { get => _rightClick; set => SetProperty(ref _rightClick, value, RIGHT_CLICK); }
        public AssignmentItem WheelClick { get => _wheelClick; set => SetProperty(ref _wheelClick, value, WHEEL_CLICK); }
        public AssignmentItem WheelUp { get => _wheelUp; set => SetProperty(ref _wheelUp, value, WHEEL_UP); }
        public AssignmentItem WheelDown { get => _wheelDown; set => SetProperty(ref _wheelDown, value, WHEEL_DOWN); }
        public AssignmentItem WheelLeft { get => _wheelLeft; set => SetProperty(ref _wheelLeft, value, WHEEL_LEFT); }
        public AssignmentItem WheelRight { get => _wheelRight; set => SetProperty(ref _wheelRight, value, WHEEL_RIGHT); }
        public AssignmentItem ForwardClick { get => _forwardClick; set => SetProperty(ref _forwardClick, value, FORWARD_CLICK); }
        public AssignmentItem BackwardClick { get => _backwardClick; set => SetProperty(ref _backwardClick, value, BACKWARD_CLICK); }
        public AssignmentItem AccurateClick { get => _accurateClick; set => SetProperty(ref _accurateClick, value, ACCURATE_CLICK); }
        public AssignmentItem DpiLoop { get => _dpiLoop; set => SetProperty(ref _dpiLoop, value, DPI_LOOP); }
        public AssignmentItem RightActive { get => _rightActive; set => SetProperty(ref _rightActive, value, RIGHT_ACTIVE); }
        public AssignmentItem LeftActive { get => _leftActive; set => SetProperty(ref _leftActive, value, LEFT_ACTIVE); }
        public AssignmentItem Button1 { get => _button1; set => SetProperty(ref _button1, value, BUTTON_1); }
        public AssignmentItem Button2 { get => _button2; set => SetProperty(ref _button2, value, BUTTON_2); }
        public AssignmentItem Button3 { get => _button3; set => SetProperty(ref _button3, value, BUTTON_3); }
        public AssignmentItem Button4 { get => _button4; set => SetProperty(ref _button4, value, BUTTON_4); }
        public AssignmentItem Button5 { get => _button5; set => SetProperty(ref _button5, value, BUTTON_5); }
        public AssignmentItem Button6 { get => _button6; set => SetProperty(ref _button6, value, BUTTON_6); }
        public AssignmentItem Button7 { get => _button7; set => SetProperty(ref _button7, value, BUTTON_7); }
        public AssignmentItem SwitchProfile { get => _switchProfile; set => SetProperty(ref _switchProfile, value, SWITCH_PROFILE); }

        private Boolean _isShiftMode;
        public Boolean IsShiftMode { get => _isShiftMode; set => SetProperty(ref _isShiftMode, value); }

        /// <summary>
        /// Which of the profile's key layers, such as LayoutType.Normal or LayoutType.Fn, the page
        /// shows; Refresh reads and SetKeyAssignItem writes model.Keys[_layout].
        /// </summary>
        private LayoutType _layout;
        public LayoutType Layout
        {
            get => _layout;
            set
            {
                // The field is set before Refresh so that Refresh reads the new layer.
                SetProperty(ref _layout, value);
                // Cancel undoes only the shown layer's assignments.
                _assignStack.Clear();
                // Clearing the selection keeps a later list click from writing, into the new
                // layer, a button chosen on the old one.
                SelectedKey = null;
                Refresh();
            }
        }

        private FnType _fnType;
        public FnType FnType
        {
            get => _fnType;
            set
            {
                // The guard keeps Refresh, which assigns model.FnType back on every run, from
                // rewriting both layers when nothing changed.
                if (_fnType != value)
                {
                    SetProperty(ref _fnType, value);

                    // FN_ITEM is static, so every later GetButtonInfo of it on any page carries
                    // this modifier.
                    FN_ITEM.Modify = (byte)_fnType;

                    // Without a device, profile or key table only FN_ITEM and the field change.
                    if (Device is Device device && device.CurProfile is ProfileModelItem profile && profile.Value is ProfileModel model && model?.Keys != null)
                    {
                        // Both layers get the value, not only the shown one, so they agree before
                        // Save sends them.
                        model.Keys[LayoutType.Normal].SetFnType((byte)_fnType);
                        model.Keys[LayoutType.Fn].SetFnType((byte)_fnType);
                        if (model.FnType != value)
                        {
                            model.FnType = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds all page state and may run more than once: every collection is emptied first
        /// and event handlers are detached before they are attached, so a repeat call leaves one
        /// subscription each. Refresh comes last because FindAssignItem needs the filled lookup
        /// table.
        /// </summary>
        public override void Initialization()
        {
            base.Initialization();

            if (_menuItems != null)
            {
                _menuItems.Clear();
            }

            if (_functionListDic != null)
            {
                _functionListDic.Clear();
            }

            if (_mouseKeys != null)
            {
                _mouseKeys.Clear();
            }

            if (_assignStack != null)
            {
                _assignStack.Clear();
            }

            if (_assignmentItems != null)
            {
                _assignmentItems.Clear();
            }

            // Old macro wrappers are disposed before the collection is emptied, because new ones
            // are created below for the same macros.
            if (_macroKeys != null)
            {
                foreach (AssignmentItem item in _macroKeys)
                {
                    if (item is MacroAssignmentItem macroAssignmentItem)
                    {
                        macroAssignmentItem.Dispose();
                    }
                }

                _macroKeys.Clear();
            }

            // The Index of each menu item is the key of its list in _functionListDic; the two pack
            // URIs give the item's two icons.
            _menuItems = new ObservableCollection<KeyAssignMenuItem>
            {
                new KeyAssignMenuItem(0, RECOVER_DEFAULT, GetString(RECOVER_DEFAULT),
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Recover_Default.png",
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Recover_Selected.png"),
                new KeyAssignMenuItem(1, KEYBOARD_FUNC, GetString(KEYBOARD_FUNC),
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Keyboard_Default.png",
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Keyboard_Selected.png"),
                new KeyAssignMenuItem(2, MOUSE_FUNC, GetString(MOUSE_FUNC),
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Mouse_Default.png",
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Mouse_Selected.png"),
                new KeyAssignMenuItem(3, MULTI_MEDIA, GetString(MULTI_MEDIA),
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/MultiMedia_Default.png",
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/MultiMedia_Selected.png"),
                new KeyAssignMenuItem(4, INTERNET_FUNC, GetString(INTERNET_FUNC),
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Internet_Default.png",
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Internet_Selected.png"),
                new KeyAssignMenuItem(5, WORD_FUNC, GetString(WORD_FUNC),
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Word_Default.png",
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Word_Selected.png"),
                new KeyAssignMenuItem(6, SYSTEM_FUNC, GetString(SYSTEM_FUNC),
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/System_Default.png",
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/System_Selected.png"),
                new KeyAssignMenuItem(7, MACRO_FUNC, GetString(MACRO_FUNC),
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Macro_Default.png",
                    "pack://application:,,,/obrenix.allinone.devices;component/MOJO7/Image/Macro_Selected.png")
            };

            // Every non-macro list sends clicks to the same handler, which tells lists apart only
            // by its sender argument.
            var listKeyAssignFunctionList = new KeyAssignFunctionList();
            listKeyAssignFunctionList.OnItemClick += KeyAssignFunctionListItem_OnClick;
            // The first category holds only DEFAULT and DISABLE.
            listKeyAssignFunctionList.Items = new ObservableCollection<AssignmentItem> { DEFAULT_ITEM, DISABLE_ITEM };
            var listKeyAssignKeyboardList = new KeyAssignKeyboardList();
            listKeyAssignKeyboardList.OnItemClick += KeyAssignFunctionListItem_OnClick;
            var listKeyAssignMouseList = new KeyAssignMouseList();
            listKeyAssignMouseList.OnItemClick += KeyAssignFunctionListItem_OnClick;
            listKeyAssignMouseList.Items = new ObservableCollection<AssignmentItem>{LEFT_CLICK_ITEM, RIGHT_CLICK_ITEM, WHEEL_CLICK_ITEM,
                WHEEL_UP_ITEM,WHEEL_DOWN_ITEM, WHEEL_LEFT_ITEM, WHEEL_RIGHT_ITEM,
                FORWARD_CLICK_ITEM, BACKWARD_CLICK_ITEM, ACCURATE_CLICK_ITEM, DPI_PLUS_ITEM,
                DPI_REDUCE_ITEM, DPI_LOOP_ITEM, SWITCH_PROFILE_ITEM,
                LEFT_ACTIVE_ITEM, RIGHT_ACTIVE_ITEM};

            var listKeyAssignMultimediaList = new KeyAssignFunctionList();
            listKeyAssignMultimediaList.OnItemClick += KeyAssignFunctionListItem_OnClick;
            listKeyAssignMultimediaList.Items = new ObservableCollection<AssignmentItem> { PREVIOUS_TRACK_ITEM, NEXT_TRACK_ITEM,
                VOLUME_UP_ITEM, VOLUME_DOWN_ITEM, MUTE_ITEM,
                PLAY_PAUSE_ITEM, STOP_MEDIA_ITEM };

            var listKeyAssignBrowserList = new KeyAssignFunctionList();
            listKeyAssignBrowserList.OnItemClick += KeyAssignFunctionListItem_OnClick;
            listKeyAssignBrowserList.Items = new ObservableCollection<AssignmentItem> { HOME_PAGE_ITEM, PREVIOUS_PAGE_ITEM,
                NEXT_PAGE_ITEM, STOP_PAGE_ITEM, REFRESH_PAGE_ITEM,
                SEARCH_PAGE_ITEM, ADD_FAVORITE_ITEM, NEW_TAB_ITEM, EMAIL_ITEM,};

            var listKeyAssignTextList = new KeyAssignFunctionList();
            listKeyAssignTextList.OnItemClick += KeyAssignFunctionListItem_OnClick;
            listKeyAssignTextList.Items = new ObservableCollection<AssignmentItem> { CUT_ITEM, COPY_ITEM,
                PASTE_ITEM, DELETE_ITEM, SEARCH_WORD_ITEM,
                SELECT_ALL_ITEM, RECOVER_ITEM, REVOKE_ITEM,
                NEW_ITEM, OPEN_ITEM, SAVE_ITEM, PRINT_ITEM};

            var listKeyAssignSystemList = new KeyAssignFunctionList();
            listKeyAssignSystemList.OnItemClick += KeyAssignFunctionListItem_OnClick;
            listKeyAssignSystemList.Items = new ObservableCollection<AssignmentItem> { EXPLORER_ITEM,
                ZOOM_OUT_ITEM, ZOOM_IN_ITEM, MAXIMIZE_ITEM,
                MINIMIZE_ITEM, DESKTOP_ITEM, SUSPEND_ITEM,POWER_OFF_ITEM};

            // The two-way bindings with PropertyChanged updates put the loop choice made in the
            // list into LoopType and LoopCount before KeyAssignMacroListItem_OnClick reads them.
            KeyAssignMacroList listKeyAssignMacro = new KeyAssignMacroList();
            listKeyAssignMacro.SetBinding(KeyAssignMacroList.LoopTypeProperty, new Binding(nameof(LoopType)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            listKeyAssignMacro.SetBinding(KeyAssignMacroList.LoopCountProperty, new Binding(nameof(LoopCount)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            listKeyAssignMacro.DataContext = this;
            listKeyAssignMacro.OnItemClick += KeyAssignMacroListItem_OnClick;

            // Each wrapper copies the macro's Index, text and loop settings, keeps a reference to
            // the MacroItem, and has its handler subscribed to that MacroItem's PropertyChanged.
            if (_macroKeys != null)
            {
                if (Device is Device device)
                {
                    foreach (MacroItem item in device.MacroItems)
                    {
                        MacroAssignmentItem macroAssignmentItem = new MacroAssignmentItem(item.Index, item.Text, item.Text)
                        {
                            Function = (byte)AssignmentFunction.Macro,
                            Key = (byte)item.Index,
                            LoopType = item.LoopType,
                            LoopCount = item.LoopCount,
                            MacroItem = item
                        };

                        item.PropertyChanged += macroAssignmentItem.PropertyChangedHandle;

                        _macroKeys.Add(macroAssignmentItem);
                    }

                    // Detaching first keeps a repeat Initialization from adding a second
                    // CollectionChanged handler.
                    device.MacroItems.CollectionChanged -= MacroItems_CollectionChanged;
                    device.MacroItems.CollectionChanged += MacroItems_CollectionChanged;
                }

                // Sharing _macroKeys as Items lets MacroItems_CollectionChanged refresh the list
                // just by editing the collection.
                listKeyAssignMacro.Items = _macroKeys;

            }

            _functionListDic = new Dictionary<int, IKeyAssignFunctionList>
            {
                { 0, listKeyAssignFunctionList },
                { 1, listKeyAssignKeyboardList },
                { 2, listKeyAssignMouseList },
                { 3, listKeyAssignMultimediaList },
                { 4, listKeyAssignBrowserList },
                { 5, listKeyAssignTextList },
                { 6, listKeyAssignSystemList },
                { 7, listKeyAssignMacro },
            };

            _mouseKeys = new Dictionary<ISelectableControl, AssignmentItem>();

            // _menuItems was replaced through the field rather than the property, so the change is
            // announced by hand.
            OnPropertyChanged(nameof(MenuItems));

            // Same detach-then-attach step as for macros, so reinitializing leaves one
            // ProfileChanged handler.
            if (Device is Device device1)
            {
                device1.ProfileChanged -= OnProfileChanged;
                device1.ProfileChanged += OnProfileChanged;
            }

            // DISABLE_ITEM goes first because FindAssignItem falls back to _assignmentItems[0].
            // Named items precede the keyboard keys appended below, so where both hold the same
            // Function, Key and Modify, Find picks the named one.
            _assignmentItems?.AddRange(new AssignmentItem[] {
                DISABLE_ITEM , LEFT_CLICK_ITEM , RIGHT_CLICK_ITEM,LEFT_ACTIVE_ITEM ,RIGHT_ACTIVE_ITEM, WHEEL_CLICK_ITEM,WHEEL_UP_ITEM , WHEEL_DOWN_ITEM , WHEEL_LEFT_ITEM ,WHEEL_RIGHT_ITEM , FORWARD_CLICK_ITEM ,
                BACKWARD_CLICK_ITEM , ACCURATE_CLICK_ITEM , DPI_PLUS_ITEM , DPI_REDUCE_ITEM , DPI_LOOP_ITEM ,SWITCH_PROFILE_ITEM,FN_ITEM,
                PREVIOUS_TRACK_ITEM , NEXT_TRACK_ITEM , VOLUME_UP_ITEM , VOLUME_DOWN_ITEM , MUTE_ITEM ,PLAY_PAUSE_ITEM ,STOP_MEDIA_ITEM ,
                HOME_PAGE_ITEM , PREVIOUS_PAGE_ITEM , NEXT_PAGE_ITEM , STOP_PAGE_ITEM , REFRESH_PAGE_ITEM ,SEARCH_PAGE_ITEM ,ADD_FAVORITE_ITEM ,
                NEW_TAB_ITEM , EMAIL_ITEM , CUT_ITEM , COPY_ITEM , PASTE_ITEM , DELETE_ITEM , SEARCH_WORD_ITEM , SELECT_ALL_ITEM , RECOVER_ITEM ,
                REVOKE_ITEM , NEW_ITEM , OPEN_ITEM , SAVE_ITEM , PRINT_ITEM , EXPLORER_ITEM ,  ZOOM_OUT_ITEM , ZOOM_IN_ITEM , MAXIMIZE_ITEM , MINIMIZE_ITEM ,
                DESKTOP_ITEM , SUSPEND_ITEM , POWER_OFF_ITEM });

            // Keyboard key items from the static KeyAssignKeyboardList sets are appended so stored
            // keyboard assignments can be matched back to them.
            foreach (var item in KeyAssignKeyboardList.NumberKey())
            {
                _assignmentItems?.Add(item);
            }

            foreach (var item in KeyAssignKeyboardList.LetterNumber())
            {
                _assignmentItems?.Add(item);
            }

            foreach (var item in KeyAssignKeyboardList.FunctionKey())
            {
                _assignmentItems?.Add(item);
            }

            foreach (var item in KeyAssignKeyboardList.PunctuationSymbol())
            {
                _assignmentItems?.Add(item);
            }

            foreach (var item in KeyAssignKeyboardList.FKey())
            {
                _assignmentItems?.Add(item);
            }

            Refresh();
        }

        /// <summary>
        /// Rereads all 21 button properties from the shown layer of the current profile and leaves
        /// them as they are when there is no device, profile or key table. Each goes through its
        /// setter so bindings update.
        /// </summary>
        public override void Refresh()
        {
            if (Device is Device device && device.CurProfile is ProfileModelItem profile && profile.Value is ProfileModel model && model?.Keys != null)
            {
                LeftClick = FindAssignItem(model.Keys[_layout].LeftClick);
                RightClick = FindAssignItem(model.Keys[_layout].RightClick);
                LeftActive = FindAssignItem(model.Keys[_layout].LeftActive);
                RightActive = FindAssignItem(model.Keys[_layout].RightActive);
                WheelClick = FindAssignItem(model.Keys[_layout].WheelClick);
                WheelUp = FindAssignItem(model.Keys[_layout].WheelUp);
                WheelDown = FindAssignItem(model.Keys[_layout].WheelDown);
                WheelLeft = FindAssignItem(model.Keys[_layout].WheelLeft);
                WheelRight = FindAssignItem(model.Keys[_layout].WheelRight);
                ForwardClick = FindAssignItem(model.Keys[_layout].ForwardClick);
                BackwardClick = FindAssignItem(model.Keys[_layout].BackwardClick);
                AccurateClick = FindAssignItem(model.Keys[_layout].AccurateClick);
                DpiLoop = FindAssignItem(model.Keys[_layout].DpiLoop);
                SwitchProfile = FindAssignItem(model.Keys[_layout].SwitchProfile);
                Button1 = FindAssignItem(model.Keys[_layout].ShortutKey1);
                Button2 = FindAssignItem(model.Keys[_layout].ShortutKey2);
                Button3 = FindAssignItem(model.Keys[_layout].ShortutKey3);
                Button4 = FindAssignItem(model.Keys[_layout].ShortutKey4);
                Button5 = FindAssignItem(model.Keys[_layout].ShortutKey5);
                Button6 = FindAssignItem(model.Keys[_layout].ShortutKey6);
                Button7 = FindAssignItem(model.Keys[_layout].ShortutKey7);
                // FnType comes last because its setter writes to both layers; when the value is
                // unchanged it does nothing.
                FnType = model.FnType;
            }
        }

        /// <summary>
        /// Returns the list for a menu index from 0 to 7, or null when the index is unknown or
        /// Initialization has not run. All items of the list are deselected on each call, so a
        /// reopened list shows no leftover highlight.
        /// </summary>
        public IKeyAssignFunctionList GetFunctionList(int index)
        {
            IKeyAssignFunctionList? keyAssignFunctionList = null;

            if (_functionListDic != null && _functionListDic.TryGetValue(index, out var list))
            {
                keyAssignFunctionList = list;

                if (keyAssignFunctionList.Items != null)
                {
                    foreach (var item in keyAssignFunctionList.Items)
                    {
                        item.IsSelected = false;
                    }
                }
            }

            return keyAssignFunctionList;
        }

        /// <summary>
        /// Sends both layers and the profile's macros to the device and saves the profile to file,
        /// returning true only when all three key sends report 1. It returns false at once without
        /// a device, and stays false without a profile or key table, when the feature device will
        /// not open, or when the work throws. The undo stack is cleared only on success, so a
        /// failed save can still be cancelled.
        /// </summary>
        public async Task<bool> Save()
        {
            if (_device == null)
            {
                return false;
            }

            bool ret = false;

            if (Device is Device device && device.CurProfile is ProfileModelItem profileItem && profileItem.Value is ProfileModel profile && profile?.Keys != null)
            {
                // These conversions run before the try, so an exception here leaves Save before
                // any memory is allocated and is not caught by it.
                DriverApi.KEYS keys = profile.Keys[LayoutType.Normal].ToStruct(profile.ProfileId);
                DriverApi.KEYS keys_fn = profile.Keys[LayoutType.Fn].ToStruct(profile.ProfileId);

                // Unmanaged buffers sized for the structs; the finally frees all three whatever
                // happens inside the try.
                nint data = Marshal.AllocHGlobal(Marshal.SizeOf(keys));
                nint data_fn = Marshal.AllocHGlobal(Marshal.SizeOf(keys_fn));
                // One macro buffer is reused for every macro struct sent below.
                nint macro = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DriverApi.MACRO)));

                try
                {
                    // The source cancels after 10 seconds; Task.Run checks a token only before it
                    // starts the delegate, so a send already running is not interrupted.
                    using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
                    {
                        await Task.Run(() =>
                        {
                            // IsLoading is set inside the work and cleared in the continuation,
                            // which runs whether the work finished, faulted or was cancelled.
                            device.IsLoading = true;

                            // If the feature device cannot be opened nothing is sent or saved to
                            // file and ret stays false.
                            if (_device.Open_FeatureDevice())
                            {
                                // Only macros that this profile's buttons use are sent: each
                                // button is matched to a wrapper whose MacroItem.Index equals its
                                // KeyIndex, and buttons with no match are skipped.
                                foreach (var button in profile.GetMacroButton())
                                {
                                    var item = _macroKeys.Where(p => p is MacroAssignmentItem assignment && assignment.MacroItem != null && assignment.MacroItem.Index == button.KeyIndex).FirstOrDefault();

                                    if (item != null)
                                    {
                                        if (item is MacroAssignmentItem _macro)
                                        {
                                            if (_macro.MacroItem != null)
                                            {
                                                // Compares the number of ids needed, one per started
                                                // block of 49 entries, with the ids held. Example:
                                                // 100 entries give Math.Ceiling(100 / 49.0) = 3;
                                                // with 2 ids in ListIndex the ids are refilled, with
                                                // 3 they are kept.
                                                bool isUpdate = Math.Ceiling(_macro.MacroItem.Value.Count / 49d) != (_macro.MacroItem.ListIndex == null ? 0 : _macro.MacroItem.ListIndex.Count);

                                                if (isUpdate)
                                                {
                                                    if (_macro.MacroItem.ListIndex == null)
                                                    {
                                                        _macro.MacroItem.ListIndex = new List<int>();
                                                    }

                                                    // ListIndex is padded with zeros up to IndexCount
                                                    // and each zero slot gets a new id from
                                                    // GenerateMacroId; nonzero ids are kept, and the
                                                    // macro is saved afterwards.
                                                    for (int i = 0; i < _macro.MacroItem.IndexCount; i++)
                                                    {
                                                        if (_macro.MacroItem.ListIndex.Count <= i)
                                                        {
                                                            _macro.MacroItem.ListIndex.Add(0);
                                                        }

                                                        if (_macro.MacroItem.ListIndex[i] == 0)
                                                        {
                                                            _macro.MacroItem.ListIndex[i] = GenerateMacroId();
                                                        }
                                                    }

                                                    _macro.MacroItem.Save();
                                                }
                                            }

                                            // Every struct that ToStruct returns is copied into
                                            // the shared buffer and sent in turn, in the order
                                            // returned.
                                            MacroModel macroModel = new MacroModel(_macro);

                                            var macroStructs = macroModel.ToStruct();

                                            foreach (var macroStruct in macroStructs)
                                            {
                                                // The true argument makes StructureToPtr release
                                                // what the previous struct left in the buffer before
                                                // writing the next.
                                                Marshal.StructureToPtr(macroStruct, macro, true);
                                                _device.SendMacro(macro, 127);
                                            }
                                        }
                                    }
                                }

                                // Keys go out after the macros. The Normal layer is sent twice and
                                // both results must be 1; the log line shows only the second.
                                Marshal.StructureToPtr(keys, data, true);
                                int result = _device.SendKeys(data, 91);
                                int result_1 = _device.SendKeys(data, 91);

                                Marshal.StructureToPtr(keys_fn, data_fn, true);
                                int result_fn = _device.SendKeys_Fn(data_fn, 91);

                                _logger.Info($"Set keys result [{result_1}] keys fn result [{result_fn}].");

                                // The profile is saved to file even when a send returned something
                                // other than 1; only the return value reflects the results.
                                profile.SaveToFile();

                                ret = result == 1 && result_1 == 1 && result_fn == 1;
                            }
                        }, cts.Token).ContinueWith(task =>
                        {
                            // Exceptions from the work are logged here, following InnerException
                            // down from the AggregateException, and are not rethrown, so the catch
                            // below never sees them and ret stays false.
                            if (task.IsFaulted)
                            {
                                for (Exception? exception = task.Exception; exception != null; exception = exception.InnerException)
                                {
                                    _logger.Error(exception);
                                }
                            }

                            device.IsLoading = false;
                        });
                    }
                }
                catch (Exception e)
                {
                    // Reached for failures of the await itself, such as an exception thrown inside
                    // the continuation.
                    ret = false;
                    _logger.Error(e.Message);
                    _logger.Error(e.StackTrace);
                    _logger.Debug($"Set keys error [{e.Message}].");
                }
                finally
                {
                    // The await above waits for the continuation, which runs only after the work
                    // has ended or been skipped, so no send can still be using these buffers.
                    Marshal.FreeHGlobal(data);
                    Marshal.FreeHGlobal(data_fn);
                    Marshal.FreeHGlobal(macro);
                }
            }

            if (ret)
            {
                _assignStack.Clear();
            }

            return ret;
        }

        /// <summary>
        /// Undoes every recorded pick, newest first, by reapplying each record's previous item with
        /// recording off, so the undo pushes nothing new. The left- and right-click warnings can
        /// appear here too; when one is declined, its record is already popped and that button
        /// keeps its current item.
        /// </summary>
        public void CancelAction()
        {
            while (_assignStack.Count > 0)
            {
                KeyAssignAction record = _assignStack.Pop();
                SetKeyAssignItem(record.Key, record.Source, false);
            }
        }

        /// <summary>
        /// Re-localizes each item by using its Value as the resource key; items that FindAssignItem
        /// builds on the fly are not in _assignmentItems and get fresh text from the Refresh at the
        /// end.
        /// </summary>
        protected override void OnLanguageChangedNotifyHandler()
        {
            base.OnLanguageChangedNotifyHandler();

            _assignmentItems.ForEach(item =>
            {
                item.Text = GetString(item.Value);
            });

            if (_menuItems != null)
            {
                foreach (var item in _menuItems)
                {
                    item.Text = GetString(item.Value);
                }
            }

            DEFAULT_ITEM.Text = GetString(DEFAULT_ITEM.Value);
            Refresh();
        }

        /// <summary>
        /// Turns an item into the ButtonModel stored in the layer: Function and Modify are copied,
        /// and KeyIndex is the item's Key for ordinary items or the macro's id for macros.
        /// </summary>
        private ButtonModel GetButtonInfo(AssignmentItem item)
        {
            if (item is MacroAssignmentItem macroItem)
            {
                int index = 0;

                if (macroItem.MacroItem != null )
                {
                    // A macro with Index 0 has no ids yet: it gets IndexCount new ids, the first
                    // becomes its Index and the wrapper's Index and Key, and the macro is saved so
                    // the id persists. IndexCount must be at least 1 here, or reading ListIndex[0]
                    // throws.
                    if (macroItem.MacroItem.Index == 0)
                    {
                        macroItem.MacroItem.ListIndex = new List<int>();

                        for (int i = 0; i < macroItem.MacroItem.IndexCount; i++)
                        {
                            // Each id is added before the next GenerateMacroId call, so when this
                            // macro is one of the device's MacroItems the next search counts it as
                            // taken.
                            int id = GenerateMacroId();
                            macroItem.MacroItem.ListIndex.Add(id);
                        }

                        index = macroItem.MacroItem.ListIndex[0];

                        macroItem.MacroItem.Index = macroItem.MacroItem.ListIndex[0];
                        macroItem.Index = index;
                        macroItem.Key = (byte)index;
                        macroItem.MacroItem.Save();
                    }

                    // A macro that already has an id keeps it; a wrapper without a MacroItem gives
                    // KeyIndex 0.
                    index = macroItem.MacroItem.Index;
                }

                return new ButtonModel
                {
                    ButtonFunction = (DriverApi.BUTTON_FUNCTION_TABLE)item.Function,
                    ModifyKeyCodeType = item.Modify,
                    KeyIndex = (byte)index,
                };
            }
            else
            {
                return new ButtonModel
                {
                    ButtonFunction = (DriverApi.BUTTON_FUNCTION_TABLE)item.Function,
                    ModifyKeyCodeType = item.Modify,
                    KeyIndex = item.Key,
                };
            }
        }

        /// <summary>
        /// Handles clicks in every non-macro list: it highlights only the clicked item within that
        /// list, then assigns it to the selected button. A null item does nothing, and no
        /// assignment is made when no button is selected or the selection is not a
        /// FrameworkElement.
        /// </summary>
        private void KeyAssignFunctionListItem_OnClick(IKeyAssignFunctionList sender, AssignmentItem? item)
        {
            if (item != null)
            {
                if (sender.Items != null)
                {
                    foreach (var function in sender.Items)
                    {
                        foreach (var sub in sender.Items)
                        {
                            if (!sub.Equals(item))
                            {
                                sub.IsSelected = false;
                            }
                        }
                    }

                    item.IsSelected = true;
                    item.Select();
                }

                if (_mouseKeys != null)
                {
                    if (_selectedKey is FrameworkElement element)
                    {
                        // DEFAULT is resolved to the button's own item from MouseKeys; the
                        // selected control must be a key there, or the dictionary indexer throws
                        // KeyNotFoundException.
                        AssignmentItem assignmentItem = item.Value == DEFAULT ? _mouseKeys[_selectedKey] : item;
                        SetKeyAssignItem(element.Name, assignmentItem);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a macro pick: when a FrameworkElement button is selected, the macro wrapper is
        /// assigned to it, otherwise nothing changes. The loop values come from LoopType and
        /// LoopCount, which the list updates through its bindings.
        /// </summary>
        private void KeyAssignMacroListItem_OnClick(IKeyAssignFunctionList sender, MacroAssignmentItem item)
        {
            if (_mouseKeys != null)
            {
                if (_selectedKey is FrameworkElement element)
                {
                    // The macro takes the loop chosen in the list; its file and this item follow.
                    if (item.MacroItem != null)
                    {
                        item.MacroItem.LoopType = LoopType;
                        item.MacroItem.LoopCount = LoopCount;
                    }
                    SetKeyAssignItem(element.Name, item);
                }
            }
        }

        /// <summary>
        /// Applies item to the button named by key in the shown layer: with isRecord true it pushes
        /// an undo record holding the outgoing item, then sets the bound property and stores
        /// GetButtonInfo of the new item in the layer. Nothing happens without a profile and key
        /// table, or when key is not one of the 21 button names.
        /// </summary>
        private void SetKeyAssignItem(string key, AssignmentItem item, bool isRecord = true)
        {
            if (Device is Device device && device.CurProfile is ProfileModelItem profile && profile.Value is ProfileModel model && model?.Keys != null)
            {
                bool ok = true;

                // An accurate-click item carries the profile's AimDpi in Key, in steps of 50 and
                // capped at 25500; above 12750 Modify becomes KeyDPIArgMulToBy_2 and the step
                // count is halved, so Key never exceeds 255. This writes into the passed object,
                // which is the shared ACCURATE_CLICK_ITEM when it comes from the mouse list.
                if (item.Function == (byte)AssignmentFunction.EasyAim)
                {
                    int value = model.AimDpi > 25500 ? 25500 : model.AimDpi;
                    if (value > 12750)
                    {
                        // Example: AimDpi 16000 gives 16000 / 2 / 50 = 160 here; 30000 is capped
                        // to 25500 and gives 255; 3000 takes the else branch and gives 3000 / 50 =
                        // 60.
                        item.Modify = (byte)ModifyKeyCodeType.KeyDPIArgMulToBy_2;
                        item.Key = (byte)(value / 2 / 50);
                    }
                    else
                    {
                        item.Modify = (byte)ModifyKeyCodeType.KeyDPIArgMulToBy_1;
                        item.Key = (byte)(value / 50);
                    }
                }

                switch (key)
                {
                    case LEFT_CLICK:
                        // Taking the left-click function away from the button that has it asks the
                        // user first; no Device, or a null reply from PopupDialog, counts as yes.
                        if (LeftClick.Function == (byte)AssignmentFunction.LeftClick && item.Function != (byte)AssignmentFunction.LeftClick)
                        {
                            ok = Device?.PopupDialog(new NotifyData
                            {
                                Title = GetString(nameof(AssignmentValue.Warning)),
                                Content = GetString("KeyAssignWarning.LeftClick") ?? string.Empty,
                            }) ?? true;
                        }

                        // A declined dialog leaves the property, the layer and the undo stack
                        // unchanged.
                        if (!ok)
                        {
                            break;
                        }

                        // The record is pushed before the property changes, so it holds the
                        // outgoing item.
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, LeftClick, item));
                        }

                        LeftClick = item;
                        // The ButtonModel is built from the property just set, so the layer
                        // matches what the page shows.
                        model.Keys[_layout].LeftClick = GetButtonInfo(LeftClick);
                        break;

                    case RIGHT_CLICK:
                        // Same confirmation as the left-click case, for giving up the right-click
                        // function.
                        if (RightClick.Function == (byte)AssignmentFunction.RightClick && item.Function != (byte)AssignmentFunction.RightClick)
                        {
                            ok = Device?.PopupDialog(new NotifyData
                            {
                                Title = GetString(nameof(AssignmentValue.Warning)),
                                Content = GetString("KeyAssignWarning.RightClick") ?? string.Empty
                            }) ?? true;
                        }

                        if (!ok)
                        {
                            break;
                        }

                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, RightClick, item));
                        }

                        RightClick = item;
                        model.Keys[_layout].RightClick = GetButtonInfo(RightClick);
                        break;

                    // The remaining cases ask nothing and follow the same push, set, store order.
                    case LEFT_ACTIVE:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, LeftActive, item));
                        }

                        LeftActive = item;
                        model.Keys[_layout].LeftActive = GetButtonInfo(LeftActive);
                        break;

                    case RIGHT_ACTIVE:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, RightActive, item));
                        }

                        RightActive = item;
                        model.Keys[_layout].RightActive = GetButtonInfo(RightActive);
                        break;

                    case WHEEL_CLICK:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, WheelClick, item));
                        }

                        WheelClick = item;
                        model.Keys[_layout].WheelClick = GetButtonInfo(WheelClick);
                        break;
                    case WHEEL_UP:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, WheelUp, item));
                        }

                        WheelUp = item;
                        model.Keys[_layout].WheelUp = GetButtonInfo(WheelUp);
                        break;
                    case WHEEL_DOWN:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, WheelDown, item));
                        }
                        WheelDown = item;
                        model.Keys[_layout].WheelDown = GetButtonInfo(WheelDown);
                        break;
                    case WHEEL_LEFT:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, WheelLeft, item));
                        }

                        WheelLeft = item;
                        model.Keys[_layout].WheelLeft = GetButtonInfo(WheelLeft);
                        break;
                    case WHEEL_RIGHT:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, WheelRight, item));
                        }

                        WheelRight = item;
                        model.Keys[_layout].WheelRight = GetButtonInfo(WheelRight);
                        break;
                    case FORWARD_CLICK:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, ForwardClick, item));
                        }

                        ForwardClick = item;
                        model.Keys[_layout].ForwardClick = GetButtonInfo(ForwardClick);
                        break;
                    case BACKWARD_CLICK:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, BackwardClick, item));
                        }

                        BackwardClick = item;
                        model.Keys[_layout].BackwardClick = GetButtonInfo(BackwardClick);
                        break;
                    case ACCURATE_CLICK:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, AccurateClick, item));
                        }

                        AccurateClick = item;
                        model.Keys[_layout].AccurateClick = GetButtonInfo(AccurateClick);
                        break;
                    case DPI_LOOP:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, DpiLoop, item));
                        }

                        DpiLoop = item;
                        model.Keys[_layout].DpiLoop = GetButtonInfo(DpiLoop);
                        break;
                    case SWITCH_PROFILE:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, SwitchProfile, item));
                        }

                        SwitchProfile = item;
                        model.Keys[_layout].SwitchProfile = GetButtonInfo(SwitchProfile);
                        break;

                    // Numbered buttons store into the layer's ShortutKey slots of the same number.
                    case BUTTON_1:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, Button1, item));
                        }

                        Button1 = item;
                        model.Keys[_layout].ShortutKey1 = GetButtonInfo(Button1);
                        break;
                    case BUTTON_2:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, Button2, item));
                        }

                        Button2 = item;
                        model.Keys[_layout].ShortutKey2 = GetButtonInfo(Button2);
                        break;
                    case BUTTON_3:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, Button3, item));
                        }

                        Button3 = item;
                        model.Keys[_layout].ShortutKey3 = GetButtonInfo(Button3);
                        break;
                    case BUTTON_4:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, Button4, item));
                        }

                        Button4 = item;
                        model.Keys[_layout].ShortutKey4 = GetButtonInfo(Button4);
                        break;
                    case BUTTON_5:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, Button5, item));
                        }

                        Button5 = item;
                        model.Keys[_layout].ShortutKey5 = GetButtonInfo(Button5);
                        break;
                    case BUTTON_6:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, Button6, item));
                        }

                        Button6 = item;
                        model.Keys[_layout].ShortutKey6 = GetButtonInfo(Button6);
                        break;
                    case BUTTON_7:
                        if (isRecord)
                        {
                            _assignStack.Push(new KeyAssignAction(key, Button7, item));
                        }

                        Button7 = item;
                        model.Keys[_layout].ShortutKey7 = GetButtonInfo(Button7);
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a stored ButtonModel back to an item for display, using a rule that depends on the
        /// button function. When nothing matches it returns _assignmentItems[0], which
        /// Initialization makes DISABLE_ITEM, so after Initialization the result is never null.
        /// </summary>
        private AssignmentItem? FindAssignItem(ButtonModel model)
        {
            AssignmentItem? item = null;

            // Accurate-click buttons are matched on function alone, because their Key holds the
            // DPI steps, which vary.
            if (model.ButtonFunction == DriverApi.BUTTON_FUNCTION_TABLE.EasyAimDpi)
            {
                item = _assignmentItems.Find(p => p.Function == (byte)model.ButtonFunction);
            }
            else if (model.ButtonFunction == DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut)
            {
                // Shortcuts must match Function, Key and Modify; anything else gets a new item
                // named after its keys.
                item = _assignmentItems.Find(p => p.Function == (byte)model.ButtonFunction && p.Key == model.KeyIndex && p.Modify == model.ModifyKeyCodeType);

                if(item == null)
                {
                    string modify = String.Empty;

                    byte mod = model.ModifyKeyCodeType;

                    // Modify bits map to Ctrl, Shift, Alt and Win in that order. Example: 0x05
                    // sets the Ctrl and Alt bits, so the text becomes "Ctrl+Alt+" followed by the
                    // name EnumUtility.GetName gives for the key.
                    if ((mod & 0x01) > 0) { modify += nameof(ModifyKeyValue.Ctrl) + "+"; }
                    if ((mod & 0x02) > 0) { modify += nameof(ModifyKeyValue.Shift) + "+"; }
                    if ((mod & 0x04) > 0) { modify += nameof(ModifyKeyValue.Alt) + "+"; }
                    if ((mod & 0x08) > 0) { modify += nameof(ModifyKeyValue.Win) + "+"; }

                    HidKey hid = (HidKey)model.KeyIndex;

                    // The new item is not added to _assignmentItems, so each Refresh builds a
                    // fresh one, and its Value and Text are the composed string.
                    item = new(0, modify + EnumUtility.GetName(hid), modify + EnumUtility.GetName(hid)) { Modify = mod, Function = (byte)AssignmentFunction.Shortcut, Key = model.KeyIndex };
                }
            }
            else if (model.ButtonFunction == DriverApi.BUTTON_FUNCTION_TABLE.AssignMacro) 
            {
                // Macros are looked up among the wrappers by MacroItem.Index; if none matches, the
                // device's BoardMacros entry with the same Index supplies a name.
                item = _macroKeys.Where(p => p is MacroAssignmentItem macroItem && macroItem.MacroItem != null && macroItem.MacroItem.Index == model.KeyIndex).FirstOrDefault();

                if (item == null)
                {
                    string str = obrenix.allinone.resources.Languange.LanguangeManager.Instance.GetString("Macro");
                    if (_device != null)
                    {
                        // The stored name bytes are read as UTF-8 with NUL characters removed; an
                        // empty result keeps the localized "Macro" text.
                        var macro = _device.BoardMacros.Where(p => p.Index == model.KeyIndex).FirstOrDefault();
                        string name = macro.MacroName == null ? "" : System.Text.Encoding.UTF8.GetString(macro.MacroName).Replace("\0", "");
                        str = String.IsNullOrEmpty(name) ? str : name;
                    }

                    item = new AssignmentItem(0, str, str) { Modify = (byte)0, Function = (byte)AssignmentFunction.Macro, Key = model.KeyIndex };
                }
            }
            else
            {
                // All other functions match on Function and Key; Modify is not compared.
                item = _assignmentItems.Find(p => p.Function == (byte)model.ButtonFunction && p.Key == model.KeyIndex);
            }

            if (item == null)
            {
                item = _assignmentItems[0];
            }

            return item;
        }

        /// <summary>
        /// A profile switch drops the undo records, which point at the old profile's layer, and
        /// rereads the buttons.
        /// </summary>
        private void OnProfileChanged(IProfileModelItem profile)
        {
            _assignStack.Clear();
            Refresh();
        }

        /// <summary>
        /// Any change to the device's macro collection rebuilds every wrapper, disposing the old
        /// ones first; the macro list sees the change because it shares this collection.
        /// </summary>
        private void MacroItems_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (AssignmentItem item in _macroKeys)
            {
                if (item is MacroAssignmentItem assignmentItem)
                {
                    assignmentItem.Dispose();
                }
            }

            _macroKeys.Clear();

            if (Device is Device device)
            {
                foreach (MacroItem item in device.MacroItems)
                {
                    // Unlike in Initialization, the wrapper's first constructor argument is 0
                    // here, while Key still carries the macro's Index.
                    MacroAssignmentItem macroAssignmentItem = new MacroAssignmentItem(0, item.Text, item.Text)
                    {
                        Function = (byte)AssignmentFunction.Macro,
                        Key = (byte)item.Index,
                        LoopType = item.LoopType,
                        LoopCount = item.LoopCount,
                        MacroItem = item
                    };

                    item.PropertyChanged -= macroAssignmentItem.PropertyChangedHandle;
                    item.PropertyChanged += macroAssignmentItem.PropertyChangedHandle;

                    _macroKeys.Add(macroAssignmentItem);
                }
            }
        }

        /// <summary>
        /// Returns the smallest id from 1 upward that no device macro holds in its ListIndex, or 1
        /// when there is no device. Before searching it releases ids no profile uses: a macro whose
        /// nonzero Index is not the KeyIndex of any macro button in any profile gets Index 0 and a
        /// null ListIndex and is saved.
        /// </summary>
        private int GenerateMacroId()
        {
            int id = 1;

            if (_device != null)
            {
                foreach (MacroItem macroItem in _device.MacroItems)
                {
                    if (macroItem.Index != 0)
                    {
                        bool used = false;

                        foreach (IProfileModelItem profile in _device.Profiles)
                        {
                            if (profile is ProfileModelItem pItem && pItem.Value is ProfileModel model)
                            {
                                foreach (ButtonModel button in model.GetMacroButton())
                                {
                                    if (button.KeyIndex == macroItem.Index)
                                    {
                                        used = true;
                                        break;
                                    }
                                }
                            }

                            if (used)
                            {
                                break;
                            }
                        }

                        if (!used)
                        {
                            macroItem.Index = 0;
                            macroItem.ListIndex = null;
                            macroItem.Save();
                        }
                    }
                }

                // Example: if the macros' ListIndex lists hold 1, 2 and 4, ids 1 and 2 are found
                // taken and the loop stops at 3.
                for (; id <= 255; id++)
                {
                    bool exist = false;

                    foreach (MacroItem item in _device.MacroItems)
                    {
                        if (item.ListIndex != null)
                        {
                            foreach (int index in item.ListIndex)
                            {
                                // exist is reassigned for each index, but both loops stop at the
                                // first hit, so it ends true only when some list holds id.
                                exist = index == id;

                                if (exist)
                                {
                                    break;
                                }
                            }
                        }

                        if (exist)
                        {
                            break;
                        }
                    }

                    if (!exist)
                    {
                        break;
                    }
                }
            }

            return id;
        }
    }
}

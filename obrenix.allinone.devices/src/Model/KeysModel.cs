/*
 * Holds the button assignment for each control of the device and converts that set to and from the
 * driver's KEYS structure. SetValue copies the driver's ButtonSetting slots into the matching
 * ButtonModel objects, and ToStruct builds the 30-slot array back in the same slot order, with
 * empty BUTTON_INFO entries in the slots no model uses. ToDefault rebuilds every model with the
 * functions the property initializers give, and SetFnType pushes one type byte into each model
 * currently assigned the FN function. GetButtons hands all 28 models to callers as a list in a
 * fixed order that differs from the driver slot order.
 */
using obrenix.allinone.common.Enum;
using obrenix.allinone.devices.MOJO7.Api;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static obrenix.allinone.devices.MOJO7.Api.DriverApi;

namespace obrenix.allinone.devices.MOJO7.Model
{

    public class KeysModel
    {
        const string LEFT_CLICK = "LeftClick";
        const string RIGHT_CLICK = "RightClick";
        const string WHEEL_CLICK = "WheelClick";
        const string WHEEL_UP = "WheelUp";
        const string WHEEL_DOWN = "WheelDown";
        const string WHEEL_LEFT = "WheelLeft";
        const string WHEEL_RIGHT = "WheelRight";
        const string FORWARD_CLICK = "ForwardClick";
        const string BACKWARD_CLICK = "BackwardClick";
        const string ACCURATE_CLICK = "AccurateClick";
        const string DPI_PLUS = "DPI+";
        const string DPI_REDUCE = "DPI-";
        const string SWITCH_PROFILE = "SwitchProfile";
        /// <summary>
        /// Each initializer sets the function a control carries by default, and ToDefault repeats
        /// these same values, so a change here must be made there as well.
        /// </summary>
        public ButtonModel LeftClick { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.Click };
        public ButtonModel RightClick { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.Menu };
        public ButtonModel WheelClick { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.UniversalScrolling };
        public ButtonModel WheelUp { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.ScrollUp };
        public ButtonModel WheelDown { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.ScrollDown };
        public ButtonModel WheelLeft { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.TiltLeft };
        public ButtonModel WheelRight { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.TiltRight };
        public ButtonModel BackwardClick { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.IEBackward };
        public ButtonModel ForwardClick { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.IEForward };
        public ButtonModel AccurateClick { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.EasyAimDpi };
        /// <summary>
        /// DpiPlus and DpiReduce, like ShiftModel below, are neither read by SetValue nor written
        /// by ToStruct, so they only reach callers through GetButtons and SetFnType.
        /// </summary>
        public ButtonModel DpiPlus { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.DpiUp };
        public ButtonModel DpiReduce { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.DpiDown };
        public ButtonModel SwitchProfile { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.ProfileCycle };
        /// <summary>
        /// ShiftModel keeps ButtonModel's own default function because no ButtonFunction is given
        /// here or in ToDefault.
        /// </summary>
        public ButtonModel ShiftModel { get; set; } = new();
        public ButtonModel LeftActive { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.LeftActive };
        public ButtonModel RightActive { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.RightActive };
        public ButtonModel DpiLoop { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.DpiCycle };
        public ButtonModel FN { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.FN };
        /// <summary>
        /// The ten shortcut keys share AssignShortcut and differ only by KeyIndex, which runs 30 to
        /// 39 but not in property order: ShortutKey4 to ShortutKey7 use 32, 31, 30 and 33, and
        /// ToDefault must repeat the same numbers.
        /// </summary>
        public ButtonModel ShortutKey1 { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 34 };
        public ButtonModel ShortutKey2 { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 35 };
        public ButtonModel ShortutKey3 { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 36 };
        public ButtonModel ShortutKey4 { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 32 };

        public ButtonModel ShortutKey5 { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 31 };

        public ButtonModel ShortutKey6 { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 30 };

        public ButtonModel ShortutKey7 { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 33 };

        public ButtonModel ShortutKey8 { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 39 };

        public ButtonModel ShortutKey9 { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 37 };

        public ButtonModel ShortutKey10 { get; set; } = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 38 };

        /// <summary>
        /// Builds a new list on every call, holding references to the current model objects, so
        /// edits through the list change this model. Entry order is fixed and is not the driver
        /// slot order: WheelUp is entry 3 here but slot 29 in ToStruct.
        /// </summary>
        public List<ButtonModel> GetButtons()
        {
            // Must equal the number of span assignments below; an entry left unassigned stays
            // null, and an index of 28 or more would throw.
            var count = 28;

            List<ButtonModel> buttonModels = new(count);
            // SetCount grows the list to 28 null entries first, so the span taken next covers
            // every index; writing through the span fills the list's backing array directly.
            CollectionsMarshal.SetCount(buttonModels, count);
            var span = CollectionsMarshal.AsSpan(buttonModels);
            span[0] = LeftClick;
            span[1] = RightClick;
            span[2] = WheelClick;
            span[3] = WheelUp;
            span[4] = WheelDown;
            span[5] = WheelLeft;
            span[6] = WheelRight;
            span[7] = BackwardClick;
            span[8] = ForwardClick;
            span[9] = AccurateClick;
            span[10] = DpiPlus;
            span[11] = DpiReduce;
            span[12] = SwitchProfile;
            span[13] = ShiftModel;
            span[14] = LeftActive;
            span[15] = RightActive;
            span[16] = DpiLoop;
            span[17] = FN;
            span[18] = ShortutKey1;
            span[19] = ShortutKey2;
            span[20] = ShortutKey3;
            span[21] = ShortutKey4;
            span[22] = ShortutKey5;
            span[23] = ShortutKey6;
            span[24] = ShortutKey7;
            span[25] = ShortutKey8;
            span[26] = ShortutKey9;
            span[27] = ShortutKey10;
            return buttonModels;
        }

        /// <summary>
        /// Only models whose ButtonFunction is FN get the byte, and the rest keep their
        /// ModifyKeyCodeType. If the FN model and ShortutKey3 are both set to FN, both receive the
        /// byte. ToDefault builds new models afterwards, which drops the byte.
        /// </summary>
        public void SetFnType(byte type)
        {
            if (LeftClick.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                LeftClick.ModifyKeyCodeType = type;
            }
            if (RightClick.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                RightClick.ModifyKeyCodeType = type;
            }
            if (WheelClick.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                WheelClick.ModifyKeyCodeType = type;
            }
            if (WheelUp.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                WheelUp.ModifyKeyCodeType = type;
            }
            if (WheelDown.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                WheelDown.ModifyKeyCodeType = type;
            }
            if (WheelLeft.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                WheelLeft.ModifyKeyCodeType = type;
            }
            if (WheelRight.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                WheelRight.ModifyKeyCodeType = type;
            }
            if (BackwardClick.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                BackwardClick.ModifyKeyCodeType = type;
            }
            if (ForwardClick.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ForwardClick.ModifyKeyCodeType = type;
            }
            if (AccurateClick.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                AccurateClick.ModifyKeyCodeType = type;
            }
            if (DpiPlus.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                DpiPlus.ModifyKeyCodeType = type;
            }
            if (DpiReduce.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                DpiReduce.ModifyKeyCodeType = type;
            }
            if (SwitchProfile.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                SwitchProfile.ModifyKeyCodeType = type;
            }
            if (ShiftModel.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShiftModel.ModifyKeyCodeType = type;
            }
            if (LeftActive.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                LeftActive.ModifyKeyCodeType = type;
            }
            if (RightActive.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                RightActive.ModifyKeyCodeType = type;
            }
            if (DpiLoop.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                DpiLoop.ModifyKeyCodeType = type;
            }
            if (FN.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                FN.ModifyKeyCodeType = type;
            }

            if (ShortutKey1.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShortutKey1.ModifyKeyCodeType = type;
            }
            if (ShortutKey2.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShortutKey2.ModifyKeyCodeType = type;
            }
            if (ShortutKey3.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShortutKey3.ModifyKeyCodeType = type;

            }
            if (ShortutKey4.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShortutKey4.ModifyKeyCodeType = type;
            }
            if (ShortutKey5.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShortutKey5.ModifyKeyCodeType = type;
            }
            if (ShortutKey6.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShortutKey6.ModifyKeyCodeType = type;
            }
            if (ShortutKey7.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShortutKey7.ModifyKeyCodeType = type;
            }

            if (ShortutKey8.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShortutKey8.ModifyKeyCodeType = type;
            }
            if (ShortutKey9.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShortutKey9.ModifyKeyCodeType = type;
            }
            if (ShortutKey10.ButtonFunction == BUTTON_FUNCTION_TABLE.FN)
            {
                ShortutKey10.ModifyKeyCodeType = type;
            }

        }

        public void SetValue(DriverApi.KEYS data)
        {
            // Slot numbers are fixed and mirror ToStruct. ButtonSetting needs at least 30 entries,
            // or the last reads throw. Slots 3, 4, 20, 24 and 25 are not read, and DpiPlus,
            // DpiReduce and ShiftModel keep their current values.
            LeftClick.SetValue(data.ButtonSetting[0]);
            RightClick.SetValue(data.ButtonSetting[1]);
            WheelClick.SetValue(data.ButtonSetting[2]);
            SwitchProfile.SetValue(data.ButtonSetting[5]);
            LeftActive.SetValue(data.ButtonSetting[6]);
            RightActive.SetValue(data.ButtonSetting[7]);
            DpiLoop.SetValue(data.ButtonSetting[8]);
            FN.SetValue(data.ButtonSetting[9]);
            // Slot order is not property order: ShortutKey1 sits in slot 10 between FN and
            // ForwardClick, and ForwardClick comes before BackwardClick.
            ShortutKey1.SetValue(data.ButtonSetting[10]);
            ForwardClick.SetValue(data.ButtonSetting[11]);
            BackwardClick.SetValue(data.ButtonSetting[12]);
            ShortutKey2.SetValue(data.ButtonSetting[13]);
            ShortutKey3.SetValue(data.ButtonSetting[14]);
            ShortutKey4.SetValue(data.ButtonSetting[15]);
            ShortutKey5.SetValue(data.ButtonSetting[16]);
            ShortutKey6.SetValue(data.ButtonSetting[17]);
            ShortutKey7.SetValue(data.ButtonSetting[18]);
            AccurateClick.SetValue(data.ButtonSetting[19]);
            // Slot 20 is skipped, so ShortutKey8 to ShortutKey10 take slots 21 to 23.
            ShortutKey8.SetValue(data.ButtonSetting[21]);
            ShortutKey9.SetValue(data.ButtonSetting[22]);
            ShortutKey10.SetValue(data.ButtonSetting[23]);
            // The wheel directions take the last four slots in the order left, right, down and up,
            // which is the reverse of their property order for up and down.
            WheelLeft.SetValue(data.ButtonSetting[26]);
            WheelRight.SetValue(data.ButtonSetting[27]);
            WheelDown.SetValue(data.ButtonSetting[28]);
            WheelUp.SetValue(data.ButtonSetting[29]);

        }

        /// <summary>
        /// The array below holds 30 entries in the same slot order SetValue reads. Zero-filled
        /// BUTTON_INFO values go into slots 3, 4, 20, 24 and 25, so a SetValue then ToStruct round
        /// trip keeps the 25 mapped controls and blanks those five slots.
        /// </summary>
        public DriverApi.KEYS ToStruct(byte profileId)
        {
            // ProfileId stores one more than the argument, so a zero-based index 0 is sent as 1;
            // in an unchecked context, 255 wraps to 0.
            DriverApi.KEYS keys = new()
            {
                ProfileId = (byte)(profileId + 1),
                ButtonSetting = new BUTTON_INFO[]
                {
                    LeftClick.ToStruct(),
                    RightClick.ToStruct(),
                    WheelClick.ToStruct(),
                    new BUTTON_INFO(),
                    new BUTTON_INFO(),
                    SwitchProfile.ToStruct(),
                    LeftActive.ToStruct(),
                    RightActive.ToStruct(),
                    DpiLoop.ToStruct(),
                    FN.ToStruct(),
                    ShortutKey1.ToStruct(),
                    ForwardClick.ToStruct(),
                    BackwardClick.ToStruct(),
                    ShortutKey2.ToStruct(),
                    ShortutKey3.ToStruct(),
                    ShortutKey4.ToStruct(),
                    ShortutKey5.ToStruct(),
                    ShortutKey6.ToStruct(),
                    ShortutKey7.ToStruct(),
                    AccurateClick.ToStruct(),
                    new BUTTON_INFO(),
                    ShortutKey8.ToStruct(),
                    ShortutKey9.ToStruct(),
                    ShortutKey10.ToStruct(),
                    new BUTTON_INFO(),
                    new BUTTON_INFO(),
                    WheelLeft.ToStruct(),
                    WheelRight.ToStruct(),
                    WheelDown.ToStruct(),
                    WheelUp.ToStruct(),
                }
            };
            return keys;
        }

        /// <summary>
        /// Replaces every model with a new object rather than resetting fields. A list taken
        /// earlier from GetButtons still points at the old objects, so callers must fetch it again.
        /// </summary>
        public void ToDefault()
        {
            LeftClick = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.Click };
            RightClick = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.Menu };
            WheelClick = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.UniversalScrolling };
            WheelUp = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.ScrollUp };
            WheelDown = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.ScrollDown };
            WheelLeft = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.TiltLeft };
            WheelRight = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.TiltRight };
            BackwardClick = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.IEBackward };
            ForwardClick = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.IEForward };
            AccurateClick = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.EasyAimDpi };
            DpiPlus = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.DpiUp };
            DpiReduce = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.DpiDown };
            SwitchProfile = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.ProfileCycle };
            ShiftModel = new();
            LeftActive = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.LeftActive };
            RightActive = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.RightActive };
            DpiLoop = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.DpiCycle };
            FN = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.FN };
            // The shortcut KeyIndex values repeat the initializers, 34, 35, 36, 32, 31, 30, 33,
            // 39, 37 and 38, and the two lists must stay equal.
            ShortutKey1 = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 34 };
            ShortutKey2 = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 35 };
            ShortutKey3 = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 36 };
            ShortutKey4 = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 32 };

            ShortutKey5 = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 31 };

            ShortutKey6 = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 30 };

            ShortutKey7 = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 33 };

            ShortutKey8 = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 39 };

            ShortutKey9 = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 37 };

            ShortutKey10 = new() { ButtonFunction = BUTTON_FUNCTION_TABLE.AssignShortcut, KeyIndex = 38 };
        }
    }
}

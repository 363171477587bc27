using System.ComponentModel;

namespace obrenix.allinone.common.Enum
{
    /// <summary>
    /// Members take values 0–5 by order; each Description holds a dotted "Macro." name.
    /// </summary>
    public enum MacroActionType
    {
        [Description("Macro.Keyboard")]
        Keyboard,
        [Description("Macro.Mouse")]
        Mouse,
        [Description("Macro.Delay")]
        Delay,
        [Description("Macro.MouseTrajectory")]
        MouseTrajectory,
        [Description("Macro.TextScript")]
        TextScript,
        [Description("Macro.None")]
        None,
    }
}

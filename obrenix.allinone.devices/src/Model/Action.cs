/*
 * Holds two small data carriers. ButtonModel copies a DriverApi.BUTTON_INFO into settable
 * properties with SetValue and builds a new struct from them with ToStruct. KeyAssignAction keeps
 * a key string together with a source and a value AssignmentItem.
 */
using obrenix.allinone.devices.MOJO7.Api;
using obrenix.allinone.devices.MOJO7.ViewModel;
using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;
using NLog;

namespace obrenix.allinone.devices.MOJO7.Model
{
    public class ButtonModel
    {
        public DriverApi.BUTTON_FUNCTION_TABLE ButtonFunction { get; set; }
        public byte ModifyKeyCodeType { get; set; }
        public byte KeyIndex { get; set; }

        /// <summary>
        /// Only these three fields are carried, so ToStruct fills just these three and leaves any
        /// other BUTTON_INFO field at its default.
        /// </summary>
        public void SetValue(DriverApi.BUTTON_INFO data)
        {
            ButtonFunction = data.ButtonFunction;
            ModifyKeyCodeType = data.ModifyKeyCodeType;
            KeyIndex = data.KeyIndex;
        }

        public DriverApi.BUTTON_INFO ToStruct()
        {
            var info = new DriverApi.BUTTON_INFO()
            {
                ButtonFunction = ButtonFunction,
                ModifyKeyCodeType = ModifyKeyCodeType,
                KeyIndex = KeyIndex,
            };
            return info;
        }
    }

    public class KeyAssignAction
    {
        public KeyAssignAction(string key, AssignmentItem source, AssignmentItem value)
        {
            Key = key;
            Source = source;
            Value = value;
        }

        public string Key { get; set; }
        public AssignmentItem Source { get; set; }
        public AssignmentItem Value { get; set; }
    }
}

/*
 * One step of a recorded macro. Its action type is the base Value, and it also holds the act type,
 * HID key, modifier, delay and a selection flag, each raising a change notification on a real
 * change.
 */
using obrenix.allinone.common.Enum;

namespace obrenix.allinone.model
{
    public class MacroAction : ItemBase<MacroActionType>
    {
        #region constructors

        /// <summary>
        /// Only the base fields are set; the other members start at their defaults until assigned.
        /// </summary>
        public MacroAction(int index, MacroActionType value, string text) : base(index, value, text)
        {
        }

        #endregion constructors

        #region properties

        MacroKeyActType _actType;
        HidKey _key;
        ModifyKey _modifyKey;

        int _delay;

        /// <summary>
        /// Kept here because the base is ItemBase, which has no selection flag, unlike
        /// SelectableItem.
        /// </summary>
        bool _isSelected;

        /// <summary>
        /// Each setter routes through the base SetProperty, so assigning an equal value raises no
        /// event.
        /// </summary>
        public MacroKeyActType ActType
        {
            get
            {
                return _actType;
            }
            set
            {
                SetProperty(ref _actType, value);
            }
        }

        public HidKey Key
        {
            get
            {
                return _key;
            }
            set
            {
                SetProperty(ref _key, value);
            }
        }

        public ModifyKey ModifyKey
        {
            get
            {
                return _modifyKey;
            }
            set
            {
                SetProperty(ref _modifyKey, value);
            }
        }

        public int Delay
        {
            get
            {
                return _delay;
            }
            set
            {
                SetProperty(ref _delay, value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        #endregion properties

    }
}

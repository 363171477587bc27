/*
 * A selectable list entry whose ToString gives back the string value it was constructed with. It
 * carries three byte properties and visibility and enable flags, and each setter raises a change
 * notification through the inherited SetProperty.
 */
namespace obrenix.allinone.model
{
    public partial class AssignmentItem : SelectableItem<string>
    {

        #region fields

        byte _function;
        byte _modify;
        byte _key;
        bool _isEnable;
        string? _value;
        bool _isVisible;

        #endregion fields

        #region constructors

        public AssignmentItem(int index, string value, string text) : base(index, value, text)
        {
            // Kept apart from the inherited Value, so assigning Value later does not change what
            // ToString returns.
            _value = value;
        }

        #endregion constructors

        #region properties

        public byte Function
        {
            get
            {
                return _function;
            }
            set
            {
                // SetProperty raises PropertyChanged only when the new byte differs from the
                // stored one.
                SetProperty(ref _function, value);
            }
        }

        public byte Modify
        {
            get
            {
                return _modify;
            }
            set
            {
                SetProperty(ref _modify, value);
            }
        }

        public byte Key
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

        public bool IsEnable
        {
            get
            {
                return _isEnable;
            }
            set
            {
                SetProperty(ref _isEnable, value);
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                SetProperty(ref _isVisible, value);
            }
        }

        #endregion properties

        /// <summary>
        /// Returns the constructor's value argument, not Text, so list controls that fall back to
        /// ToString show that value.
        /// </summary>
        public override string ToString()
        {
            return _value!;
        }

    }
}

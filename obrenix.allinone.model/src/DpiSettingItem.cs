/*
 * One DPI stage entry whose value is an X and Y DpiValue pair, plus view state: bounds,
 * visibility, read-only mode, colour and a saved flag. Each setter notifies only on a real change.
 */
namespace obrenix.allinone.model
{
    public class DpiSettingItem : SelectableItem<DpiValue>
    {
        #region fields

        /// <summary>
        /// Default bounds of 200 to 26000. Nothing in this class clamps the DpiValue to them.
        /// </summary>
        private int _maxDpi = 26000;
        private int _minDpi = 200;

        private bool _isEnableXYAxis;

        #endregion fields

        #region constructors

        /// <summary>
        /// Changing X or Y inside the DpiValue raises that object's event, not this item's. Only
        /// replacing Value raises this item's event.
        /// </summary>
        public DpiSettingItem(int index, DpiValue value, string text) : base(index, value, text) { }

        #endregion constructors

        #region properties

        public bool IsEnableXYAxis
        {
            get
            {
                return _isEnableXYAxis;
            }
            set
            {
                SetProperty(ref _isEnableXYAxis, value);
            }
        }

        /// <summary>
        /// Defaults to Visible, the enum's zero value.
        /// </summary>
        private System.Windows.Visibility _visibility;

        public System.Windows.Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                SetProperty(ref _visibility, value);
            }
        }

        private bool _isReadOnly;

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                SetProperty(ref _isReadOnly, value);
            }
        }

        public int MaxDpi
        {
            get
            {
                return _maxDpi;
            }
            set
            {
                SetProperty(ref _maxDpi, value);
            }
        }

        public int MinDpi
        {
            get
            {
                return _minDpi;
            }
            set
            {
                SetProperty(ref _minDpi, value);
            }
        }

        /// <summary>
        /// Defaults to the all-zero colour, which is transparent black.
        /// </summary>
        private System.Windows.Media.Color _dpiColor;

        public System.Windows.Media.Color DpiColor
        {
            get
            {
                return _dpiColor;
            }
            set
            {
                SetProperty(ref _dpiColor, value);
            }
        }

        /// <summary>
        /// Starts true; no member here sets it to false.
        /// </summary>
        private bool _isValueSaved = true;

        public bool IsValueSaved
        {
            get
            {
                return _isValueSaved;
            }
            set
            {
                SetProperty(ref _isValueSaved, value);
            }
        }

        #endregion properties
    }
}

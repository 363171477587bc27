/*
 * A selectable menu entry with two image paths, one for its normal look and one for its selected
 * look. Both raise change notifications when reassigned.
 */
namespace obrenix.allinone.model
{
    public class DeviceMenuItem : SelectableItem<string>
    {

        #region fields

        string _defaultPath;
        string _selectedPath;

        #endregion

        #region constructors

        /// <summary>
        /// The value and text go to the base class; only the two paths are stored here.
        /// </summary>
        public DeviceMenuItem(int index, string value, string text, string defaultPath, string selectedPath) : base(index, value, text)
        {
            _defaultPath = defaultPath;
            _selectedPath = selectedPath;
        }

        #endregion

        #region properties

        public string ImageDefaultPath
        {
            get
            {
                return _defaultPath;
            }
            set
            {
                SetProperty(ref _defaultPath, value);
            }
        }

        public string ImageSelectedPath
        {
            get
            {
                return _selectedPath;
            }
            set
            {
                SetProperty(ref _selectedPath, value);
            }
        }

        #endregion

    }
}

/*
 * A keyboard function entry with an index, string value and text, plus a notifying flag for list
 * display.
 */
namespace obrenix.allinone.model
{
    public class KeyboardFunctionItem : ItemBase<string>
    {
        #region fields

        /// <summary>
        /// False until set.
        /// </summary>
        private bool _isList;

        #endregion fields

        #region constructors

        public KeyboardFunctionItem(int index, string value, string text) : base(index, value, text)
        {
        }

        #endregion constructors

        #region properties

        public bool IsList
        {
            get
            {
                return _isList;
            }
            set
            {
                SetProperty(ref _isList, value);
            }
        }
        #endregion properties
    }
}

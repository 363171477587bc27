/*
 * A language entry with an index, value and text, plus a separate notifying Key.
 */
namespace obrenix.allinone.model
{
    public class LanguangeItem : ItemBase<string>
    {

        #region fields

        /// <summary>
        /// Starts empty; the constructor does not set it.
        /// </summary>
        private string _key = string.Empty;

        #endregion fields

        #region constructors

        public LanguangeItem(int index, string value, string text) : base(index, value, text)
        {
        }

        #endregion constructors

        #region properties

        public string Key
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

        #endregion properties

    }
}

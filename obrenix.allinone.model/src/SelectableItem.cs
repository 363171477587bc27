/*
 * Adds a notifying IsSelected flag and an OnSelected event to the base item.
 */
using obrenix.allinone.model;

namespace obrenix.allinone.model
{
    public class SelectableItem<T> : ItemBase<T>
    {

        #region fields

        private bool _isSelected;

        #endregion fields

        #region constructors

        public SelectableItem(int index, T value, string text) : base(index, value, text)
        {

        }

        #endregion constructors

        #region events

        /// <summary>
        /// Raised only by Select, with this item as the sender.
        /// </summary>
        public event SelectableItemSelectedHandle? OnSelected;

        public delegate void SelectableItemSelectedHandle(SelectableItem<T> sender);

        #endregion events

        #region properties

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

        /// <summary>
        /// Raises OnSelected but leaves IsSelected unchanged, so updating the flag is up to the
        /// handlers.
        /// </summary>
        public void Select()
        {
            OnSelected?.Invoke(this);
        }

    }
}

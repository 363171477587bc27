/*
 * A selectable menu entry with normal and selected image paths that can also hold a collection of
 * AssignmentItem entries. Every setter raises a change notification.
 */
using System.Collections.ObjectModel;

namespace obrenix.allinone.model
{
    public class KeyAssignMenuItem : SelectableItem<string>
    {

        #region fields

        string _defaultPath;
        string _selectedPath;
        /// <summary>
        /// Null until assigned. Adding to or removing from the collection raises its own
        /// CollectionChanged, not this item's PropertyChanged.
        /// </summary>
        ObservableCollection<AssignmentItem>? _assignmentItems;

        #endregion

        #region constructors

        /// <summary>
        /// The name argument becomes the base Value.
        /// </summary>
        public KeyAssignMenuItem(int index, string name, string text, string defaultPath, string selectedPath) : base(index, name, text)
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

        public ObservableCollection<AssignmentItem>? AssignmentItems
        {
            get
            {
                return _assignmentItems;
            }
            set
            {
                SetProperty(ref _assignmentItems, value);
            }
        }

        #endregion
    }
}

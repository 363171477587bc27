/*
 * Wraps one IProfileModel as a selectable menu entry with UI state (image, selection, hover,
 * editability and a nested list of onboard items), each change raised through ItemBase's
 * SetProperty. The IsOnBoard, IsLinked and LinkedProgramInfo setters write the new value through
 * to the wrapped Value only when SetProperty reports a change. The constructor copies none of
 * these values from Value, so the item and its model can disagree until a setter runs.
 */
using obrenix.allinone.interfaces.Model;
using obrenix.allinone.model;
using System.Collections.ObjectModel;

namespace obrenix.allinone.devices.MOJO7.Model
{
    /// <summary>
    /// 配置文件选择菜单
    /// </summary>
    public class ProfileModelItem : ItemBase<IProfileModel>, IProfileModelItem
    {
        public ProfileModelItem(int index, IProfileModel value, string text) : base(index, value, text)
        { }

        private string _profileImage;

        /// <summary>
        /// 配置图片
        /// </summary>
        public string ProfileImage
        {
            get { return _profileImage; }
            set
            {
                SetProperty(ref _profileImage, value);
            }
        }


        private bool _isSelected;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                SetProperty(ref _isSelected, value);
            }
        }

        private bool _isHover;

        /// <summary>
        /// 是否鼠标悬停
        /// </summary>
        public bool IsHover
        {
            get { return _isHover; }
            set
            {
                SetProperty(ref _isHover, value);
            }
        }

        private bool _isOnBoard;

        /// <summary>
        /// 是否板载
        /// </summary>
        public bool IsOnBoard
        {
            get { return _isOnBoard; }
            set
            {
                // IsEditable is derived here: turning IsOnBoard on makes the item read-only, and
                // turning it off makes it editable. Because _isEditable also starts false, a new
                // item stays non-editable until IsOnBoard changes or IsEditable is set directly.
                // Assigning false to a fresh item's IsOnBoard changes nothing.
                if (SetProperty(ref _isOnBoard, value))
                {
                    Value.IsOnBoard = value;
                    IsEditable = !_isOnBoard;
                }
            }
        }

        private bool _isLinked;

        public bool IsLinked
        {
            get => _isLinked;
            set
            {
                if (SetProperty(ref _isLinked, value))
                {
                    Value.IsLinked = value;
                }
            }
        }

        private bool _isEditable;

        /// <summary>
        /// 是否可编辑 如果是板载配置文件，不允许编辑
        /// </summary>
        public bool IsEditable
        {
            get => _isEditable;
            set
            {
                SetProperty(ref _isEditable, value);
            }
        }

        private IProgramInfo _linkedProgramInfo;
        public IProgramInfo LinkedProgramInfo
        {
            get
            {
                return _linkedProgramInfo;
            }
            set
            {
                if (SetProperty(ref _linkedProgramInfo, value))
                {
                    Value.LinkedProgramInfo = value;
                }
            }
        }

        /// <summary>
        /// Starts as an empty collection, so bindings see an empty list rather than null.
        /// </summary>
        private ObservableCollection<IProfileModelItem> _onBoardProfiles = new();

        /// <summary>
        /// 板载配置文件
        /// </summary>
        public ObservableCollection<IProfileModelItem> OnBoardProfiles
        {
            get => _onBoardProfiles;
            set
            {
                SetProperty(ref _onBoardProfiles, value);
            }
        }

        /// <summary>
        /// These explicit IModel members forward to ItemBase's Index, Value and Text, so both views
        /// of the item read and write the same storage.
        /// </summary>
        int IModel<IProfileModel>.Index { get => base.Index; set => base.Index = value; }
        IProfileModel IModel<IProfileModel>.Value { get => base.Value; set => base.Value = value; }
        string IModel<IProfileModel>.Text { get => base.Text; set => base.Text = value; }
    }
}

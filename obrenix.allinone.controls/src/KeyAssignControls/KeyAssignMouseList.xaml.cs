/*
 * Mouse assignment list control that exposes an Items collection of AssignmentItem entries. Each
 * click from a KeyAssignFunctionItem child is re-raised as OnItemClick with this list as sender
 * and the clicked child's DataContext as the item.
 */
using obrenix.allinone.interfaces.Controls;
using obrenix.allinone.model;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace obrenix.allinone.controls.KeyAssignControls
{
    /// <summary>
    /// KeyAssignMouseList.xaml 的交互逻辑
    /// </summary>
    public partial class KeyAssignMouseList : UserControl, IKeyAssignFunctionList
    {
        public KeyAssignMouseList()
        {
            InitializeComponent();
        }

        public delegate void KeyAssignFunctionItemClickHandler(
            IKeyAssignFunctionList sender,
            AssignmentItem item
        );

        public event KeyAssignFunctionItemClickHandler OnItemClick;

        /// <summary>
        /// Defaults to null until a caller sets or binds a collection.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register(
                "Items",
                typeof(ObservableCollection<AssignmentItem>),
                typeof(KeyAssignMouseList),
                new PropertyMetadata(null));

        public ObservableCollection<AssignmentItem> Items
        {
            get => (ObservableCollection<AssignmentItem>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        /// <summary>
        /// The as-cast yields null when the child's DataContext is not an AssignmentItem, so
        /// subscribers can receive a null item instead of an exception.
        /// </summary>
        private void KeyAssignFunctionItem_OnClick(KeyAssignFunctionItem sender)
        {
            this.OnItemClick?.Invoke(this, sender.DataContext as AssignmentItem);
        }
    }
}

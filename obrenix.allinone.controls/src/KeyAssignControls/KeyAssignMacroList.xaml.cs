/*
 * Macro assignment list control that exposes an Items collection plus LoopType and LoopCount
 * settings as dependency properties, and raises OnItemClick with the MacroAssignmentItem chosen in
 * FunctionComboBox when the save button is clicked. The loop-count text box is kept in step with
 * LoopCount by rejecting any text that does not parse as a byte. The Count element is shown only
 * while the language manager reports "zh-Hans". That rule is checked when the control loads and
 * again on each language-change notification.
 */
using obrenix.allinone.common.Enum;
using obrenix.allinone.interfaces.Controls;
using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace obrenix.allinone.controls.KeyAssignControls
{
    /// <summary>
    /// KeyAssignMacroList.xaml 的交互逻辑
    /// </summary>
    public partial class KeyAssignMacroList : UserControl, IKeyAssignFunctionList
    {
        public KeyAssignMacroList()
        {
            InitializeComponent();
            // Removing before adding leaves at most one subscription of this instance's handler.
            // From here on the singleton's event holds a reference to this control.
            LanguangeManager.Instance.LanguageChangedNotiry -= Instance_LanguageChangedNotiry;
            LanguangeManager.Instance.LanguageChangedNotiry += Instance_LanguageChangedNotiry;
            this.Loaded -= KeyAssignMacroList_Loaded;
            this.Loaded += KeyAssignMacroList_Loaded;
        }

        private void KeyAssignMacroList_Loaded(object sender, RoutedEventArgs e)
        {
            // Visible only for the exact string "zh-Hans". Any other value, including null,
            // collapses Count.
            Count.Visibility = LanguangeManager.Instance.Languange == "zh-Hans" ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Applies the same rule as Loaded, so Count follows language switches made after the
        /// control is shown.
        /// </summary>
        private void Instance_LanguageChangedNotiry()
        {
            Count.Visibility = LanguangeManager.Instance.Languange == "zh-Hans" ? Visibility.Visible : Visibility.Collapsed;
        }

        public delegate void KeyAssignMacroItemClickHandler(
            IKeyAssignFunctionList sender,
            MacroAssignmentItem item
        );

        public event KeyAssignMacroItemClickHandler OnItemClick;

        /// <summary>
        /// Defaults to null until a caller sets or binds a collection.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register(
                "Items",
                typeof(ObservableCollection<AssignmentItem>),
                typeof(KeyAssignMacroList),
                new PropertyMetadata(null));

        public ObservableCollection<AssignmentItem> Items
        {
            get => (ObservableCollection<AssignmentItem>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public static readonly DependencyProperty LoopTypeProperty =
            DependencyProperty.Register(
                nameof(LoopType),
                typeof(LoopType),
                typeof(KeyAssignMacroList),
                new PropertyMetadata(LoopType.LoopCount));

        public LoopType LoopType
        {
            get => (LoopType)GetValue(LoopTypeProperty);
            set => SetValue(LoopTypeProperty, value);
        }

        /// <summary>
        /// Stored as a byte, so the loop count is limited to 0 through 255. It defaults to 1.
        /// </summary>
        public static readonly DependencyProperty LoopCountProperty =
            DependencyProperty.Register(
                nameof(LoopCount),
                typeof(byte),
                typeof(KeyAssignMacroList),
                new PropertyMetadata((byte)1));

        public byte LoopCount
        {
            get => (byte)GetValue(LoopCountProperty);
            set => SetValue(LoopCountProperty, value);
        }

        /// <summary>
        /// Text that byte.TryParse accepts becomes LoopCount; anything else is replaced with the
        /// current value. For example, "12" sets 12, while "300", "-1", "abc" or an emptied box
        /// revert to the old number. The inequality check stops the loop: writing tb.Text raises
        /// TextChanged again, but the text then equals LoopCount and nothing more happens.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                if (tb.Text != LoopCount.ToString())
                {
                    if (byte.TryParse(tb.Text, out byte newValue))
                    {
                        LoopCount = newValue;
                    }
                    else
                    {
                        tb.Text = LoopCount.ToString();
                    }
                }
            }
            // Marks the routed event handled so ancestor TextChanged handlers do not see these
            // edits.
            e.Handled = true;
        }

        /// <summary>
        /// Only a selection that is a MacroAssignmentItem raises OnItemClick. A null selection or
        /// any other item type does nothing.
        /// </summary>
        private void Save_OnClick(CustomButton sender)
        {
            if (FunctionComboBox.SelectedItem != null)
            {
                if (FunctionComboBox.SelectedItem is MacroAssignmentItem item)
                {
                    this.OnItemClick?.Invoke(this, item);
                }
            }
        }
    }
}

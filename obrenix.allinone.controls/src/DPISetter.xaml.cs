/*
 * Shows a list of DPI levels, each a DPISetterItem bound to a DpiSettingItem, and keeps one of
 * them as the current level. When a child is selected, CurrentDpiLevel takes that child's Index
 * plus one and SelectItem takes its model. IsSelected is then cleared on every other model, and
 * OnSelectItemChanged is raised only when the level actually changes. Clicks, value changes and
 * saved-state changes from the children are passed on through this control's own events. Code can
 * also pick a level through CurrentDpiLevel, read a level's value with GetDpi, and undo unsaved
 * edits in every generated row with RollbackValue.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.Controls;
using obrenix.allinone.model;

namespace obrenix.allinone.controls
{
    /// <summary>
    /// DPISetter.xaml 的交互逻辑
    /// </summary>
    public partial class DPISetter : UserControl, ISelectableControlList<DpiSettingItem>
    {
        public static readonly DependencyProperty SelectItemProperty = DependencyProperty.Register(nameof(SelectItem), typeof(DpiSettingItem), typeof(DPISetter), new PropertyMetadata(null));
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(ObservableCollection<DpiSettingItem>), typeof(DPISetter), new PropertyMetadata(null));
        /// <summary>
        /// Holds the 1-based level; the default 0 maps to index -1, so it matches no item.
        /// </summary>
        public static readonly DependencyProperty CurrentDpiLevelProperty = DependencyProperty.Register(nameof(CurrentDpiLevel), typeof(byte), typeof(DPISetter), new PropertyMetadata((byte)0));

        public DPISetter()
        {
            InitializeComponent();
        }

        public DpiSettingItem SelectItem
        {
            get => (DpiSettingItem)GetValue(SelectItemProperty);
            set => SetValue(SelectItemProperty, value);
        }

        public ObservableCollection<DpiSettingItem> Items
        {
            get => (ObservableCollection<DpiSettingItem>)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public byte CurrentDpiLevel
        {
            get => (byte)GetValue(CurrentDpiLevelProperty);
            set
            {
                // The value is stored before the items are scanned, so it changes even when no
                // item matches. The scan runs only when code assigns through this wrapper;
                // bindings and styles set the dependency property directly and skip it.
                SetValue(CurrentDpiLevelProperty, value);

                foreach (var item in Items)
                {
                    // Level 2 matches the item with Index 1. An item that is already SelectItem is
                    // passed over, and the first match is marked selected in its model and becomes
                    // SelectItem.
                    if (item.Index == value - 1 && !Equals(SelectItem, item))
                    {
                        item.IsSelected = true;
                        SelectItem = item;
                        return;
                    }
                }
            }
        }

        public delegate void DPISetterItemClickHandler(ISelectableControlList<DpiSettingItem> sender, ISelectableControl item);

        [SuppressMessage("Usage", "CA2211:Non-constant fields should not be visible")]
        public event DPISetterItemClickHandler OnItemClick;

        public delegate void SelectItemChangedHandler(DpiSettingItem item);
        [SuppressMessage("Usage", "CA2211:Non-constant fields should not be visible")]
        public event DPISetterItem.DpiValueChangedHandler OnDpiValueChanged;
        [SuppressMessage("Usage", "CA2211:Non-constant fields should not be visible")]
        public event SelectItemChangedHandler OnSelectItemChanged;
        [SuppressMessage("Usage", "CA2211:Non-constant fields should not be visible")]
        public event DPISetterItem.IsValueSavedStatusChangedHandler OnIsValueSavedChanged;


        /// <summary>
        /// Level is 1-based: level 3 reads Items[2]. A level above Items.Count returns null.
        /// </summary>
        public DpiValue GetDpi(int level)
        {
            DpiValue dpiValue = null;
            if (Items.Count >= level)
            {
                dpiValue = Items[level - 1].Value;
            }

            return dpiValue;
        }

        public void RollbackValue()
        {
            // ContainerFromIndex gives null for items whose container has not been generated, so
            // those rows are skipped. Each row that is found restores its own snapshot, and only
            // if it has unsaved edits.
            for (int i = 0; i < DpiItemsControl.Items.Count; i++)
            {
                if (DpiItemsControl.ItemContainerGenerator.ContainerFromIndex(i) is FrameworkElement container)
                {
                    DPISetterItem child = FindVisualChild<DPISetterItem>(container);
                    child?.RollbackValue();
                }
            }
        }
        private void Item_OnClick(ISelectableControl sender)
        {
            // SelectItem is set before OnItemClick is raised, so handlers already see the clicked
            // item; a sender that is not a DPISetterItem with a DpiSettingItem context still
            // raises the event.
            if (sender is DPISetterItem item && item.DataContext is DpiSettingItem dpiSettingItem)
            {
                SelectItem = dpiSettingItem;
            }

            OnItemClick?.Invoke(this, sender);
        }

        private void Item_OnSelected(ISelectableControl sender)
        {
            // Deselection also reaches this handler; only a selected item bound to a
            // DpiSettingItem updates the level.
            if (sender is DPISetterItem item && sender != null && sender.IsSelected && item.DataContext is DpiSettingItem dpiSettingItem)
            {
                // Index 0 becomes level 1; the byte cast keeps only the low 8 bits, so levels
                // above 255 wrap. A level that is already current (shown from the profile or the
                // mouse's own button) raises no change.
                var isChanged = CurrentDpiLevel != (byte)(item.Index + 1);
                CurrentDpiLevel = (byte)(item.Index + 1);
                if (isChanged)
                {
                    OnSelectItemChanged?.Invoke(dpiSettingItem);
                }
                // Clears IsSelected on every other model so at most one level stays selected;
                // models are compared by Equals against the sender's DataContext.
                foreach (DpiSettingItem setting in Items)
                {
                    if (!setting.Equals(item.DataContext))
                    {
                        setting.IsSelected = false;
                    }
                }
            }
        }
        /// <summary>
        /// Forwards the child's DataContext, so listeners get the model rather than the control.
        /// </summary>
        private void Item_OnDpiValueChanged(object dataContext)
        {
            OnDpiValueChanged?.Invoke(dataContext);
        }
        /// <summary>
        /// Same forwarding for a change in a child's IsValueSaved.
        /// </summary>
        private void Item_OnIsValueSavedChanged(object dataContext)
        {
            OnIsValueSavedChanged?.Invoke(dataContext);
        }

        /// <summary>
        /// Depth-first search in visual-tree order: each child is tested before its own
        /// descendants, and the first match wins. Returns null for a null parent or when nothing
        /// matches.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return default;
            }

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                {
                    return result;
                }
                else
                {
                    T childResult = FindVisualChild<T>(child);
                    if (childResult != null)
                    {
                        return childResult;
                    }
                }
            }
            return default;
        }
    }
}

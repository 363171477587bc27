/*
 * Two-choice selector for a lifting height, keeping the selected item and LiftingHeigth in step in
 * both directions. When an item's SelectableText reports being selected, its data becomes
 * SelectItem, its Value is written to LiftingHeigth, and the other items are cleared. When
 * LiftingHeigth changes from anywhere, the change callback marks the item with that Value as
 * selected and every other item as unselected. Item clicks are forwarded to OnItemClick
 * subscribers.
 */
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.Controls;
using obrenix.allinone.model;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace obrenix.allinone.controls
{
    public partial class LiftingHeightSetter : UserControl, ISelectableControlList<LiftingHeightItem>
    {
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(nameof(Items), typeof(ObservableCollection<LiftingHeightItem>), typeof(LiftingHeightSetter), new PropertyMetadata());
        public static readonly DependencyProperty LiftingHeigthProperty = DependencyProperty.Register(nameof(LiftingHeigth), typeof(byte), typeof(LiftingHeightSetter), new PropertyMetadata((byte)0, OnLiftingHeigthChanged));

        public delegate void LiftingHeightItemClickHandler(ISelectableControlList<LiftingHeightItem> sender, ISelectableControl item);
        public event LiftingHeightItemClickHandler OnItemClick;

        public LiftingHeightSetter()
        {
            InitializeComponent();
            Items = new ObservableCollection<LiftingHeightItem>();
            Items.Add(new LiftingHeightItem(0, 0, "1MM"));
            Items.Add(new LiftingHeightItem(1, 1, "2MM"));
            // LiftingHeigth starts at its default of 0, so no change callback runs here, and the
            // first item is marked by hand instead.
            SelectItem = Items[0];
            SelectItem.IsSelected = true;
        }

        public LiftingHeightItem SelectItem { get; set; }
        private void Item_OnClick(ISelectableControl sender)
        {
            OnItemClick?.Invoke(this, sender);
        }

        private void Item_OnSelected(ISelectableControl sender)
        {
            SelectableText item = sender as SelectableText;
            // Deselect notifications are ignored, so only a newly selected item drives the update.
            if (item!=null && sender != null && sender.IsSelected)
            {
                LiftingHeightItem? data = item.DataContext as LiftingHeightItem;
                if (data != null)
                {
                    SelectItem=data;
                    // Writing LiftingHeigth fires OnLiftingHeigthChanged only when the value
                    // differs, and that callback selects by Value again. When the value does not
                    // differ, the loop below still clears the other items.
                    LiftingHeigth = (byte)data.Value;
                }
                foreach (LiftingHeightItem c in Items)
                {
                    if (!c.Equals(item.DataContext))
                    {
                        c.IsSelected = false;
                    }
                }
            }
        }

        public ObservableCollection<LiftingHeightItem> Items
        {
            get { return (ObservableCollection<LiftingHeightItem>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public byte LiftingHeigth
        {
            get { return (byte)GetValue(LiftingHeigthProperty); }
            set { SetValue(LiftingHeigthProperty, value); }
        }

        private static void OnLiftingHeigthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LiftingHeightSetter? item = d as LiftingHeightSetter;
            if (item != null)
            {
                foreach (LiftingHeightItem data in item.Items)
                {
                    // The new value is turned into text and parsed back for comparison with Value.
                    // For example, LiftingHeigth 1 selects the item whose Value is 1, while a
                    // value that matches no item clears every item and leaves SelectItem as it
                    // was.
                    if (int.TryParse(e.NewValue.ToString(), out int value) && data.Value == value)
                    {
                        data.IsSelected = true;
                        item.SelectItem = data;
                    }
                    else
                    {
                        data.IsSelected = false;
                    }
                }
            }
        }
    }
}

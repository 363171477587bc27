/*
 * Shows a single-choice list of four report-rate options and keeps three things in step: the
 * selected item, the SelectItem reference and the byte Rate. When a ReportRateItem reports a
 * selection, SelectItem and Rate are updated and every other item is cleared. Setting Rate from
 * outside selects the item whose Value matches and clears the rest. Item clicks are passed on
 * unchanged through OnItemClick, with this list as the sender.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.Controls;
using obrenix.allinone.model;

namespace obrenix.allinone.controls;

/// <summary>
///     Interaction logic for ReportRate.xaml
/// </summary>
public partial class ReportRate : ISelectableControlList<SelectableItem<Int32>>
{
    public static readonly DependencyProperty ItemsProperty =
        DependencyProperty.Register("Items", typeof(ObservableCollection<SelectableItem<Int32>>), typeof(ReportRate), new PropertyMetadata());

    public static readonly DependencyProperty RateProperty =
        DependencyProperty.Register("Rate", typeof(Byte), typeof(ReportRate), new PropertyMetadata((Byte)0, OnRateChanged));

    public ReportRate() {
        InitializeComponent();

        Items = new ObservableCollection<SelectableItem<Int32>> {
            new(0, 0, "125"), new(1, 1, "250"), new(2, 2, "500"), new(3, 3, "1000")
        };

        // The first item is selected before any Rate change can arrive, so OnRateChanged has a
        // SelectItem to compare against.
        SelectItem = Items[0];
        SelectItem.IsSelected = true;
    }

    public SelectableItem<Int32>? SelectItem { get; set; }

    public ObservableCollection<SelectableItem<Int32>> Items {
        get => (ObservableCollection<SelectableItem<Int32>>)GetValue(ItemsProperty);
        set => SetValue(ItemsProperty, value);
    }

    public Byte Rate {
        get => (Byte)GetValue(RateProperty);
        set => SetValue(RateProperty, value);
    }

    public event ReportRateItemClickHandler? OnItemClick;

    private void Item_OnClick(ISelectableControl sender) {
        OnItemClick?.Invoke(this, sender);
    }

    /// <summary>
    /// SelectItem is assigned before Rate. The OnRateChanged callback then sees the item as already
    /// chosen and only clears the others. The clearing loop runs even when the DataContext is not a
    /// SelectableItem&lt;Int32&gt;.
    /// </summary>
    private void Item_OnSelected(ISelectableControl sender) {
        if (sender is ReportRateItem item) {
            if (sender != null && sender.IsSelected) {
                if (item.DataContext is SelectableItem<Int32> selectItem) {
                    SelectItem = selectItem;
                    Rate = (Byte)selectItem.Value;
                }

                foreach (SelectableItem<Int32> rate in Items) {
                    if (!rate.Equals(item.DataContext)) {
                        rate.IsSelected = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Example: with Rate set to 2, the item whose Value is 2 becomes selected and becomes
    /// SelectItem, unless it already is, and every other item is cleared. A value that matches no
    /// item clears all of them and leaves SelectItem pointing at the old item.
    /// </summary>
    private static void OnRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (d is ReportRate rateList) {
            foreach (SelectableItem<Int32> rate in rateList.Items) {
                if (rate.Value == (Byte)e.NewValue && !rateList.SelectItem!.Equals(rate)) {
                    rate.IsSelected = true;
                    rateList.SelectItem = rate;
                } else if (rate.Value != (Byte)e.NewValue) {
                    rate.IsSelected = false;
                }
            }
        }
    }

    public delegate void ReportRateItemClickHandler(ISelectableControlList<SelectableItem<Int32>> sender, ISelectableControl item);
}

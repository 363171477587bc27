/*
 * Renders one selectable rate entry whose text, text color and dot color follow its IsSelected
 * state. A SelectEffect built over EffectBorder supplies the hover and select visuals. Select
 * copies the border's selection into IsSelected, and Click raises OnClick. Each change of
 * IsSelected, whether it comes from the border or from data, raises OnSelected, recolors the text
 * and the dot, and pushes the state back to the border when the two differ. When the text color is
 * chosen, selection takes precedence over hover.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.controls;
using obrenix.allinone.interfaces.Controls;

namespace obrenix.allinone.controls;

/// <summary>
///     Interaction logic for ReportRateItem.xaml
/// </summary>
public partial class ReportRateItem : ISelectableControl
{
    /// <summary>
    /// Brushes are resolved from application resources once, when the type is first used.
    /// </summary>
    private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextColor");
    private static readonly SolidColorBrush SELECTED_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppPrimaryColor");
    private static readonly SolidColorBrush HOVER_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");
    private static readonly SolidColorBrush TRANSPARENT_BRUSH = (SolidColorBrush)Application.Current.FindResource("TransparentColor");

    public static readonly DependencyProperty IsSelectedProperty =
        DependencyProperty.Register("IsSelected", typeof(Boolean), typeof(ReportRateItem), new PropertyMetadata(false, OnSelectedStatusChanged));

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(String), typeof(ReportRateItem), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty TextColorProperty =
        DependencyProperty.Register("TextColor", typeof(SolidColorBrush), typeof(ReportRateItem), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

    public static readonly DependencyProperty DefaultTextColorProperty =
        DependencyProperty.Register("DefaultTextColor", typeof(SolidColorBrush), typeof(ReportRateItem), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

    public static readonly DependencyProperty HoverTextColorProperty =
        DependencyProperty.Register("HoverTextColor", typeof(SolidColorBrush), typeof(ReportRateItem), new PropertyMetadata(HOVER_TEXT_BRUSH));

    public static readonly DependencyProperty SelectedTextColorProperty =
        DependencyProperty.Register("SelectedTextColor", typeof(SolidColorBrush), typeof(ReportRateItem), new PropertyMetadata(SELECTED_TEXT_BRUSH));

    /// <summary>
    /// The dot stays transparent until the item is selected.
    /// </summary>
    public static readonly DependencyProperty DotColorProperty =
        DependencyProperty.Register("DotColor", typeof(SolidColorBrush), typeof(ReportRateItem), new PropertyMetadata(TRANSPARENT_BRUSH));

    /// <summary>
    /// Created over EffectBorder after InitializeComponent, because the named border exists only
    /// once the markup has loaded.
    /// </summary>
    private readonly SelectEffect _effect;
    private Int32 _rateValue;

    public ReportRateItem() {
        InitializeComponent();
        _effect = new SelectEffect(EffectBorder);
    }

    /// <summary>
    /// A plain property rather than a dependency property, so it has no change callback; in this
    /// class only SetHover writes it.
    /// </summary>
    public Boolean IsHover { get; set; }

    /// <summary>
    /// The text mirrors the number in decimal form; for example, 500 gives "500".
    /// </summary>
    public Int32 RateValue {
        get => _rateValue;
        set {
            _rateValue = value;
            Text = _rateValue.ToString();
        }
    }

    public Boolean IsSelected {
        get => (Boolean)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public String Text {
        get => (String)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public SolidColorBrush TextColor {
        get => (SolidColorBrush)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    public SolidColorBrush DefaultTextColor {
        get => (SolidColorBrush)GetValue(DefaultTextColorProperty);
        set => SetValue(DefaultTextColorProperty, value);
    }

    public SolidColorBrush HoverTextColor {
        get => (SolidColorBrush)GetValue(HoverTextColorProperty);
        set => SetValue(HoverTextColorProperty, value);
    }

    public SolidColorBrush SelectedTextColor {
        get => (SolidColorBrush)GetValue(SelectedTextColorProperty);
        set => SetValue(SelectedTextColorProperty, value);
    }

    public SolidColorBrush DotColor {
        get => (SolidColorBrush)GetValue(DotColorProperty);
        set => SetValue(DotColorProperty, value);
    }

    protected override void OnMouseEnter(MouseEventArgs e) {
        base.OnMouseEnter(e);
        ((HoverEffect)_effect).OnMouseEnter(this, e);
        TextColor = IsSelected ? SelectedTextColor : HoverTextColor;
    }

    protected override void OnTouchEnter(TouchEventArgs e) {
        base.OnTouchEnter(e);
        ((HoverEffect)_effect).OnTouchEnter(this, e);
        TextColor = IsSelected ? SelectedTextColor : HoverTextColor;
    }

    private void Select(SelectEffectBorder sender) {
        // Copying the border's state here reaches OnSelectedStatusChanged. Its comparison then
        // finds the border and the item equal and does not write back, so the two do not loop.
        IsSelected = sender.IsSelected;
    }

    private void Click(SelectEffectBorder sender) {
        OnClick?.Invoke(this);
    }
    
    private static void OnSelectedStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if (d is ReportRateItem reportRateItem) {
            // OnSelected is raised before the colors change, while IsSelected already holds the
            // new value. On deselection the text returns to DefaultTextColor even while the
            // pointer is over the item.
            reportRateItem.OnSelected?.Invoke(reportRateItem);
            reportRateItem.TextColor = reportRateItem.IsSelected ? reportRateItem.SelectedTextColor : reportRateItem.DefaultTextColor;
            reportRateItem.DotColor = reportRateItem.IsSelected ? reportRateItem.SelectedTextColor : TRANSPARENT_BRUSH;
            // The border follows a change that arrives through the data, so a later click on this
            // item selects it again.
            if (reportRateItem.EffectBorder.IsSelected != reportRateItem.IsSelected) {
                reportRateItem.EffectBorder.IsSelected = reportRateItem.IsSelected;
            }
        }
    }

    /// <summary>
    /// A disabled item ignores hover. Otherwise the priority is selected first, then hover, then
    /// default.
    /// </summary>
    public void SetHover(Boolean flag) {
        if (IsEnabled) {
            TextColor = IsSelected ? SelectedTextColor : flag ? HoverTextColor : DefaultTextColor;
            IsHover = flag;
        }
    }

    public event SelectEffect.SelectEffectSelectedHandler? OnSelected;

    public event SelectEffect.SelectEffectOnClickHandler? OnClick;
}

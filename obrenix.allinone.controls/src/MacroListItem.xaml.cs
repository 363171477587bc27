/*
 * Renders one macro row of a list with a name that can be renamed in place. A press or touch
 * anywhere on the row raises OnClick. Clicking the name turns IsEditMode on and focuses
 * NameEditor; Enter or loss of focus then writes the editor's text into Text and leaves edit mode.
 * Selection and hover pick TextColor by the rule selected over hover over default. Entering edit
 * mode snapshots Text into MacroName, and TextChanged uses that snapshot to restore the name when
 * an OnTextChanged subscriber rejects the change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.controls;
using UserControl = System.Windows.Controls.UserControl;

namespace obrenix.allinone.controls;

public partial class MacroListItem : UserControl, ISelectableControl, IHoverableControl
{
    #region IHoverableControl 成员

    /// <summary>
    /// Explicit interface member forwarding to the control's own DataContext.
    /// </summary>
    object IHoverableControl.DataContext
    {
        get => DataContext;
        set => DataContext = value;
    }

    #endregion

    #region 变量定义

    /// <summary>
    /// Returning false rejects the rename; TextChanged restores the old text only when it equals
    /// the MacroName snapshot.
    /// </summary>
    public delegate bool OnTextChangedHandler(MacroListItem sender, string oldValue);

    /// <summary>
    /// Resolved once when the type is first used; these keys must exist in the application
    /// resources, because FindResource throws otherwise. Hover and selection share one key.
    /// </summary>
    private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH =
        (SolidColorBrush)Application.Current.FindResource("AppTextColor");

    private static readonly SolidColorBrush SELECTED_TEXT_BRUSH =
        (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");

    private static readonly SolidColorBrush HOVER_TEXT_BRUSH =
        (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");

    public static readonly DependencyProperty IsHoverProperty =
        DependencyProperty.Register("IsHover", typeof(bool), typeof(MacroListItem),
            new PropertyMetadata(false, OnHoverStatusChanged));

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(MacroListItem),
            new PropertyMetadata(string.Empty, TextChanged));

    public static readonly DependencyProperty IsEditModeProperty =
        DependencyProperty.Register("IsEditMode", typeof(bool), typeof(MacroListItem),
            new PropertyMetadata(false, EditModeChanged));

    public static readonly DependencyProperty IsSelectedProperty =
        DependencyProperty.Register("IsSelected", typeof(bool), typeof(MacroListItem),
            new PropertyMetadata(false, OnSelectedStatusChanged));

    public static readonly DependencyProperty SelectedTextColorProperty =
        DependencyProperty.Register("SelectedTextColor", typeof(SolidColorBrush), typeof(MacroListItem),
            new PropertyMetadata(SELECTED_TEXT_BRUSH));

    public static readonly DependencyProperty TextColorProperty =
        DependencyProperty.Register("TextColor", typeof(SolidColorBrush), typeof(MacroListItem),
            new PropertyMetadata(DEFAULT_TEXT_BRUSH));

    public static readonly DependencyProperty DefaultTextColorProperty =
        DependencyProperty.Register("DefaultTextColor", typeof(SolidColorBrush), typeof(MacroListItem),
            new PropertyMetadata(DEFAULT_TEXT_BRUSH));

    public static readonly DependencyProperty HoverTextColorProperty =
        DependencyProperty.Register("HoverTextColor", typeof(SolidColorBrush), typeof(MacroListItem),
            new PropertyMetadata(HOVER_TEXT_BRUSH));

    #endregion

    #region 属性

    public bool IsHover
    {
        get => (bool)GetValue(IsHoverProperty);
        set => SetValue(IsHoverProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public bool IsEditMode
    {
        get => (bool)GetValue(IsEditModeProperty);
        set => SetValue(IsEditModeProperty, value);
    }

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public SolidColorBrush SelectedTextColor
    {
        get => (SolidColorBrush)GetValue(SelectedTextColorProperty);
        set => SetValue(SelectedTextColorProperty, value);
    }

    public SolidColorBrush TextColor
    {
        get => (SolidColorBrush)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    public SolidColorBrush DefaultTextColor
    {
        get => (SolidColorBrush)GetValue(DefaultTextColorProperty);
        set => SetValue(DefaultTextColorProperty, value);
    }

    public SolidColorBrush HoverTextColor
    {
        get => (SolidColorBrush)GetValue(HoverTextColorProperty);
        set => SetValue(HoverTextColorProperty, value);
    }

    public MacroListFolderItem FolderItem { get; set; }

    public string MacroName { get; set; }

    #endregion

    #region 事件

    public event OnTextChangedHandler OnTextChanged;
    public event SelectEffect.SelectEffectSelectedHandler OnSelected;
    public event SelectEffect.SelectEffectOnClickHandler OnClick;

    #endregion

    public MacroListItem()
    {
        InitializeComponent();
        // A transparent, non-null background keeps the whole border hit-testable.
        EffectBorder.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
    }

    #region 控件事件

    /// <summary>
    /// Mirrors the border's selection into IsSelected; OnSelectedStatusChanged then finds the two
    /// equal and does not write back.
    /// </summary>
    private void Select(SelectEffectBorder sender)
    {
        if (!IsEnabled) return;
        IsSelected = sender.IsSelected;
    }

    private void Click(SelectEffectBorder sender)
    {
        if (!IsEnabled) return;
        OnClick?.Invoke(this);
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);
        if (!IsEnabled) return;
        // A finger's tap is taken by OnTouchDown; the mouse press it is promoted to is skipped
        // here, while its release still selects the row through the border.
        if (e.StylusDevice?.TabletDevice.Type == TabletDeviceType.Touch) return;
        // Any non-touch press on the row, the name included, raises OnClick.
        OnClick?.Invoke(this);
    }

    protected override void OnTouchDown(TouchEventArgs e)
    {
        base.OnTouchDown(e);
        if (!IsEnabled) return;
        // Handles the finger's own touch, which the mouse path then skips.
        OnClick?.Invoke(this);
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
        base.OnMouseEnter(e);
        if (!IsEnabled) return;
        // TextColor is set here and again by OnHoverStatusChanged once IsHover changes; both give
        // the same brush.
        TextColor = IsSelected ? SelectedTextColor : HoverTextColor;
        IsHover = true;
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
        base.OnMouseLeave(e);
        if (!IsEnabled) return;
        TextColor = IsSelected ? SelectedTextColor : DefaultTextColor;
        IsHover = false;
    }


    protected override void OnTouchEnter(TouchEventArgs e)
    {
        base.OnTouchEnter(e);
        if (!IsEnabled) return;
        TextColor = IsSelected ? SelectedTextColor : HoverTextColor;
        IsHover = true;
    }

    protected override void OnTouchLeave(TouchEventArgs e)
    {
        base.OnTouchLeave(e);
        if (!IsEnabled) return;
        TextColor = IsSelected ? SelectedTextColor : DefaultTextColor;
        IsHover = false;
    }

    private void ClickableText_OnClick(ClickableText sender)
    {
        // Enters edit mode and focuses the editor at once.
        IsEditMode = true;
        NameEditor.Focus();
    }

    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        // Enter commits. Text is assigned before edit mode ends, so TextChanged and any rollback
        // run while MacroName still holds the name from when editing began. A null editor text is
        // not copied.
        if (sender is TextBox { Text: { } text})
        {
            Text = text;
        }

        IsEditMode = false;
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        if (sender is TextBox tb)
        {
            // Loss of focus commits the same way as Enter. After an Enter the editor text already
            // equals Text, and assigning an unchanged value runs no change callback, so no second
            // OnTextChanged is raised.
            Text = tb.Text;
        }

        IsEditMode = false;
        // Marks the bubbling LostFocus as handled so it stops here instead of reaching ancestors.
        e.Handled = true;
    }

    private void ClickableText_MouseEnter(object sender, MouseEventArgs e)
    {
        Cursor = Cursors.IBeam;
    }

    private void ClickableText_MouseLeave(object sender, MouseEventArgs e)
    {
        Cursor = Cursors.Arrow;
    }

    #endregion

    #region 属性变化Changed

    /// <summary>
    /// Unlike the folder row, OnSelected fires on both selection and deselection, and editing is
    /// not cancelled. The colour follows the selected, hover, default order, and the border is
    /// written only when it disagrees.
    /// </summary>
    private static void OnSelectedStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (MacroListItem)d;
        control.OnSelected?.Invoke(control);
        control.TextColor = control.IsSelected
            ? control.SelectedTextColor
            : control.IsHover
                ? control.HoverTextColor
                : control.DefaultTextColor;
        if (control.EffectBorder.IsSelected != control.IsSelected)
            control.EffectBorder.IsSelected = control.IsSelected;
    }

    private static void OnHoverStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (MacroListItem)d;
        control.TextColor = control.IsSelected
            ? control.SelectedTextColor
            : control.IsHover
                ? control.HoverTextColor
                : control.DefaultTextColor;
    }

    private static void EditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (MacroListItem)d;
        // Snapshot of the name when editing starts; it persists after editing ends.
        if (e.NewValue is true) control.MacroName = control.Text;
    }

    private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (MacroListItem)d;
        // A null or empty old value, such as the initial default, is ignored.
        if (e.OldValue is not string oldValue || string.IsNullOrEmpty(oldValue)) return;
        // Example: MacroName is "M1", Text goes from "M1" to "M2", and a subscriber returns false,
        // so Text returns to "M1". The re-entrant call sees old value "M2", which is unlike the
        // snapshot, and stops. With no subscriber the null result is not false, so the change
        // stands.
        if (control.OnTextChanged?.Invoke(control, oldValue) == false && oldValue == control.MacroName)
            control.Text = oldValue;
    }

    #endregion

    #region 公开方法

    /// <summary>
    /// For callers outside the control. It is ignored while disabled; otherwise it colours the row
    /// and stores the flag like the pointer handlers.
    /// </summary>
    public void SetHover(bool flag)
    {
        if (!IsEnabled) return;
        TextColor = IsSelected
            ? SelectedTextColor
            : flag
                ? HoverTextColor
                : DefaultTextColor;
        IsHover = flag;
    }

    #endregion
}

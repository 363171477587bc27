/*
 * Renders one folder row of a macro list: a triangle toggle, a folder icon and a name that can be
 * renamed in place. A press on the row expands or collapses it: ChildVisibility flips and
 * OnChildVisibilityChanged is raised. A press on the name instead switches IsEditMode on so
 * NameEditor can take focus. Selection and hover, together with the three colour properties, pick
 * TextColor by one rule (selected over hover over default), and the icon is retinted with that
 * colour. Entering edit mode snapshots Text into FolderName, and TextChanged uses that snapshot to
 * roll back a rename that an OnTextChanged subscriber rejects.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using obrenix.allinone.common.Utils;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.controls;

namespace obrenix.allinone.controls;

public partial class MacroListFolderItem : UserControl, ISelectableControl, IHoverableControl
{
    #region 变量定义

    public delegate void OnChildVisibilityChangedHandler(MacroListFolderItem sender, Visibility visibility);

    /// <summary>
    /// Subscribers get the text from before the change; returning false asks for it to be restored,
    /// which TextChanged does only when that old text matches the FolderName snapshot.
    /// </summary>
    public delegate bool OnTextChangedHandler(MacroListFolderItem sender, string oldValue);

    /// <summary>
    /// These brushes are looked up once, when the type is first used, so Application.Current must
    /// already hold these resource keys; FindResource throws when a key is missing.
    /// </summary>
    private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH =
        (SolidColorBrush)Application.Current.FindResource("AppTextColor");

    private static readonly SolidColorBrush SELECTED_TEXT_BRUSH =
        (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");

    /// <summary>
    /// Hover and selection read the same resource key, so by default a hovered row and a selected
    /// row share one colour.
    /// </summary>
    private static readonly SolidColorBrush HOVER_TEXT_BRUSH =
        (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");

    /// <summary>
    /// Triangle vertex positions: COLLAPSED_POINT goes with PointTo "Right", VISIBLE_POINT with
    /// "Bottom".
    /// </summary>
    private static readonly Point COLLAPSED_POINT = new(20, 14);
    private static readonly Point VISIBLE_POINT = new(15, 17);

    /// <summary>
    /// Starts Collapsed. Every change, from input or from outside, reaches ChildVisibilityChanged
    /// and the event, but only the input handlers and Loaded re-point the triangle.
    /// </summary>
    public static readonly DependencyProperty ChildVisibilityProperty =
        DependencyProperty.Register("ChildVisibility", typeof(Visibility), typeof(MacroListFolderItem),
            new PropertyMetadata(Visibility.Collapsed, ChildVisibilityChanged));

    public static readonly DependencyProperty IsHoverProperty =
        DependencyProperty.Register("IsHover", typeof(bool), typeof(MacroListFolderItem),
            new PropertyMetadata(false, HoverStatusChanged));

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(string), typeof(MacroListFolderItem),
            new PropertyMetadata(string.Empty, TextChanged));

    public static readonly DependencyProperty IsEditModeProperty =
        DependencyProperty.Register("IsEditMode", typeof(bool), typeof(MacroListFolderItem),
            new PropertyMetadata(false, EditModeChanged));

    public static readonly DependencyProperty IsSelectedProperty =
        DependencyProperty.Register("IsSelected", typeof(bool), typeof(MacroListFolderItem),
            new PropertyMetadata(false, SelectedStatusChanged));

    public static readonly DependencyProperty SelectedTextColorProperty =
        DependencyProperty.Register("SelectedTextColor", typeof(SolidColorBrush), typeof(MacroListFolderItem),
            new PropertyMetadata(SELECTED_TEXT_BRUSH));

    public static readonly DependencyProperty TextColorProperty =
        DependencyProperty.Register("TextColor", typeof(SolidColorBrush), typeof(MacroListFolderItem),
            new PropertyMetadata(DEFAULT_TEXT_BRUSH));

    public static readonly DependencyProperty DefaultTextColorProperty =
        DependencyProperty.Register("DefaultTextColor", typeof(SolidColorBrush), typeof(MacroListFolderItem),
            new PropertyMetadata(DEFAULT_TEXT_BRUSH));

    public static readonly DependencyProperty HoverTextColorProperty =
        DependencyProperty.Register("HoverTextColor", typeof(SolidColorBrush), typeof(MacroListFolderItem),
            new PropertyMetadata(HOVER_TEXT_BRUSH));

    #endregion

    #region 事件

    public event OnChildVisibilityChangedHandler OnChildVisibilityChanged;
    public event OnTextChangedHandler OnTextChanged;
    public event SelectEffect.SelectEffectSelectedHandler OnSelected;
    public event SelectEffect.SelectEffectOnClickHandler OnClick;

    #endregion

    #region 属性

    public Visibility ChildVisibility
    {
        get => (Visibility)GetValue(ChildVisibilityProperty);
        set => SetValue(ChildVisibilityProperty, value);
    }

    /// <summary>
    /// A ready two-way binding to this control's ChildVisibility for other elements to attach to;
    /// it is a plain property, so replacing it changes nothing on the control.
    /// </summary>
    public Binding ChildVisibilityBinding { get; set; }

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

    public string FolderName { get; set; }

    #endregion

    public MacroListFolderItem()
    {
        InitializeComponent();
        // A fully transparent but non-null brush keeps the border hit-testable over its whole
        // area, which a null background would not.
        EffectBorder.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        ChildVisibilityBinding = new Binding
        {
            Source = this,
            Path = new PropertyPath("ChildVisibility"),
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        };
        // The triangle is aligned with the initial ChildVisibility only once the named parts are
        // loaded.
        Loaded += MacroFolderItem_Loaded;
    }

    #region 公开方法

    /// <summary>
    ///     修改图标渲染色
    /// </summary>
    public void SetFolderImageEffect()
    {
        // Only a BitmapSource can be recoloured; other sources are left as they are. The result
        // replaces Source, tinted with the current TextColor, so call this after TextColor is set.
        if (FolderImg.Source is BitmapSource bitmapSource)
            FolderImg.Source = ImageUtil.ChangePngImageColor(bitmapSource, TextColor.Color);
    }

    #endregion

    #region 控件事件

    /// <summary>
    /// Copies the border's selection state; the resulting SelectedStatusChanged finds the border
    /// already matching and leaves it alone.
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
        // A press on the name enters edit mode instead of toggling the row. The delayed task runs
        // off the UI thread, so focus is handed back through the Dispatcher about 300 ms after
        // IsEditMode turns true.
        if (e.OriginalSource is ClickableText)
        {
            IsEditMode = true;
            Task.Run(async () =>
            {
                await Task.Delay(300);
                await Dispatcher.BeginInvoke(() => { NameEditor.Focus(); });
            });
        }
        else
        {
            // Example: Collapsed becomes Visible, so PointTo is "Bottom" and VertexPoint is
            // (15,17). The assignment itself raises OnChildVisibilityChanged before OnClick fires.
            ChildVisibility = ChildVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            Triangle.PointTo = ChildVisibility == Visibility.Visible ? "Bottom" : "Right";
            Triangle.VertexPoint = ChildVisibility == Visibility.Visible ? VISIBLE_POINT : COLLAPSED_POINT;
            OnClick?.Invoke(this);
        }
    }

    /// <summary>
    /// Touch counterpart of OnMouseDown with the same name-versus-row split.
    /// </summary>
    protected override void OnTouchDown(TouchEventArgs e)
    {
        base.OnTouchDown(e);
        if (!IsEnabled) return;
        if (e.OriginalSource is ClickableText)
        {
            IsEditMode = true;
            Task.Run(async () =>
            {
                await Task.Delay(300);
                await Dispatcher.BeginInvoke(() => { NameEditor.Focus(); });
            });
        }
        else
        {
            ChildVisibility = ChildVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            Triangle.PointTo = ChildVisibility == Visibility.Visible ? "Bottom" : "Right";
            Triangle.VertexPoint = ChildVisibility == Visibility.Visible ? VISIBLE_POINT : COLLAPSED_POINT;
            OnClick?.Invoke(this);
        }
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
        base.OnMouseEnter(e);
        if (!IsEnabled) return;
        // The colour is set directly, then IsHover; the IsHover change also runs
        // HoverStatusChanged, which recomputes the same brush and recolours the icon.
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

    private void MacroFolderItem_Loaded(object sender, RoutedEventArgs e)
    {
        // Picks up a ChildVisibility set before loading, for example Visible from a binding.
        Triangle.PointTo = ChildVisibility == Visibility.Visible ? "Bottom" : "Right";
        Triangle.VertexPoint = ChildVisibility == Visibility.Visible ? VISIBLE_POINT : COLLAPSED_POINT;
    }

    private void ClickableText_OnClick(ClickableText sender)
    {
        IsEditMode = true;
        // Unlike the press path, focus is requested at once here.
        NameEditor.Focus();
    }

    private void TextBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter) return;
        // Only Enter ends editing; other keys reach the editor untouched.
        IsEditMode = false;
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        IsEditMode = false;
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
    /// On selection OnSelected fires; on deselection nothing is raised, but editing is cancelled.
    /// The colour then follows the selected, hover, default order, and the icon is retinted with
    /// it. The border is written only when it disagrees, so a change that came from Select is not
    /// pushed back.
    /// </summary>
    private static void SelectedStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (MacroListFolderItem)d;
        if (control.IsSelected)
            control.OnSelected?.Invoke(control);
        if (!control.IsSelected)
            control.IsEditMode = false;
        control.TextColor = control.IsSelected
            ? control.SelectedTextColor
            : control.IsHover
                ? control.HoverTextColor
                : control.DefaultTextColor;
        control.SetFolderImageEffect();
        if (control.EffectBorder.IsSelected != control.IsSelected)
            control.EffectBorder.IsSelected = control.IsSelected;
    }

    private static void HoverStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (MacroListFolderItem)d;
        // Same rule as for selection, so clearing hover on a selected row keeps the selected
        // colour.
        control.TextColor = control.IsSelected
            ? control.SelectedTextColor
            : control.IsHover
                ? control.HoverTextColor
                : control.DefaultTextColor;
        control.SetFolderImageEffect();
    }

    private static void ChildVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (MacroListFolderItem)d;
        if (e.NewValue is Visibility visibility)
            control.OnChildVisibilityChanged?.Invoke(control, visibility);
    }

    private static void EditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (MacroListFolderItem)d;
        // The snapshot is taken on entering edit mode and kept after leaving it, for TextChanged
        // to compare against.
        if (e.NewValue is true) control.FolderName = control.Text;
    }

    private static void TextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (MacroListFolderItem)d;
        // A null or empty old value, such as the initial string.Empty, raises nothing.
        if (e.OldValue is not string oldValue || string.IsNullOrEmpty(oldValue)) return;
        // Example: FolderName is "A", Text goes from "A" to "B", and a subscriber returns false,
        // so Text is set back to "A". That set re-enters with old value "B", which differs from
        // the snapshot, so it stops. With no subscribers Invoke yields null, which is not false,
        // so nothing is reverted.
        if (control.OnTextChanged?.Invoke(control, oldValue) == false && oldValue == control.FolderName)
            control.Text = oldValue;
    }

    #endregion

    /// <summary>
    /// Hover entry point for callers outside the control. It does nothing while disabled; otherwise
    /// it colours the row as the pointer handlers do and stores the flag.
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
}

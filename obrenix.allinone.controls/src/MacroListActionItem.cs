/*
 * Shows one macro action as a WPF list row. When the data context changes, it picks an action icon
 * and a press/release icon from the action's type and loads the action's delay into an inline
 * editor. Selection and hover decide the text brush, set from two property-changed callbacks and
 * the pointer and touch overrides; selection is also copied onto EffectBorder. Clicking the text
 * enters delay editing, and Enter or losing focus leaves it. Each edit that parses is clamped,
 * written back into the MacroAction along with a display text and a unit key, then reported
 * through OnDelayChanged.
 */
using obrenix.allinone.common.Enum;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.controls;
using obrenix.allinone.model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Cursors = System.Windows.Input.Cursors;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace obrenix.allinone.controls;

public partial class MacroListActionItem : UserControl, ISelectableControl, IHoverableControl
{
    #region 元素数据

    private const string NONE_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/None.png";
    private const string MOUSE_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/MacroActionMouse.png";
    private const string KEYBOARD_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/MacroActionKeyboard.png";
    private const string DOWN_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/MacroActionDown.png";
    private const string UP_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/MacroActionUp.png";
    private const string DELAY_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/MacroActionDelay.png";
    private const string TEXT_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/MacroActionText.png";
    /// <summary>
    /// These brushes are resolved once, in the static initializer, from the running application's
    /// resources, so every instance shares them and the type can only initialize while
    /// Application.Current exists. Hover and selected use the same resource key, so a hovered row
    /// and a selected row look alike unless HoverTextColor or SelectedTextColor is overridden.
    /// </summary>
    private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextColor");
    private static readonly SolidColorBrush SELECTED_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");
    private static readonly SolidColorBrush HOVER_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");

    /// <summary>
    /// A change of IsHover recomputes TextColor through OnHoverStatusChanged.
    /// </summary>
    public static readonly DependencyProperty IsHoverProperty = DependencyProperty.Register(nameof(IsHover), typeof(bool), typeof(MacroListActionItem),
        new PropertyMetadata(false, OnHoverStatusChanged));

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(MacroListActionItem),
        new PropertyMetadata(string.Empty));

    /// <summary>
    /// ActImage and ClickImage hold pack URI strings and keep the None icon until the data-context
    /// handler assigns something else.
    /// </summary>
    public static readonly DependencyProperty ActImageProperty = DependencyProperty.Register(nameof(ActImage), typeof(string), typeof(MacroListActionItem),
        new PropertyMetadata(NONE_ICON_PATH));

    public static readonly DependencyProperty ClickImageProperty = DependencyProperty.Register(nameof(ClickImage), typeof(string), typeof(MacroListActionItem),
        new PropertyMetadata(NONE_ICON_PATH));

    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool),
        typeof(MacroListActionItem), new PropertyMetadata(false, OnSelectedStatusChanged));

    public static readonly DependencyProperty SelectedTextColorProperty = DependencyProperty.Register(nameof(SelectedTextColor), typeof(SolidColorBrush),
        typeof(MacroListActionItem), new PropertyMetadata(SELECTED_TEXT_BRUSH));

    public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register(nameof(TextColor), typeof(SolidColorBrush),
        typeof(MacroListActionItem), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

    public static readonly DependencyProperty DefaultTextColorProperty = DependencyProperty.Register(nameof(DefaultTextColor), typeof(SolidColorBrush),
        typeof(MacroListActionItem), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

    public static readonly DependencyProperty HoverTextColorProperty = DependencyProperty.Register(nameof(HoverTextColor), typeof(SolidColorBrush),
        typeof(MacroListActionItem), new PropertyMetadata(HOVER_TEXT_BRUSH));

    /// <summary>
    /// Only entering edit mode does work in EditModeChanged; leaving it needs none, because
    /// TextChanged has already written each valid edit into the action.
    /// </summary>
    public static readonly DependencyProperty IsEditModeProperty = DependencyProperty.Register(nameof(IsEditMode), typeof(bool),
        typeof(MacroListActionItem), new PropertyMetadata(false, EditModeChanged));

    /// <summary>
    /// Set to true by the data-context handler when the action is a delay.
    /// </summary>
    public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(nameof(IsEditable), typeof(bool),
        typeof(MacroListActionItem), new PropertyMetadata(false));

    public MacroListFolderItem? FolderItem { get; set; }

    public EditModeTextBox EditTextBox => DelayEditor;

    public MacroListActionItem()
    {
        InitializeComponent();
        // A fully transparent brush, unlike a null background, still takes part in WPF hit
        // testing, so the whole border area receives pointer input.
        EffectBorder.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        DataContextChanged += MacroListActionItem_DataContextChanged;
    }

    #endregion

    #region Property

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

    public string ActImage
    {
        get => (string)GetValue(ActImageProperty);
        set => SetValue(ActImageProperty, value);
    }

    public string ClickImage
    {
        get => (string)GetValue(ClickImageProperty);
        set => SetValue(ClickImageProperty, value);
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

    public bool IsEditMode
    {
        get => (bool)GetValue(IsEditModeProperty);
        set => SetValue(IsEditModeProperty, value);
    }

    public bool IsEditable
    {
        get => (bool)GetValue(IsEditableProperty);
        set => SetValue(IsEditableProperty, value);
    }

    private static void EditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        MacroListActionItem maction = (MacroListActionItem)d;
        if (e.NewValue is true)
        {
            // 编辑文本时，赋值为当前的值
            if (maction.DataContext is MacroAction act)
            {
                // Reloads the editor from the stored delay so editing starts from the action's
                // value rather than from leftover text.
                maction.DelayEditor.Text = act.Delay.ToString();
            }
        }
    }
    #endregion

    #region Event

    public event SelectEffect.SelectEffectSelectedHandler? OnSelected;
    public event SelectEffect.SelectEffectOnClickHandler? OnClick;

    public event OnDelayChangedHandler? OnDelayChanged;
    public delegate void OnDelayChangedHandler(MacroListActionItem sender, MacroAction act);

    /// <summary>
    /// Explicit interface implementation that forwards to the element's own DataContext.
    /// </summary>
    object IHoverableControl.DataContext { get => DataContext; set => DataContext = value; }

    /// <summary>
    /// Handler for EffectBorder selection. Setting IsSelected runs OnSelectedStatusChanged, which
    /// writes back to EffectBorder only when the two differ, so the pair does not loop.
    /// </summary>
    private void Select(SelectEffectBorder sender)
    {
        if (IsEnabled)
        {
            IsSelected = sender.IsSelected;
        }
    }

    private void Click(SelectEffectBorder sender)
    {
        if (IsEnabled)
        {
            OnClick?.Invoke(this);
        }
    }

    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);
        if (IsEnabled)
        {
            OnClick?.Invoke(this);
        }
    }

    protected override void OnTouchDown(TouchEventArgs e)
    {
        base.OnTouchDown(e);
        if (IsEnabled)
        {
            OnClick?.Invoke(this);
        }
    }

    /// <summary>
    /// Selected text keeps its selected brush while hovered; only unselected rows switch to the
    /// hover brush.
    /// </summary>
    protected override void OnMouseEnter(MouseEventArgs e)
    {
        base.OnMouseEnter(e);
        if (IsEnabled)
        {
            TextColor = IsSelected ? SelectedTextColor : HoverTextColor;

            IsHover = true;
        }
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
        base.OnMouseLeave(e);
        if (IsEnabled)
        {
            TextColor = IsSelected ? SelectedTextColor : DefaultTextColor;

            IsHover = false;
        }
    }

    protected override void OnTouchEnter(TouchEventArgs e)
    {
        base.OnTouchEnter(e);
        if (IsEnabled)
        {
            TextColor = IsSelected ? SelectedTextColor : HoverTextColor;

            IsHover = true;
        }
    }

    protected override void OnTouchLeave(TouchEventArgs e)
    {
        base.OnTouchLeave(e);
        if (IsEnabled)
        {
            TextColor = IsSelected ? SelectedTextColor : DefaultTextColor;

            IsHover = false;
        }
    }

    private void MacroListActionItem_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Only MacroAction contexts are handled; any other value leaves icons, editability and
        // editor text as they were.
        if (e.NewValue is MacroAction data)
        {
            switch (data.Value)
            {
                case MacroActionType.Keyboard:
                    ActImage = KEYBOARD_ICON_PATH;
                    // Press shows the down icon; any other ActType shows the up icon.
                    ClickImage = data.ActType == MacroKeyActType.Press ? DOWN_ICON_PATH : UP_ICON_PATH;
                    break;
                case MacroActionType.Mouse:
                    ActImage = MOUSE_ICON_PATH;
                    // The range check relies on HidKey's order, with both ends included. Keys
                    // outside key_l_button..key_b5_button get a press/release icon, while mouse
                    // buttons inside the range keep whatever ClickImage already holds.
                    if (data.Key < HidKey.key_l_button || data.Key > HidKey.key_b5_button)
                    {
                        ClickImage = data.ActType == MacroKeyActType.Press ? DOWN_ICON_PATH : UP_ICON_PATH;
                    }
                    break;
                case MacroActionType.Delay:
                    ActImage = DELAY_ICON_PATH;
                    IsEditable = true;
                    break;
                case MacroActionType.None:
                    ActImage = NONE_ICON_PATH;
                    break;
                case MacroActionType.TextScript:
                    ActImage = TEXT_ICON_PATH;
                    break;
            }
            // The editor text is refreshed for every action type, not only delays.
            DelayEditor.Text = data.Delay.ToString();
        }
    }

    private static void OnSelectedStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        MacroListActionItem m = (MacroListActionItem)d;
        // Subscribers to OnSelected run before the text brush and EffectBorder are updated.
        m.OnSelected?.Invoke(m);
        // The order is selected, then hover, then default. For example, a selected and hovered row
        // gets SelectedTextColor, and an unselected hovered row gets HoverTextColor.
        m.TextColor = m.IsSelected ? m.SelectedTextColor : m.IsHover ? m.HoverTextColor : m.DefaultTextColor;


        // The guard stops a selection that came from EffectBorder from being echoed back to it.
        if (m.EffectBorder.IsSelected != m.IsSelected)
        {
            m.EffectBorder.IsSelected = m.IsSelected;
        }
    }

    private static void OnHoverStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        MacroListActionItem m = (MacroListActionItem)d;

        m.TextColor = m.IsSelected ? m.SelectedTextColor : m.IsHover ? m.HoverTextColor : m.DefaultTextColor;
    }

    /// <summary>
    /// Lets outside code drive hover, for example from a parent list. The brush is computed from
    /// flag directly, before IsHover changes, and does nothing while the control is disabled.
    /// </summary>
    public void SetHover(bool flag)
    {
        if (IsEnabled)
        {
            TextColor = IsSelected ? SelectedTextColor : flag ? HoverTextColor : DefaultTextColor;

            IsHover = flag;
        }
    }

    #endregion

    #region EditMode

    /// <summary>
    /// Focusing the editor is what later lets LostFocus end edit mode.
    /// </summary>
    private void ClickableText_OnClick(ClickableText sender)
    {
        // 显示 编辑textbox
        IsEditMode = true;

        DelayEditor.Focus();
    }

    /// <summary>
    /// Enter only leaves edit mode; the value was already stored as it was typed.
    /// </summary>
    private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == System.Windows.Input.Key.Enter)
        {
            IsEditMode = false;
        }
    }

    private void TextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        IsEditMode = false;
    }

    /// <summary>
    /// The I-beam cursor shows that the delay text can be edited.
    /// </summary>
    private void ClickableText_MouseEnter(object sender, MouseEventArgs e)
    {
        Cursor = Cursors.IBeam;
    }

    private void ClickableText_MouseLeave(object sender, MouseEventArgs e)
    {
        Cursor = Cursors.Arrow;
    }

    /// <summary>
    /// Runs on every text change, including the programmatic assignments in this class; the
    /// comparison with act.Delay below filters those out.
    /// </summary>
    private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        TextBox? textBox = sender as TextBox;
        if (DataContext is MacroAction act && textBox != null)
        {
            // 只处理用户输入的修改
            if (textBox.Text != act.Delay.ToString())
            {
                // Text that does not parse as an int, such as empty text or "12a", is reverted to
                // the stored delay. That assignment raises TextChanged again, but the new text
                // equals act.Delay and is skipped.
                if (int.TryParse(textBox.Text, out int delay))
                {
                    // Parsed values are clamped to 0..25500 before being stored: "-5" becomes 0
                    // and "30000" becomes 25500. The editor text itself is not rewritten to the
                    // clamped number.
                    if (delay < 0)
                    {
                        delay = 0;
                    }
                    if (delay > 25500)
                    {
                        delay = 25500;
                    }
                    act.Delay = delay;

                    // Display text takes the form "300ms".
                    act.Text = $"{act.Delay}ms";

                    // The 25 ms unit is used by default. Any delay above 6375 (255 * 25) gets the
                    // 50 ms unit, and above 12750 (255 * 50) the 100 ms unit.
                    HidKey key = HidKey.key_25M;

                    // Traced examples: 6375 stays key_25M, 6376 gives key_50M, 8000 gives key_50M,
                    // and 20000 passes both checks and ends as key_100M.
                    if (delay > 255 * 25)
                    {
                        key = HidKey.key_50M;
                    }
                    if (delay > 255 * 50)
                    {
                        key = HidKey.key_100M;
                    }
                    if (delay > 255 * 100)
                    {
                        delay = 255 * 100;
                    }
                    // The chosen unit key is stored in the action's Key, replacing the key it held
                    // before.
                    act.Key = key;

                    // Listeners receive the action after Delay, Text and Key have all been
                    // updated.
                    OnDelayChanged?.Invoke(this, act);
                }
                else
                {
                    textBox.Text = act.Delay.ToString();
                }
            }
        }
        // Marking the routed event handled keeps this text change from bubbling to ancestor
        // handlers.
        e.Handled = true;
    }
    #endregion
}

/*
 * Draws a record button: a text label plus a triangle and an ellipse, whose colors and sizes react
 * to input. Mouse and touch enter or leave, and SetHover, first pick TextColor from HoverTextColor
 * or DefaultTextColor and then flip IsHover. The change callback on IsHover copies TextColor into
 * Foreground. Callers that pass a ClickEffectGrid drive GridPressStatusChanged and GridClick: the
 * first shrinks the label and shapes while pressed and restores the Loaded-time geometry on
 * release. Both then re-raise the input as this button's own OnPressStatusChanged and OnClick
 * events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using obrenix.allinone.common.Enum;
using obrenix.allinone.interfaces;

namespace obrenix.allinone.controls;

/// <summary>
///     Interaction logic for RecordButton.xaml
/// </summary>
public partial class RecordButton : IHoverableControl
{
    /// <summary>
    /// Theme brushes are looked up once from application resources, when the type is first used.
    /// The keys must therefore already exist by then, or FindResource throws.
    /// </summary>
    private static readonly SolidColorBrush DEFAULT_BACKGROUND_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppForegroundColor");
    private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextColor");
    private static readonly SolidColorBrush HOVER_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");
    private static readonly Double DEFAULT_FONT_SIZE = 14d;
    private static readonly Double DEFAULT_TRIANGLE_WIDTH = 12d;
    private static readonly Double DEFAULT_TRIANGLE_HEIGTH = 10d;
    private static readonly Double DEFAULT_ELLIPSE_WIDTH = 12d;
    private static readonly Double DEFAULT_ELLIPSE_HEIGTH = 12d;
    /// <summary>
    /// Resting geometry for the shapes. GridPressStatusChanged derives the pressed geometry from
    /// these same values, so changing one changes both states.
    /// </summary>
    private static readonly Point VERTEX_POINT = new Point(22, 11);
    private static readonly Thickness ELLIPSE_MARGIN = new Thickness(11, 5.5, 0, 0);

    public static readonly DependencyProperty RecordStatusProperty =
        DependencyProperty.Register("RecordStatus", typeof(RecordStatus), typeof(RecordButton), new PropertyMetadata(RecordStatus.Stopping));

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register("Text", typeof(String), typeof(RecordButton), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty StopTextProperty =
        DependencyProperty.Register("StopText", typeof(String), typeof(RecordButton), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty BackgroundColorProperty =
        DependencyProperty.Register("BackgroundColor", typeof(SolidColorBrush), typeof(RecordButton), new PropertyMetadata(DEFAULT_BACKGROUND_BRUSH));

    /// <summary>
    /// IsHover is the only property here with a change callback; changing a color property by
    /// itself does not update Foreground.
    /// </summary>
    public static readonly DependencyProperty IsHoverProperty =
        DependencyProperty.Register("IsHover", typeof(Boolean), typeof(RecordButton), new PropertyMetadata(false, HoverStatusChanged));

    public static readonly DependencyProperty DefaultTextSizeProperty =
        DependencyProperty.Register("DefaultTextSize", typeof(Double), typeof(RecordButton), new PropertyMetadata(DEFAULT_FONT_SIZE));

    public static readonly DependencyProperty DefaultTextColorProperty =
        DependencyProperty.Register("DefaultTextColor", typeof(SolidColorBrush), typeof(RecordButton), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

    public static readonly DependencyProperty HoverTextColorProperty =
        DependencyProperty.Register("HoverTextColor", typeof(SolidColorBrush), typeof(RecordButton), new PropertyMetadata(HOVER_TEXT_BRUSH));

    public static readonly DependencyProperty TextColorProperty =
        DependencyProperty.Register("TextColor", typeof(SolidColorBrush), typeof(RecordButton), new PropertyMetadata(HOVER_TEXT_BRUSH));

    public static readonly DependencyProperty TriangleWidthProperty =
        DependencyProperty.Register("TriangleWidth", typeof(Double), typeof(RecordButton), new PropertyMetadata(DEFAULT_TRIANGLE_WIDTH));

    public static readonly DependencyProperty TriangleHeigthProperty =
        DependencyProperty.Register("TriangleHeigth", typeof(Double), typeof(RecordButton), new PropertyMetadata(DEFAULT_TRIANGLE_HEIGTH));

    public RecordButton() {
        InitializeComponent();

        // At this point no markup or caller has set any property, so these read the registered
        // defaults: size 14 and the AppTextColor brush.
        Foreground = DefaultTextColor;
        FontSize = DefaultTextSize;
        Loaded += RecordButton_Loaded;
    }

    /// <summary>
    /// Gives Triangle and Ellipse the same resting geometry that GridPressStatusChanged restores on
    /// release, so a press and release returns to exactly this layout.
    /// </summary>
    private void RecordButton_Loaded(Object sender, RoutedEventArgs e) {
        Triangle.PointTo = "Right";
        Triangle.VertexPoint = VERTEX_POINT;
        Ellipse.Margin = ELLIPSE_MARGIN;
        Ellipse.Width = DEFAULT_ELLIPSE_WIDTH;
        Ellipse.Height = DEFAULT_ELLIPSE_HEIGTH;
    }
    
    public RecordStatus RecordStatus {
        get => (RecordStatus)GetValue(RecordStatusProperty);
        set => SetValue(RecordStatusProperty, value);
    }

    public String Text {
        get => (String)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public String StopText {
        get => (String)GetValue(StopTextProperty);
        set => SetValue(StopTextProperty, value);
    }

    public SolidColorBrush BackgroundColor {
        get => (SolidColorBrush)GetValue(BackgroundColorProperty);
        set => SetValue(BackgroundColorProperty, value);
    }

    public Boolean IsHover {
        get => (Boolean)GetValue(IsHoverProperty);
        set => SetValue(IsHoverProperty, value);
    }

    public Double DefaultTextSize {
        get => (Double)GetValue(DefaultTextSizeProperty);
        // Setting this through the wrapper also updates FontSize at once. GridPressStatusChanged
        // later derives the pressed size from this value.
        set {
            SetValue(DefaultTextSizeProperty, value);
            FontSize = value;
        }
    }

    public SolidColorBrush DefaultTextColor {
        get => (SolidColorBrush)GetValue(DefaultTextColorProperty);
        set => SetValue(DefaultTextColorProperty, value);
    }

    public SolidColorBrush HoverTextColor {
        get => (SolidColorBrush)GetValue(HoverTextColorProperty);
        set => SetValue(HoverTextColorProperty, value);
    }

    public SolidColorBrush TextColor {
        get => (SolidColorBrush)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    public Double TriangleWidth {
        get => (Double)GetValue(TriangleWidthProperty);
        set => SetValue(TriangleWidthProperty, value);
    }

    public Double TriangleHeigth {
        get => (Double)GetValue(TriangleHeigthProperty);
        set => SetValue(TriangleHeigthProperty, value);
    }

    protected override void OnMouseEnter(MouseEventArgs e) {
        base.OnMouseEnter(e);
        // TextColor is assigned before IsHover so that HoverStatusChanged, when it fires, copies
        // the new color into Foreground.
        TextColor = HoverTextColor;
        IsHover = true;
    }

    protected override void OnMouseLeave(MouseEventArgs e) {
        base.OnMouseLeave(e);
        TextColor = DefaultTextColor;
        IsHover = false;
    }

    protected override void OnTouchEnter(TouchEventArgs e) {
        base.OnTouchEnter(e);
        TextColor = HoverTextColor;
        IsHover = true;
    }

    protected override void OnTouchLeave(TouchEventArgs e) {
        base.OnTouchLeave(e);
        TextColor = DefaultTextColor;
        IsHover = false;
    }

    public event RecordButtonOnPressStatusChangedHandler? OnPressStatusChanged;

    public event RecordButtonOnClickHandler? OnClick;

    /// <summary>
    /// The grid passed in is not used; listeners receive this button instead.
    /// </summary>
    public void GridClick(ClickEffectGrid sender) {
        OnClick?.Invoke(this);
    }

    public void GridPressStatusChanged(ClickEffectGrid sender, Boolean isPressing) {
        // The text is 2 smaller while pressed. For example, with DefaultTextSize 18 the text is 16
        // while pressed and 18 after release.
        FontSize = isPressing ? DefaultTextSize - 2 : DefaultTextSize;
        // The shapes shrink from the fixed constants. The triangle goes from 12x10 to 10x8 and its
        // vertex moves from (22,11) to (21,10). The ellipse goes from 12x12 to 10x10 and its
        // margin moves from (11,5.5) to (10,4.5).
        Triangle.TriangleWidth = isPressing ? DEFAULT_TRIANGLE_WIDTH - 2 : DEFAULT_TRIANGLE_WIDTH;
        Triangle.TriangleHeigth = isPressing ? DEFAULT_TRIANGLE_HEIGTH - 2 : DEFAULT_TRIANGLE_HEIGTH;
        Triangle.VertexPoint = isPressing ? new Point(VERTEX_POINT.X - 1, VERTEX_POINT.Y - 1) : VERTEX_POINT;
        Ellipse.Width = isPressing ? DEFAULT_ELLIPSE_WIDTH - 2 : DEFAULT_ELLIPSE_WIDTH;
        Ellipse.Height = isPressing ? DEFAULT_ELLIPSE_HEIGTH - 2 : DEFAULT_ELLIPSE_HEIGTH;
        Ellipse.Margin = isPressing ? new Thickness(ELLIPSE_MARGIN.Left - 1, ELLIPSE_MARGIN.Top - 1, 0, 0) : ELLIPSE_MARGIN;
        // Listeners are told only after the visuals have already changed.
        OnPressStatusChanged?.Invoke(this, isPressing);
    }

    /// <summary>
    /// Runs only when IsHover actually changes value. Setting IsHover to the value it already holds
    /// leaves Foreground as it was.
    /// </summary>
    private static void HoverStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        RecordButton? button = (RecordButton)d;
        button.Foreground = button.TextColor;
    }

    /// <summary>
    /// A disabled button ignores this call and keeps whichever color and hover state it had.
    /// </summary>
    public void SetHover(Boolean flag) {
        if (IsEnabled) {
            TextColor = flag ? HoverTextColor : DefaultTextColor;
            IsHover = flag;
        }
    }

    public delegate void RecordButtonOnClickHandler(RecordButton sender);

    public delegate void RecordButtonOnPressStatusChangedHandler(RecordButton sender, Boolean isPressing);
}

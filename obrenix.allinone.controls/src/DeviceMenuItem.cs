/*
 * Shows one selectable menu entry with an icon and text, and reports clicks through OnClick.
 * IsSelected drives the look: its change callback and the Loaded handler both pick the selected or
 * default icon path, text brush and background brush. Hover and touch-enter only preview the
 * selected icon and text on an unselected item, and restore them on leave. ImagePath, TextColor
 * and BackgroundColor hold the displayed values; ImageDefaultPath and ImageSelectedPath are the
 * sources they are copied from.
 */
using obrenix.allinone.resources.Languange;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace obrenix.allinone.controls;

public partial class DeviceMenuItem : UserControl
{
	public delegate void DeviceMenuItemClickHandler(DeviceMenuItem sender);

	private const string NONE_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/None.png";

	/// <summary>
	/// The four brushes are read from application resources once, when the type is first used.
	/// Those keys must therefore exist as SolidColorBrush resources by then; a missing key or
	/// another brush type makes the type initializer fail.
	/// </summary>
	private static readonly SolidColorBrush DEFAULT_BACKGROUND_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppForegroundColor");

	private static readonly SolidColorBrush SELECTED_BACKGROUND_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppPrimaryColor");

	private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextColor");

	private static readonly SolidColorBrush SELECTED_TEXT_BRUSH = (SolidColorBrush)Application.Current.FindResource("AppTextSelectColor");

	/// <summary>
	/// ImagePath is the icon actually shown. It is overwritten from ImageDefaultPath or
	/// ImageSelectedPath on load, on selection change and on hover, so setting it directly lasts
	/// only until the next of those.
	/// </summary>
	public static readonly DependencyProperty ImagePathProperty = DependencyProperty.Register("ImagePath", typeof(string), typeof(DeviceMenuItem), new PropertyMetadata(NONE_ICON_PATH));

	public static readonly DependencyProperty ImageDefaultPathProperty = DependencyProperty.Register("ImageDefaultPath", typeof(string), typeof(DeviceMenuItem), new PropertyMetadata(NONE_ICON_PATH));

	public static readonly DependencyProperty ImageSelectedPathProperty = DependencyProperty.Register("ImageSelectedPath", typeof(string), typeof(DeviceMenuItem), new PropertyMetadata(NONE_ICON_PATH));

	public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(DeviceMenuItem), new PropertyMetadata(string.Empty));

	public static readonly DependencyProperty TextColorProperty = DependencyProperty.Register("TextColor", typeof(SolidColorBrush), typeof(DeviceMenuItem), new PropertyMetadata(DEFAULT_TEXT_BRUSH));

	public static readonly DependencyProperty BackgroundColorProperty = DependencyProperty.Register("BackgroundColor", typeof(SolidColorBrush), typeof(DeviceMenuItem), new PropertyMetadata(DEFAULT_BACKGROUND_BRUSH));

	/// <summary>
	/// Only this property has a change callback, and it fires only when the value really changes,
	/// so setting false on a new item does nothing.
	/// </summary>
	public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(DeviceMenuItem), new PropertyMetadata(false, OnSelectedStatusChanged));

	public string ImagePath
	{
		get
		{
			return (string)GetValue(ImagePathProperty);
		}
		set
		{
			SetValue(ImagePathProperty, value);
		}
	}

	public string ImageDefaultPath
	{
		get
		{
			return (string)GetValue(ImageDefaultPathProperty);
		}
		set
		{
			SetValue(ImageDefaultPathProperty, value);
		}
	}

	public string ImageSelectedPath
	{
		get
		{
			return (string)GetValue(ImageSelectedPathProperty);
		}
		set
		{
			SetValue(ImageSelectedPathProperty, value);
		}
	}

	public string Text
	{
		get
		{
			return (string)GetValue(TextProperty);
		}
		set
		{
			SetValue(TextProperty, value);
		}
	}

	public SolidColorBrush TextColor
	{
		get
		{
			return (SolidColorBrush)GetValue(TextColorProperty);
		}
		set
		{
			SetValue(TextColorProperty, value);
		}
	}

	public SolidColorBrush BackgroundColor
	{
		get
		{
			return (SolidColorBrush)GetValue(BackgroundColorProperty);
		}
		set
		{
			SetValue(BackgroundColorProperty, value);
		}
	}

	public bool IsSelected
	{
		get
		{
			return (bool)GetValue(IsSelectedProperty);
		}
		set
		{
			SetValue(IsSelectedProperty, value);
		}
	}

	public event DeviceMenuItemClickHandler OnClick;

	public DeviceMenuItem()
	{
		InitializeComponent();
		Loaded += DeviceMenuItem_Loaded;
	}

	/// <summary>
	/// The selection callback never runs while IsSelected keeps its default false. Without this
	/// pass ImagePath would stay on the None icon and ignore an ImageDefaultPath set in markup.
	/// </summary>
	private void DeviceMenuItem_Loaded(object sender, RoutedEventArgs e)
	{
		ImagePath = (IsSelected ? ImageSelectedPath : ImageDefaultPath);
		TextColor = (IsSelected ? SELECTED_TEXT_BRUSH : DEFAULT_TEXT_BRUSH);
		BackgroundColor = (IsSelected ? SELECTED_BACKGROUND_BRUSH : DEFAULT_BACKGROUND_BRUSH);
	}

	protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
	{
		base.OnMouseLeftButtonUp(e);
		// A finger's tap is taken by OnTouchUp; the mouse release it is promoted to is skipped.
		if (e.StylusDevice?.TabletDevice.Type == TabletDeviceType.Touch) return;
		this.OnClick?.Invoke(this);
	}

	protected override void OnTouchUp(TouchEventArgs e)
	{
		base.OnTouchUp(e);
		this.OnClick?.Invoke(this);
	}

	/// <summary>
	/// Hover leaves BackgroundColor alone, so an unselected item under the pointer shows the
	/// selected icon and text brush on the default background. Selected items are skipped because
	/// they already show those values.
	/// </summary>
	protected override void OnMouseEnter(MouseEventArgs e)
	{
		base.OnMouseEnter(e);
		if (!IsSelected)
		{
			TextColor = SELECTED_TEXT_BRUSH;
			ImagePath = ImageSelectedPath;
		}
	}

	protected override void OnMouseLeave(MouseEventArgs e)
	{
		base.OnMouseLeave(e);
		if (!IsSelected)
		{
			TextColor = DEFAULT_TEXT_BRUSH;
			ImagePath = ImageDefaultPath;
		}
	}

	protected override void OnTouchEnter(TouchEventArgs e)
	{
		base.OnTouchEnter(e);
		if (!IsSelected)
		{
			TextColor = SELECTED_TEXT_BRUSH;
			ImagePath = ImageSelectedPath;
		}
	}

	protected override void OnTouchLeave(TouchEventArgs e)
	{
		base.OnTouchLeave(e);
		if (!IsSelected)
		{
			TextColor = DEFAULT_TEXT_BRUSH;
			ImagePath = ImageDefaultPath;
		}
	}

	/// <summary>
	/// Applies the same mapping as the Loaded handler, reading the paths as they are at that
	/// moment. ClickEffect's EffectEnable is turned off while the item is selected and back on when
	/// it is deselected.
	/// </summary>
	private static void OnSelectedStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DeviceMenuItem obj = (DeviceMenuItem)d;
		bool isSelected = (bool)e.NewValue;
		obj.ImagePath = (isSelected ? obj.ImageSelectedPath : obj.ImageDefaultPath);
		obj.TextColor = (isSelected ? SELECTED_TEXT_BRUSH : DEFAULT_TEXT_BRUSH);
		obj.BackgroundColor = (isSelected ? SELECTED_BACKGROUND_BRUSH : DEFAULT_BACKGROUND_BRUSH);
		obj.ClickEffect.EffectEnable = !isSelected;
	}
}

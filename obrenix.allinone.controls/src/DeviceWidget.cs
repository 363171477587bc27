/*
 * Shows a card for a connected device with images, connection kind and battery state, and raises
 * OnClick on a mouse release or touch lift. Change callbacks chain the derived values. Setting
 * BatteryCapacity sets BatteryStatus, whose callback picks the battery icon and text brush.
 * Setting ConnectType picks the connection icon, the localized text and whether the battery is
 * shown. The widget also listens to the language manager so that the connection text is fetched
 * again in the new language, while hover and touch only toggle a one-unit border.
 */
using obrenix.allinone.common.Enum;
using obrenix.allinone.resources.Languange;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace obrenix.allinone.controls;

public partial class DeviceWidget : UserControl
{
	public delegate void DeviceWidgetOnClickHandler(DeviceWidget sender);

	private const string NONE_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/None.png";

	private const string BATTERY_FULL_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/FullBattery.png";

	private const string BATTERY_MEDIUM_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/MediumBattery.png";

	private const string BATTERY_LOW_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/LowBattery.png";

	private const string CONNECT_24G_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/Connect_24G.png";

	private const string CONNECT_USB_IMAGE_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/Connect_Usb.png";

	private const string CONNECT_24G_TEXT_KEY = "ConnectType_Dongle";

	private const string CONNECT_USB_TEXT_KEY = "ConnectType_Usb";

	/// <summary>
	/// Border thickness is 1 while the pointer or a touch is over the widget and 0 otherwise; these
	/// two values are swapped into HoverBorderThickness.
	/// </summary>
	private static Thickness HOVER_BORDER_THICKNESS = new Thickness(1.0);

	private static Thickness DEFAULT_BORDER_THICKNESS = new Thickness(0.0);

	/// <summary>
	/// Battery brushes come from application resources when the type is first used, so these keys
	/// must resolve to SolidColorBrush resources before any widget is created.
	/// </summary>
	private static readonly SolidColorBrush FULL_STATE_COLOR = (SolidColorBrush)Application.Current.FindResource("FullBattery");

	private static readonly SolidColorBrush MEDIUM_STATE_COLOR = (SolidColorBrush)Application.Current.FindResource("MediumBattery");

	private static readonly SolidColorBrush LOW_STATE_COLOR = (SolidColorBrush)Application.Current.FindResource("LowBattery");

	/// <summary>
	/// The defaults agree with each other without any callback running: capacity 100, status Full,
	/// the full battery image and the full brush.
	/// </summary>
	public static readonly DependencyProperty BatteryStatusProperty = DependencyProperty.Register("BatteryStatus", typeof(BatteryStatus), typeof(DeviceWidget), new PropertyMetadata(BatteryStatus.Full, OnBatteryStatusChanged));

	public static readonly DependencyProperty BatteryImagePathProperty = DependencyProperty.Register("BatteryImagePath", typeof(string), typeof(DeviceWidget), new PropertyMetadata(BATTERY_FULL_IMAGE_PATH));

	public static readonly DependencyProperty BatteryCapacityProperty = DependencyProperty.Register("BatteryCapacity", typeof(int), typeof(DeviceWidget), new PropertyMetadata(100, OnBatteryCapacityChanged));

	public static readonly DependencyProperty BatteryTextColorProperty = DependencyProperty.Register("BatteryTextColor", typeof(SolidColorBrush), typeof(DeviceWidget), new PropertyMetadata(FULL_STATE_COLOR));

	/// <summary>
	/// The default ConnectType, Dongle, matches the dongle image and text defaults below. Because
	/// no change happens, its callback does not run for a new widget.
	/// </summary>
	public static readonly DependencyProperty ConnectTypeProperty = DependencyProperty.Register("ConnectType", typeof(ConnectType), typeof(DeviceWidget), new PropertyMetadata(ConnectType.Dongle, OnConnectTypeChanged));

	public static readonly DependencyProperty IsShowBatteryProperty = DependencyProperty.Register("IsShowBattery", typeof(bool), typeof(DeviceWidget), new PropertyMetadata(true));

	public static readonly DependencyProperty ConnectTypeImagePathProperty = DependencyProperty.Register("ConnectTypeImagePath", typeof(string), typeof(DeviceWidget), new PropertyMetadata(CONNECT_24G_IMAGE_PATH));

	/// <summary>
	/// This default text is looked up once, in whatever language is active when the type
	/// initializes; LanguageChangedNotiry replaces it later.
	/// </summary>
	public static readonly DependencyProperty ConnectTypeTextProperty = DependencyProperty.Register("ConnectTypeText", typeof(string), typeof(DeviceWidget), new PropertyMetadata(LanguangeManager.Instance.GetString(CONNECT_24G_TEXT_KEY)));

	public static readonly DependencyProperty DeviceImagePathProperty = DependencyProperty.Register("DeviceImagePath", typeof(string), typeof(DeviceWidget), new PropertyMetadata(NONE_IMAGE_PATH));

	public static readonly DependencyProperty ModelImagePathProperty = DependencyProperty.Register("ModelImagePath", typeof(string), typeof(DeviceWidget), new PropertyMetadata(NONE_IMAGE_PATH));

	public static readonly DependencyProperty HoverBorderThicknessProperty = DependencyProperty.Register("HoverBorderThickness", typeof(Thickness), typeof(DeviceWidget), new PropertyMetadata(DEFAULT_BORDER_THICKNESS));

	public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.Register("IsLoading", typeof(bool), typeof(DeviceWidget), new PropertyMetadata(false));

	public BatteryStatus BatteryStatus
	{
		get
		{
			return (BatteryStatus)GetValue(BatteryStatusProperty);
		}
		set
		{
			SetValue(BatteryStatusProperty, value);
		}
	}

	public string BatteryImagePath
	{
		get
		{
			return (string)GetValue(BatteryImagePathProperty);
		}
		set
		{
			SetValue(BatteryImagePathProperty, value);
		}
	}

	public int BatteryCapacity
	{
		get
		{
			return (int)GetValue(BatteryCapacityProperty);
		}
		set
		{
			SetValue(BatteryCapacityProperty, value);
		}
	}

	public SolidColorBrush BatteryTextColor
	{
		get
		{
			return (SolidColorBrush)GetValue(BatteryTextColorProperty);
		}
		set
		{
			SetValue(BatteryTextColorProperty, value);
		}
	}

	public ConnectType ConnectType
	{
		get
		{
			return (ConnectType)GetValue(ConnectTypeProperty);
		}
		set
		{
			SetValue(ConnectTypeProperty, value);
		}
	}

	public bool IsShowBattery
	{
		get
		{
			return (bool)GetValue(IsShowBatteryProperty);
		}
		set
		{
			SetValue(IsShowBatteryProperty, value);
		}
	}

	public string ConnectTypeImagePath
	{
		get
		{
			return (string)GetValue(ConnectTypeImagePathProperty);
		}
		set
		{
			SetValue(ConnectTypeImagePathProperty, value);
		}
	}

	public string ConnectTypeText
	{
		get
		{
			return (string)GetValue(ConnectTypeTextProperty);
		}
		set
		{
			SetValue(ConnectTypeTextProperty, value);
		}
	}

	public string DeviceImagePath
	{
		get
		{
			return (string)GetValue(DeviceImagePathProperty);
		}
		set
		{
			SetValue(DeviceImagePathProperty, value);
		}
	}

	public string ModelImagePath
	{
		get
		{
			return (string)GetValue(ModelImagePathProperty);
		}
		set
		{
			SetValue(ModelImagePathProperty, value);
		}
	}

	public Thickness HoverBorderThickness
	{
		get
		{
			return (Thickness)GetValue(HoverBorderThicknessProperty);
		}
		set
		{
			SetValue(HoverBorderThicknessProperty, value);
		}
	}

	public bool IsLoading
	{
		get
		{
			return (bool)GetValue(IsLoadingProperty);
		}
		set
		{
			SetValue(IsLoadingProperty, value);
		}
	}

	/// <summary>
	/// Raised by OnTouchUp for a finger and by OnMouseLeftButtonUp for mouse or pen input.
	/// </summary>
	public event DeviceWidgetOnClickHandler OnClick;

	public DeviceWidget()
	{
		InitializeComponent();
		LanguangeManager.Instance.LanguageChangedNotiry -= LanguageChangedNotiry;
		LanguangeManager.Instance.LanguageChangedNotiry += LanguageChangedNotiry;
	}

	/// <summary>
	/// Repeats OnConnectTypeChanged's mapping for the current ConnectType so the connection text is
	/// fetched again after a language switch. It also reassigns the image and the battery flag,
	/// which end up unchanged. Types other than None, Dongle and DirectRF are left as they are.
	/// </summary>
	private void LanguageChangedNotiry()
	{
		switch (ConnectType)
		{
		default:
			return;
		// None is shown the same as Dongle, with the battery visible.
		case ConnectType.None:
		case ConnectType.Dongle:
			IsShowBattery = true;
			ConnectTypeImagePath = CONNECT_24G_IMAGE_PATH;
			ConnectTypeText = LanguangeManager.Instance.GetString(CONNECT_24G_TEXT_KEY);
			return;
		case ConnectType.DirectRF:
			break;
		}
		// Reached only from the DirectRF case: the USB image and text are shown and the battery is
		// hidden.
		IsShowBattery = false;
		ConnectTypeImagePath = CONNECT_USB_IMAGE_PATH;
		ConnectTypeText = LanguangeManager.Instance.GetString(CONNECT_USB_TEXT_KEY);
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
	/// Mouse and touch enter or leave drive the same border toggle, so either kind of input shows
	/// the hover outline.
	/// </summary>
	protected override void OnMouseEnter(MouseEventArgs e)
	{
		base.OnMouseEnter(e);
		HoverBorderThickness = HOVER_BORDER_THICKNESS;
	}

	protected override void OnMouseLeave(MouseEventArgs e)
	{
		base.OnMouseLeave(e);
		HoverBorderThickness = DEFAULT_BORDER_THICKNESS;
	}

	protected override void OnTouchEnter(TouchEventArgs e)
	{
		base.OnTouchEnter(e);
		HoverBorderThickness = HOVER_BORDER_THICKNESS;
	}

	protected override void OnTouchLeave(TouchEventArgs e)
	{
		base.OnTouchLeave(e);
		HoverBorderThickness = DEFAULT_BORDER_THICKNESS;
	}

	/// <summary>
	/// Each known status sets the icon and text brush together; any other value leaves the previous
	/// ones in place. This runs only on a real status change, so repeated capacities within one
	/// band do nothing here.
	/// </summary>
	private static void OnBatteryStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DeviceWidget obj = (DeviceWidget)d;
		switch ((BatteryStatus)e.NewValue)
		{
		case BatteryStatus.Full:
			obj.BatteryImagePath = BATTERY_FULL_IMAGE_PATH;
			obj.BatteryTextColor = FULL_STATE_COLOR;
			break;
		case BatteryStatus.Medium:
			obj.BatteryImagePath = BATTERY_MEDIUM_IMAGE_PATH;
			obj.BatteryTextColor = MEDIUM_STATE_COLOR;
			break;
		case BatteryStatus.Low:
			obj.BatteryImagePath = BATTERY_LOW_IMAGE_PATH;
			obj.BatteryTextColor = LOW_STATE_COLOR;
			break;
		}
	}

	/// <summary>
	/// Maps capacity to a band: above 80 is Full, 41 to 80 is Medium, and 40 and below is Low. For
	/// example, 81 gives Full, 80 gives Medium and 40 gives Low. Values outside 0 to 100 are not
	/// checked, so 150 gives Full and -5 gives Low.
	/// </summary>
	private static void OnBatteryCapacityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DeviceWidget obj = (DeviceWidget)d;
		int capacity = (int)e.NewValue;
		obj.BatteryStatus = ((capacity <= 80) ? ((capacity <= 40) ? BatteryStatus.Low : BatteryStatus.Medium) : BatteryStatus.Full);
	}

	/// <summary>
	/// Called when ConnectType changes. None and Dongle get the dongle image and text with the
	/// battery shown. DirectRF falls through to the USB image and text with the battery hidden.
	/// Other values return with nothing changed.
	/// </summary>
	private static void OnConnectTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		DeviceWidget obj = (DeviceWidget)d;
		switch ((ConnectType)e.NewValue)
		{
		default:
			return;
		case ConnectType.None:
		case ConnectType.Dongle:
			obj.IsShowBattery = true;
			obj.ConnectTypeImagePath = CONNECT_24G_IMAGE_PATH;
			obj.ConnectTypeText = LanguangeManager.Instance.GetString(CONNECT_24G_TEXT_KEY);
			return;
		case ConnectType.DirectRF:
			break;
		}
		obj.IsShowBattery = false;
		obj.ConnectTypeImagePath = CONNECT_USB_IMAGE_PATH;
		obj.ConnectTypeText = LanguangeManager.Instance.GetString(CONNECT_USB_TEXT_KEY);
	}
}

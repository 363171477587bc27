/*
 * Menu entry control with an icon, a label and a background, drawn in one of three looks. The idle
 * look uses the default icon, gray text and a transparent background. The hover or touch look uses
 * the selected icon and white text. The selected look uses the selected icon, white text and a red
 * background. The selected look is applied by the IsSelected change callback and again on Loaded,
 * and pointer enter and leave only alter the look while the item is not selected. A left-button
 * release or touch release raises OnClick with the item itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace obrenix.allinone.controls.KeyAssignControls
{
    /// <summary>
    /// KeyAssignMenuItem.xaml 的交互逻辑
    /// </summary>
    public partial class KeyAssignMenuItem : UserControl
    {
        public KeyAssignMenuItem()
        {
            InitializeComponent();
            // Needed because the IsSelected callback runs only on a value change. An item that
            // stays unselected would otherwise keep showing the None icon instead of
            // ImageDefaultPath.
            this.Loaded += KeyAssignMenuItem_Loaded;
        }

        private void KeyAssignMenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-reads the paths at load time, so icon paths set after IsSelected still take
            // effect.
            ImagePath = IsSelected ? ImageSelectedPath : ImageDefaultPath;
            TextColor = IsSelected ? SELECTED_TEXT_BRUSH : DEFAULT_TEXT_BRUSH;
            BackgroundColor = IsSelected ? SELECTED_BACKGROUND_BRUSH : DEFAULT_BACKGROUND_BRUSH;
        }

        public delegate void DeviceMenuItemClickHandler(KeyAssignMenuItem sender);

        public event DeviceMenuItemClickHandler? OnClick;

        /// <summary>
        /// Holds the icon currently displayed. This code overwrites it on selection, hover and
        /// load.
        /// </summary>
        public static readonly DependencyProperty ImagePathProperty =
            DependencyProperty.Register(
                "ImagePath",
                typeof(string),
                typeof(KeyAssignMenuItem),
                new PropertyMetadata(NONE_ICON_PATH));

        public string ImagePath
        {
            get => (string)GetValue(ImagePathProperty);
            set => SetValue(ImagePathProperty, value);
        }

        /// <summary>
        /// Icon shown while idle. Falls back to the None image if never set.
        /// </summary>
        public static readonly DependencyProperty ImageDefaultPathProperty =
            DependencyProperty.Register(
                "ImageDefaultPath",
                typeof(string),
                typeof(KeyAssignMenuItem),
                new PropertyMetadata(NONE_ICON_PATH));

        public string ImageDefaultPath
        {
            get => (string)GetValue(ImageDefaultPathProperty);
            set => SetValue(ImageDefaultPathProperty, value);
        }

        /// <summary>
        /// Icon shown while hovered, touched or selected.
        /// </summary>
        public static readonly DependencyProperty ImageSelectedPathProperty =
            DependencyProperty.Register(
                "ImageSelectedPath",
                typeof(string),
                typeof(KeyAssignMenuItem),
                new PropertyMetadata(NONE_ICON_PATH));

        public string ImageSelectedPath
        {
            get => (string)GetValue(ImageSelectedPathProperty);
            set => SetValue(ImageSelectedPathProperty, value);
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(KeyAssignMenuItem),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Alpha 0, so the idle background is fully transparent.
        /// </summary>
        private static readonly SolidColorBrush DEFAULT_BACKGROUND_BRUSH = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));

        /// <summary>
        /// Opaque red background used only in the selected state.
        /// </summary>
        private static readonly SolidColorBrush SELECTED_BACKGROUND_BRUSH = new SolidColorBrush(Color.FromArgb(255, 222, 0, 0));

        /// <summary>
        /// Opaque light gray for idle text.
        /// </summary>
        private static readonly SolidColorBrush DEFAULT_TEXT_BRUSH = new SolidColorBrush(Color.FromArgb(255, 188, 188, 188));

        /// <summary>
        /// Opaque white for hovered, touched or selected text.
        /// </summary>
        private static readonly SolidColorBrush SELECTED_TEXT_BRUSH = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

        /// <summary>
        /// Static initializers run in text order, so the brushes above must stay declared before
        /// this field, or this default would be null.
        /// </summary>
        public static readonly DependencyProperty TextColorProperty =
            DependencyProperty.Register(
                "TextColor",
                typeof(SolidColorBrush),
                typeof(KeyAssignMenuItem),
                new PropertyMetadata(DEFAULT_TEXT_BRUSH));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public SolidColorBrush TextColor
        {
            get => (SolidColorBrush)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register(
                "BackgroundColor",
                typeof(SolidColorBrush),
                typeof(KeyAssignMenuItem),
                new PropertyMetadata(DEFAULT_BACKGROUND_BRUSH));

        public SolidColorBrush BackgroundColor
        {
            get => (SolidColorBrush)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        /// <summary>
        /// Registers OnSelectedStatusChanged, which WPF calls only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                "IsSelected",
                typeof(bool),
                typeof(KeyAssignMenuItem),
                new PropertyMetadata(false, OnSelectedStatusChanged));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Raises OnClick after base handling on each left-button release over the control.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            this.OnClick?.Invoke(this);
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            this.OnClick?.Invoke(this);
        }

        /// <summary>
        /// Hover previews the selected text and icon but keeps the background. It is skipped while
        /// selected so the selected look is not altered.
        /// </summary>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (!IsSelected)
            {
                this.TextColor = SELECTED_TEXT_BRUSH;
                this.ImagePath = ImageSelectedPath;
            }
        }

        /// <summary>
        /// Restores idle text and icon, unless the item is selected.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (!IsSelected)
            {
                this.TextColor = DEFAULT_TEXT_BRUSH;
                this.ImagePath = ImageDefaultPath;
            }
        }

        /// <summary>
        /// Touch counterpart of the mouse-enter preview.
        /// </summary>
        protected override void OnTouchEnter(TouchEventArgs e)
        {
            base.OnTouchEnter(e);
            if (!IsSelected)
            {
                this.TextColor = SELECTED_TEXT_BRUSH;
                this.ImagePath = ImageSelectedPath;
            }
        }

        /// <summary>
        /// Touch counterpart of the mouse-leave restore.
        /// </summary>
        protected override void OnTouchLeave(TouchEventArgs e)
        {
            base.OnTouchLeave(e);
            if (!IsSelected)
            {
                this.TextColor = DEFAULT_TEXT_BRUSH;
                this.ImagePath = ImageDefaultPath;
            }
        }

        /// <summary>
        /// A const, so the property metadata above can use it regardless of where it is declared.
        /// </summary>
        private const string NONE_ICON_PATH = "pack://application:,,,/obrenix.allinone.resources;component/Image/None.png";

        /// <summary>
        /// Sets all three visuals from the new value. The icon path is copied at this moment, so a
        /// later change to ImageSelectedPath or ImageDefaultPath shows only after the next state
        /// change, hover or load.
        /// </summary>
        private static void OnSelectedStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = (KeyAssignMenuItem)d;
            bool selected = (bool)e.NewValue;
            item.ImagePath = selected ? item.ImageSelectedPath : item.ImageDefaultPath;
            item.TextColor = selected ? SELECTED_TEXT_BRUSH : DEFAULT_TEXT_BRUSH;
            item.BackgroundColor = selected ? SELECTED_BACKGROUND_BRUSH : DEFAULT_BACKGROUND_BRUSH;
        }
    }
}

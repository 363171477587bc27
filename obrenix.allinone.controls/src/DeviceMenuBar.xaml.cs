/*
 * User control holding a bindable collection of device menu items and a caption text.
 * DeviceMenuItem_OnClick passes the clicked item unchanged to OnItemClick subscribers and does
 * nothing when none are attached.
 */
using obrenix.allinone.model;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;
namespace obrenix.allinone.controls
{
    /// <summary>
    /// DeviceMenuBar.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceMenuBar : UserControl
    {
        /// <summary>
        /// The default is null rather than a collection, so each instance has no items until
        /// MenuItems is set or bound. This also means no single collection is shared through
        /// metadata.
        /// </summary>
        public static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register(nameof(MenuItems), typeof(ObservableCollection<model.DeviceMenuItem>), typeof(DeviceMenuBar), new PropertyMetadata(null));
        public ObservableCollection<model.DeviceMenuItem> MenuItems
        {
            get
            {
                return (ObservableCollection<model.DeviceMenuItem>)GetValue(MenuItemsProperty);
            }
            set
            {
                SetValue(MenuItemsProperty, value);
            }
        }
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(DeviceMenuBar), new PropertyMetadata(string.Empty));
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
        /// <summary>
        /// The sender is the clicked model item, not the menu bar.
        /// </summary>
        public delegate void DeviceMenuBarItemClickHandler(DeviceMenuItem sender);
        public event DeviceMenuBarItemClickHandler? OnItemClick;
        public DeviceMenuBar()
        {
            InitializeComponent();
        }
        private void DeviceMenuItem_OnClick(DeviceMenuItem sender)
        {
            OnItemClick?.Invoke(sender);
        }
    }
}

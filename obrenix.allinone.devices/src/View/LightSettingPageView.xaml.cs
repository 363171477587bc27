/*
 * Provides the WPF page for a device's light settings. The constructor resolves the view model
 * from the IoC container, hands it the device and makes it the DataContext. Initialization() loads
 * the view model, fills the mode combo box and selects the current mode, and later selection
 * changes write the mode back. The left and right light images are tinted with the view model's
 * fixed color on load, then re-tinted whenever the color picker changes. Save and Cancel pass
 * straight to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using obrenix.allinone.common.Utils;
using obrenix.allinone.controls;
using obrenix.allinone.devices.MOJO7.Model;
using obrenix.allinone.devices.MOJO7.ViewModel;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;

namespace obrenix.allinone.devices.MOJO7.View
{
    public partial class LightSettingPageView : Page, IPageView
    {
        private LightSettingPageViewModel _viewModel;

        public IViewModel ViewModel
        {
            get { return this._viewModel; }
        }

        public LightSettingPageView(IDevice device)
        {
            InitializeComponent();

            // GetRequiredService throws if LightSettingPageViewModel is not registered in the
            // container.
            this._viewModel = Ioc.Default.GetRequiredService<LightSettingPageViewModel>();
            this._viewModel.Device = device;
            this.DataContext = this._viewModel;
            this.Loaded += LightSettingPageView_Loaded;
        }

        private void LightSettingPageView_Loaded(object sender, RoutedEventArgs e)
        {
            // The `as` cast yields null when Source is not a BitmapSource, and that image is then
            // left untinted.
            var leftImage = this.LightImg_Left.Source as System.Windows.Media.Imaging.BitmapSource;

            if (leftImage != null)
            {
                this.LightImg_Left.Source = ImageUtil.ChangePngImageColor(leftImage, this._viewModel.FixedColor);
            }

            var rightImage = this.LightImg_Right.Source as System.Windows.Media.Imaging.BitmapSource;

            if (rightImage != null)
            {
                this.LightImg_Right.Source = ImageUtil.ChangePngImageColor(rightImage, this._viewModel.FixedColor);
            }
        }

        public IPageView Initialization()
        {
            this._viewModel.Initialization();

            this.LightModeComboBox.ItemsSource = this._viewModel.LightModeData;
            // Removing the handler before adding it keeps repeated Initialization calls from
            // attaching it twice, which would set LightMode twice for each change.
            this.LightModeComboBox.SelectionChanged -= LightModeComboBox_SelectionChanged;
            this.LightModeComboBox.SelectionChanged += LightModeComboBox_SelectionChanged;
            // When this changes the selection, the handler attached above fires and copies the
            // selected item's Value back to LightMode.
            this.LightModeComboBox.SelectedIndex = this._viewModel.LightMode;
            
            return this;
        }

        private void LightModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and LightMode then keeps its
            // previous value.
            var item = this.LightModeComboBox.SelectedItem as LightModeItem;

            if (item != null)
            {
                this._viewModel.LightMode = item.Value;
            }
        }

        private async void Save_OnClick(CustomButton sender)
        {
            await this._viewModel.Save();
        }

        private void Cancel_OnClick(CustomButton sender)
        {
            // Back to the current profile's saved light settings.
            this._viewModel.Refresh();
        }

        private void LightColorPicker_OnColorPickerColorChanged(ColorPicker sender, System.Windows.Media.Color color)
        {
            // Each tint starts from the image currently shown, so it works on the result of the
            // previous tint rather than on the first loaded image.
            var leftImage = this.LightImg_Left.Source as System.Windows.Media.Imaging.BitmapSource;

            if (leftImage != null)
            {
                this.LightImg_Left.Source = ImageUtil.ChangePngImageColor(leftImage, color);
            }

            var rightImage = this.LightImg_Right.Source as System.Windows.Media.Imaging.BitmapSource;

            if (rightImage != null)
            {
                this.LightImg_Right.Source = ImageUtil.ChangePngImageColor(rightImage, color);
            }
        }
    }
}

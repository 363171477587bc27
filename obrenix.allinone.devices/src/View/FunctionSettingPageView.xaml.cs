/*
 * Code-behind for the WPF function-settings page: it resolves its own view model, attaches the
 * given device and makes the view model the DataContext. A DPI-level combo box decides how many
 * DPI setter rows are shown. Slider releases, slider drags and the save button write settings
 * through the view model, and the aim DPI slider saves only the aim value. The aim DPI text box
 * clamps what is typed and saves when it loses focus. A page-wide mouse-down handler takes focus
 * off that text box so the save can run.
 */
using obrenix.allinone.controls;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using obrenix.allinone.devices.MOJO7.ViewModel;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;
using obrenix.allinone.model;

namespace obrenix.allinone.devices.MOJO7.View
{
    /// <summary>
    /// FunctionSettingPageView.xaml 的交互逻辑
    /// </summary>
    public partial class FunctionSettingPageView : Page, IPageView
    {
        private FunctionSettingPageViewModel _viewModel;
        public IViewModel ViewModel => _viewModel;

        public List<ItemBase<int>> DpiLevelData { get; set; }

        public FunctionSettingPageView(IDevice device)
        {
            InitializeComponent();

            // The view model is registered as transient, so each page gets its own instance, and
            // the device is assigned before it becomes the DataContext.
            _viewModel = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetRequiredService<FunctionSettingPageViewModel>();
            _viewModel.Device = device;
            this.DataContext = _viewModel;
            Loaded += FunctionSettingPageView_Loaded;

            DpiLevelData = new List<ItemBase<int>>(4){ new ItemBase<int>(0, 1, "1"), new ItemBase<int>(1, 2, "2"), new ItemBase<int>(2, 3, "3"), new ItemBase<int>(3, 4, "4"), };

            DpiLevelComboBox.ItemsSource = DpiLevelData;
            // The initial selection is set before SelectionChanged is attached in Loaded, so it
            // does not fire the handler; the Loaded handler applies the row visibility itself.
            DpiLevelComboBox.SelectedIndex = _viewModel.DpiOnOff;



            // Passing true for handledEventsToo lets clicks that child controls already handled
            // still reach OnMouseDown.
            AddHandler(Mouse.MouseDownEvent, new MouseButtonEventHandler(OnMouseDown), true);
        }

        /// <summary>
        /// Forwards to the view model and returns the page so the call can be chained.
        /// </summary>
        public IPageView  Initialization()
        {
            _viewModel.Initialization(); 
            return this;
        }
        private void FunctionSettingPageView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once in WPF, so the handler is removed first to avoid
            // stacking subscriptions.
            DpiLevelComboBox.SelectionChanged -= DpiLevelComboBox_SelectionChanged;
            DpiLevelComboBox.SelectionChanged += DpiLevelComboBox_SelectionChanged;

            var value = DpiLevelComboBox.SelectedItem as ItemBase<int>;
            if (value != null)
            {
                foreach (var item in DpiSetter.Items)
                {
                    // The selected level's Value is compared with each row's Index: with Value 2,
                    // rows 0 and 1 are Visible and the rest are Hidden, which still reserves their
                    // layout space.
                    item.Visibility = item.Index < value.Value ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }
        private void DpiLevelComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var value = DpiLevelComboBox.SelectedItem as ItemBase<int>;
            if (value != null)
            {
                foreach (var item in DpiSetter.Items)
                {
                    item.Visibility = item.Index < value.Value ? Visibility.Visible : Visibility.Hidden;
                }
            }
        }
        /// <summary>
        /// Waits 120 ms on a thread-pool thread, then sets IsValueSaved to true only if no DPI item
        /// is unsaved; an empty DpiItems list also gives true.
        /// </summary>
        private void OnIsValueSavedChanged(object dataContext)
        {
            Task.Run( async () =>
            { 
             
 
                await Task.Delay( 120); 

                var isAllSaved = true; 
                foreach (var item in _viewModel.DpiItems)
                {
                    if (!item.IsValueSaved)
                    {
                        isAllSaved = false;
                        break;
                    }
                }
 
                _viewModel.IsValueSaved = isAllSaved;
            });
        }

        private  async void OnSelectItemChanged( DpiSettingItem newItem)
        {
            await _viewModel.Save();
        }



        private void MousePropertyGrid_OnClick(ClickEffectGrid sender)
        {
            // With shell execute, main.cpl opens the Windows mouse control panel.
            ProcessStartInfo start = new ProcessStartInfo("main.cpl")
            {
                UseShellExecute = true
            };
            using var pro = new Process
            {
                StartInfo = start
            };
            pro.Start();
        }
        private async void CustomSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Bound to PreviewMouseUp, since the track's repeat buttons mark the mouse-up handled.
            // The end of a thumb drag (the thumb holds the mouse) is saved by SliderDragCompleted.
            if (e.OriginalSource is Thumb) return;
            var slider = sender as CustomSlider; 
            // Only the slider named AimDpi saves just the aim value; every other slider saves the
            // whole settings set.
            if(slider != null && slider.Name == "AimDpi")
            {
                await _viewModel.SaveAimDpi();
                return;
            }
            await _viewModel.Save();
        }
        private async void CustomSlider_SliderDragCompleted(object sender, EventArgs e)
        {

            var slider = sender as CustomSlider;
            if (slider != null && slider.Name == "AimDpi")
            {
                await _viewModel.SaveAimDpi();
                return;
            }
            await _viewModel.Save();
        }

        private async void Save_OnClick(CustomButton sender)
        {
            await _viewModel.Save();
        }


        private void Cancel_OnClick(CustomButton sender)
        {
            // Restores the DPI setter's values without saving anything.
            DpiSetter.RollbackValue();
        }

        #region EnableEdit Functions
        private void Aim_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var  textBox = sender as TextBox;
            if(textBox != null)
            {
              
                // Comparing with the current AimDpi stops the SetCurrentValue writes below from
                // being processed again. For example, typing 30000 sets AimDpi to 26000 and the
                // text to "26000", so the repeated TextChanged finds equal text and returns.
                if (textBox.Text!=_viewModel.AimDpi.ToString())
                {
                    if(int.TryParse(textBox.Text, out var value))
                    {
                        if (value > 26000)
                        {
                            _viewModel.AimDpi = 26000;
                            textBox.SetCurrentValue(TextBox.TextProperty, _viewModel.AimDpi.ToString());
                        }
                        else
                        {
                            _viewModel.AimDpi = value;
                        }
                    
                    }
                    else
                    {
                        // Text that does not parse as an integer reverts to the last accepted
                        // value.
                        textBox.SetCurrentValue(TextBox.TextProperty, _viewModel.AimDpi.ToString());
                    }
                }
             
            }
            e.Handled = true;
        }

        private async void Aim_TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Saves only when the view model reports that the aim DPI changed.
            if(_viewModel.IsAimDpiChange)
            {
                await _viewModel.SaveAimDpi();
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (AimTextBox.IsFocused == true)
            {
                // A click on background elements while the text box has focus moves focus to the
                // AimDpi slider, so the text box's LostFocus save can run.
                if (e.OriginalSource is Grid || e.OriginalSource is TextBlock || e.OriginalSource is Canvas || e.OriginalSource is Image)
                {
                    AimDpi.Focus();
                }
            }
        }
        #endregion

    }
}

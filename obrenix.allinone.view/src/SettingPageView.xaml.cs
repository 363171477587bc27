/*
 * Runs the settings page. Four selectable headings act as a single-choice group, and buttons start
 * an app update, a firmware check or a factory reset. Initialization with the home view and a
 * container connects navigation to that container and keeps the home view for the back button. It
 * also shares the home view model's device collection, so both pages use the same collection. Long
 * work runs off the UI thread and reports back through the dispatcher.
 */
using obrenix.allinone.controls;
using obrenix.allinone.interfaces;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.View;
using obrenix.allinone.interfaces.ViewModel;
using obrenix.allinone.viewmodel;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;

namespace obrenix.allinone.view
{
    public partial class SettingPageView : Page, IPageView
    {
        public IViewModel ViewModel => _viewModel;
        SettingPageViewModel _viewModel;
        IHomePageView? _homePageView;
        List<SelectableText> _settingGroup;

        public SettingPageView()
        {
            InitializeComponent();
            _viewModel = Ioc.Default.GetRequiredService<SettingPageViewModel>();
            DataContext = _viewModel;

            // 初始化页面控件
            _settingGroup = [GeneralText, ResetText, PopupText, AboutText];
            GeneralText.IsSelected = true;

            Loaded += SettingPageView_Loaded;
        }

        private void SettingPageView_Loaded(object sender, RoutedEventArgs e)
        {
            // The heading is selected again on every load, so returning to the page always starts
            // on GeneralText.
            GeneralText.IsSelected = true;
            _viewModel.Refresh();
        }

        public IPageView Initialization()
        {
            _viewModel.Initialization();
            return this;
        }

        public IPageView Initialization(IHomePageView homePageView, IPageContainerViewModel container)
        {
            Initialization();
            _viewModel.NavigateToPage -= container.SetContainerPage;
            _viewModel.NavigateToPage += container.SetContainerPage;

            _homePageView = homePageView;
            // Devices are shared only when the home view's model is a HomePageViewModel; otherwise
            // the list is left as it was.
            if (_homePageView.ViewModel is HomePageViewModel homePageViewModel)
            {
                _viewModel.Devices = homePageViewModel.Devices;
                _viewModel.Refresh();
            }
            return this;
        }

        private void Back_OnClick(ClickEffectGrid sender)
        {
            _homePageView?.BackToHome();
        }

        private void SelectableText_OnSelected(ISelectableControl sender)
        {
            // Deselection events are ignored, and a selection clears every other member of the
            // group, so at most one heading stays selected.
            if (!sender.IsSelected) return;
            _settingGroup.ForEach(p =>
            {
                if (!sender.Equals(p))
                {
                    p.IsSelected = false;
                }
            });
        }

        private void AppUpdate_OnClick(CustomButton sender)
        {
            _viewModel.IsAppUpdating = true;
            Task.Run(async () =>
            {
                // The progress callback shows a one-decimal percentage after the localized word;
                // for example, 42.37 shows as 42.4%.
                await UpdateUtils.Instance.ApplyUpdateAsync(
                    (progress) =>
                    { Dispatcher.Invoke(() => { UpdateText.Text = $@"{resources.Languange.LanguangeManager.Instance.GetString("Downloading")} {progress:0.0}%"; }); },
                    (isSuccess,msg) =>
                    { Dispatcher.Invoke(() => { 
                            // If the message key has no translation, the text is left empty; on
                            // success the application shuts down.
                            UpdateText.Text = resources.Languange.LanguangeManager.Instance.GetString(msg)??"";
                            if (isSuccess)
                            {
                                Application.Current.Shutdown();
                            }
                        });
                    }
                );
                // This is reached once ApplyUpdateAsync completes and clears the updating flag; if
                // that call throws, the flag stays set.
                Dispatcher.Invoke(() => {
                    _viewModel.IsAppUpdating = false;
                });
            });
        }

        private void FwUpdate_OnClick(CustomButton sender)
        {
            if (sender.DataContext is not IDevice device) return;

            // Click handlers run on the UI thread, so this invoke runs at once and the flags are
            // set before the check starts.
            Dispatcher.Invoke(() => {
                device.IsFwUpdating = true;
                device.FwUpdateInfo = string.Empty;
            });

            Task.Run(() => {
                device.CheckFwNewUpdate(true);
            });
        }

        private void Reset_OnClick(CustomButton sender)
        {
            if (sender.DataContext is not IDevice device) return;
            // The reset is called directly on the UI thread, so the page waits until it returns.
            device.ResetToFactory();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // 使用系统浏览器打开超链接
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the event handled stops the page's own navigation host from also following
            // the link.
            e.Handled = true;
        }
    }
}

namespace obrenix.allinone.viewmodel
{
    /// <summary>
    /// The settings page: the home page's devices (reset, firmware) and the program update.
    /// </summary>
    public class SettingPageViewModel : HomePageViewModel
    {
        private bool _isAppUpdating;

        public bool IsAppUpdating
        {
            get => _isAppUpdating;
            set => SetProperty(ref _isAppUpdating, value);
        }
    }
}

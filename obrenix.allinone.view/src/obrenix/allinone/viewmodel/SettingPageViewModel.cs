namespace obrenix.allinone.viewmodel
{
    /// <summary>
    /// The settings page: the home page's devices (reset, firmware) and the program update.
    /// </summary>
    public class SettingPageViewModel : HomePageViewModel
    {
        private bool _isAppUpdating;
        private bool _isFwNewUpdate;

        public bool IsAppUpdating
        {
            get => _isAppUpdating;
            set => SetProperty(ref _isAppUpdating, value);
        }

        /// <summary>
        /// Some device has newer firmware; the page marks it.
        /// </summary>
        public bool IsFwNewUpdate
        {
            get => _isFwNewUpdate;
            set => SetProperty(ref _isFwNewUpdate, value);
        }
    }
}

using CommunityToolkit.Mvvm.ComponentModel;
using NLog;
using obrenix.allinone.interfaces.Devices;
using obrenix.allinone.interfaces.ViewModel;
using obrenix.allinone.model;
using obrenix.allinone.resources.Languange;

namespace obrenix.allinone.viewmodel
{
    /// <summary>
    /// Base of the page view models: settings, logging, texts and the language change hook.
    /// </summary>
    public abstract class ViewModelBase : ObservableObject, IViewModel
    {
        protected static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Loaded once per instance, when the view model is constructed.
        /// </summary>
        protected AppSettingData _settingData = AppSettingData.Load();

        protected ViewModelBase()
        {
            // Subscribes to the singleton's event. Until Dispose removes the handler, the manager
            // keeps this view model reachable.
            LanguangeManager.Instance.LanguageChangedNotiry += OnLanguageChangedNotifyHandler;
        }

        public bool IsShown { get; set; }

        public IDevice Device { get; set; }

        public virtual void Initialization()
        {
        }

        public virtual void Refresh()
        {
        }

        public virtual void SaveProfile()
        {
        }

        protected virtual void OnLanguageChangedNotifyHandler()
        {
        }

        /// <summary>
        /// Null where the key is missing from the string table.
        /// </summary>
        protected static string? GetString(string key)
        {
            return LanguangeManager.Instance.GetString(key);
        }

        public virtual void Dispose()
        {
            LanguangeManager.Instance.LanguageChangedNotiry -= OnLanguageChangedNotifyHandler;
        }
    }
}

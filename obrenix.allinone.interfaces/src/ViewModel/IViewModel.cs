/*
 * Disposable view model base with a shown flag, a bound device and a profile save operation.
 */
using obrenix.allinone.interfaces.Devices;
using System;

namespace obrenix.allinone.interfaces.ViewModel
{
    public interface IViewModel : IDisposable
    {
        bool IsShown { get; set; }
        IDevice Device { get; set; }

        void SaveProfile();
    }
}

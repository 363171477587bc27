/*
 * Base for the MOJO7 page view models: _device is Device cast to this device type, or null if it
 * is another type. Initialization hooks the data-loaded event to Refresh, which subclasses
 * override.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace obrenix.allinone.devices.MOJO7.ViewModel
{
    public abstract class MOJO7ViewModelBase : viewmodel.ViewModelBase
    {
        protected Device _device { get => Device as Device; }
        protected MOJO7ViewModelBase() { }
        public override void Initialization()
        {
            if (Device != null)
            {
                Device.OnDataLoaded += (p) => {
                    Refresh();
                };
            }
        }
        public override void Refresh()
        {
        }
    }
}

/*
 * Connects the shared app-link logic of AppLinkServiceBase to one Device: the three overrides hand
 * profile listing, current-profile lookup and profile switching straight to that device.
 */
using obrenix.allinone.interfaces.Model;
using System.Collections.Generic;

namespace obrenix.allinone.devices.MOJO7.Service
{
    public class AppLinkService : AppLinkServiceBase
    {
        private readonly Device _device;

        public AppLinkService(Device device) : base(device)
        {
            _device = device;
        }

        protected override IEnumerable<IProfileModelItem> GetOnBoardProfiles() => _device.GetOnBoardProfiles();

        /// <summary>
        /// The nullable return type lets the device report that it has no current profile.
        /// </summary>
        protected override IProfileModelItem? GetCurrentProfile() => _device.GetCurrentProfile();


        protected override void ApplyProfile(IProfileModelItem profile) => _device.SwitchToProfile(profile);
    }
}

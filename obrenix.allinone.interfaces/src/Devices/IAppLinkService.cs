using System;

namespace obrenix.allinone.interfaces.Devices
{
    /// <summary>
    /// Abstraction interface for AppLink Service.
    /// </summary>
    public interface IAppLinkService : IDisposable
    {
        /// <summary>
        /// Gets whether the service has been initialized.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Gets whether the service is currently running.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Initializes the service.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Starts the service.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the service.
        /// </summary>
        void Stop();
    }
}

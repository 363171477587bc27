/*
 * Registers the MOJO7 services into the given collection and returns it for chaining.
 */
using Microsoft.Extensions.DependencyInjection;

namespace obrenix.allinone.devices
{
    public static class DevicesServiceCollection
    {
        public static IServiceCollection AddDevices(this IServiceCollection services)
        {
            MOJO7.ServiceCollection.AddMOJO7(services);
            return services;
        }
    }
}

/*
 * Holds a profile's HZ rate, which defaults to HZ_1000. SetValue copies it from a driver RATE
 * struct, and ToStruct copies it into a new one.
 */
using obrenix.allinone.devices.MOJO7.Api;
namespace obrenix.allinone.devices.MOJO7.Model
{
    public class RateModel
    {
        public DriverApi.RATE_ENUM HZ { get; set; } = DriverApi.RATE_ENUM.HZ_1000;


        public void SetValue(DriverApi.RATE data)
        {
            this.HZ = data.HZ;
        }

        /// <summary>
        /// The struct's ProfileId is the argument plus one and wraps within byte: 0 gives 1, and
        /// 255 gives 0.
        /// </summary>
        public DriverApi.RATE ToStruct(byte profileId)
        {
            return new DriverApi.RATE()
            {
                ProfileId = (byte)(profileId + 1),
                HZ = HZ,
            };
        }

        public void ToDefault()
        {
            HZ = DriverApi.RATE_ENUM.HZ_1000;
        }
    }
}

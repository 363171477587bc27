/*
 * Holds one profile's lighting settings and converts them to and from the driver's LIGHT
 * structure. SetValue reads a structure from the driver, ToStruct builds one for a zero-based
 * profile index, and ToDefault restores the values the property initializers set.
 */
using obrenix.allinone.devices.MOJO7.Api;
using static obrenix.allinone.devices.MOJO7.Api.DriverApi;
using System.Windows.Media;

namespace obrenix.allinone.devices.MOJO7.Model
{
    public class LightModel
    {
        public byte LightMode { get; set; } = 4;
        public byte BreathSpeed { get; set; } = 5;
        public byte LightBrightness { get; set; } = 8;
        public Color FixedColor { get; set; } = Color.FromRgb(255, 0, 0);
        public byte SleepTime { get; set; } = 1;
        public void SetValue(DriverApi.LIGHT data)
        {
            // Only the low four bits are kept, so 0x24 becomes 4, and ToStruct writes back just
            // those bits.
            LightMode = (byte)(data.LightMode & 0xF);
            BreathSpeed = data.BreathingSpeed;
            LightBrightness = data.LightBrightness;

            // FixedColor must hold at least three bytes, read in red, green and blue order.
            FixedColor = Color.FromRgb(data.FixedColor[0], data.FixedColor[1], data.FixedColor[2]);
            SleepTime = data.SleepTime;
        }

        public DriverApi.LIGHT ToStruct(byte profileId)
        {
            DriverApi.LIGHT light = new()
            {
                ProfileId = (byte)(profileId + 1),
                LightMode = LightMode,
                BreathingSpeed = BreathSpeed,
                LightBrightness = LightBrightness,
                FixedColor = new byte[] { FixedColor.R, FixedColor.G, FixedColor.B },
                SleepTime = SleepTime,
                Reserve = 0
            };
            return light;
        }

        public void ToDefault()
        {
            LightMode = 4;
            BreathSpeed = 5;
            LightBrightness = 8;
            FixedColor = Color.FromRgb(255, 0, 0);
            SleepTime = 1;
        }
    }
}

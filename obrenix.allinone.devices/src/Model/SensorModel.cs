/*
 * Mirrors the driver's SENSOR struct as a model that can be serialized. SetValue copies a struct
 * in, ToStruct builds a new struct for a given profile id, and ToDefault fills fixed starting
 * values. The two DPI fields are byte arrays in the struct and 64-bit integers here.
 */
using obrenix.allinone.devices.MOJO7.Api;
using System.Buffers.Binary;
using System.Runtime.InteropServices;

namespace obrenix.allinone.devices.MOJO7.Model
{
    public class SensorModel
    {
        public byte Lift { get; set; }

        public byte AngleSnap { get; set; }

        public byte DpiOnOff { get; set; }
        public byte CenterOffset { get; set; }
        public ulong DpiX { get; set; }
        public ulong DpiY { get; set; }

        public byte CurrentDpiLevel { get; set; }

        public List<byte> DpiColor { get; set; }

        public byte DpiIndicationType { get; set; }

        public byte IsSplitXY { get; set; }

        public void SetValue(DriverApi.SENSOR data)
        {
            Lift = data.Lift;
            AngleSnap = data.AngleSnap;
            DpiOnOff = data.DpiFlag;
            CenterOffset = data.CenterOffset;
            // Reads the first eight bytes of each array as little-endian. An array shorter than
            // eight bytes throws ArgumentOutOfRangeException.
            DpiX = BinaryPrimitives.ReadUInt64LittleEndian(data.DpiX);
            DpiY = BinaryPrimitives.ReadUInt64LittleEndian(data.DpiY);
            CurrentDpiLevel = data.CurrentDpiLevel;
            // The List constructor copies the array, so later edits to DpiColor leave the struct's
            // array untouched.
            DpiColor = new(data.DpiLevelIndication);
            DpiIndicationType = data.DpiIndicationType;
        }

        /// <summary>
        /// The struct's ProfileId is the argument plus one, so 0 becomes 1. DpiColor must be
        /// non-null here because ToArray is called on it.
        /// </summary>
        public DriverApi.SENSOR ToStruct(byte profileId)
        {
            return new DriverApi.SENSOR()
            {
                ProfileId = (byte)(profileId + 1),
                Lift = Lift,
                AngleSnap = AngleSnap,
                DpiFlag = DpiOnOff,
                CenterOffset = CenterOffset,
                DpiX = BitConverter.GetBytes((ulong)DpiX),
                DpiY = BitConverter.GetBytes((ulong)DpiY),
                CurrentDpiLevel = CurrentDpiLevel,
                DpiLevelIndication = DpiColor.ToArray(),
                DpiIndicationType = DpiIndicationType
            };
        }

        public void ToDefault()
        {
            Lift = 0;
            AngleSnap = 0b00010001;
            DpiOnOff = 0b00001111;
            CenterOffset = 0b00000010;
            DpiX = 0b00100000_00010000_00001000_00000100;
            DpiY = 0b00100000_00010000_00001000_00000100;
            CurrentDpiLevel = 1;
            // SetCount sizes the list to 24 zeroed entries so that the span from AsSpan can be
            // written index by index. That span stays valid only while the list's count and
            // capacity are unchanged.
            var count = 3 * 8;
            List<byte> dpiColor = new List<byte>(count);
            CollectionsMarshal.SetCount(dpiColor, count);
            var span = CollectionsMarshal.AsSpan(dpiColor);
            //测试用默认值
            span[0] = 0xff;
            span[1] = 0x00;
            span[2] = 0x00;
            span[3] = 0x00;
            span[4] = 0x80;
            span[5] = 0x00;
            span[6] = 0x00;
            span[7] = 0x00;
            span[8] = 0xff;
            span[9] = 0xff;
            span[10] = 0xff;
            span[11] = 0xff;
            span[12] = 0xff;
            span[13] = 0xff;
            span[14] = 0x00;
            span[15] = 0xff;
            span[16] = 0xc0;
            span[17] = 0xcb;
            span[18] = 0x80;
            span[19] = 0x00;
            span[20] = 0x80;
            span[21] = 0xff;
            span[22] = 0xa5;
            span[23] = 0x00;

            // The filled list replaces any earlier DpiColor instead of editing it in place, so a
            // list obtained before this call keeps its old bytes.
            DpiColor = dpiColor;
            DpiIndicationType = 1;
        }
    }
}

using obrenix.allinone.common.Enum;
using obrenix.allinone.devices.MOJO7.Api;
using obrenix.allinone.devices.MOJO7.Common;
using obrenix.allinone.devices.MOJO7.Model;
using obrenix.allinone.model;
using System.Runtime.InteropServices;
using System.Text.Json;
using Xunit;

namespace obrenix.allinone.Tests
{
    public class DeviceModelTests
    {
        private static byte[] Bytes<T>(T value) where T : struct
        {
            var size = Marshal.SizeOf<T>();
            var ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(value, ptr, false);
                var bytes = new byte[size];
                Marshal.Copy(ptr, bytes, 0, size);
                return bytes;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        [Fact]
        public void KeyAssignment_WithAMacroButton_GoesToTheKeysBytesAndBack()
        {
            var keys = new KeysModel();
            keys.LeftClick = new ButtonModel { ButtonFunction = DriverApi.BUTTON_FUNCTION_TABLE.AssignMacro, KeyIndex = 3 };

            var data = keys.ToStruct(0);
            var bytes = Bytes(data);

            Assert.Equal(91, bytes.Length);
            Assert.Equal(1, bytes[0]);
            Assert.Equal(new byte[] { 18, 0, 3 }, bytes[1..4]);
            // ShortutKey1 stands in slot 10: Shortcut with key 34.
            Assert.Equal(new byte[] { 17, 0, 34 }, bytes[31..34]);

            var read = new KeysModel();
            var pinned = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            read.SetValue(Marshal.PtrToStructure<DriverApi.KEYS>(pinned.AddrOfPinnedObject()));
            pinned.Free();
            Assert.Equal(DriverApi.BUTTON_FUNCTION_TABLE.AssignMacro, read.LeftClick.ButtonFunction);
            Assert.Equal(3, read.LeftClick.KeyIndex);

            // A typed key and the Shortcut assignment must carry the same function byte to match.
            Assert.Equal((byte)DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, (byte)KeyFunction.KeyBoardKey);
            Assert.Equal((byte)DriverApi.BUTTON_FUNCTION_TABLE.AssignShortcut, (byte)AssignmentFunction.Shortcut);
        }

        [Fact]
        public void DpiSettings_GoToTheSensorBytesAndBack()
        {
            var sensor = new SensorModel();
            sensor.ToDefault();
            sensor.CurrentDpiLevel = 3;

            var data = sensor.ToStruct(2);
            var bytes = Bytes(data);

            Assert.Equal(48, bytes.Length);
            Assert.Equal(3, bytes[0]);
            Assert.Equal(new byte[] { 4, 8, 16, 32, 0, 0, 0, 0 }, bytes[6..14]);
            Assert.Equal(3, bytes[22]);

            var read = new SensorModel();
            read.SetValue(data);
            Assert.Equal(sensor.DpiX, read.DpiX);
            Assert.Equal(sensor.DpiColor, read.DpiColor);
        }

        [Fact]
        public void PollingRate_IsSentAsItsOrdinal()
        {
            var bytes = Bytes(new RateModel { HZ = DriverApi.RATE_ENUM.HZ_500 }.ToStruct(4));
            Assert.Equal(new byte[] { 5, 2 }, bytes);
        }

        [Fact]
        public void MacroLongerThanOneRecord_IsSplitAndLinked()
        {
            var actions = new List<MacroAction>
            {
                new(0, MacroActionType.Delay, "300ms") { Key = HidKey.key_50M, Delay = 300 },
                new(0, MacroActionType.Keyboard, "A") { Key = HidKey.key_a, ActType = MacroKeyActType.Release, Delay = 5 },
            };
            for (int i = 0; i < 58; i++)
            {
                actions.Add(new(0, MacroActionType.Keyboard, "B") { Key = HidKey.key_b, Delay = 1 });
            }
            var item = new MacroAssignmentItem(0, "Macro 1", "Macro 1")
            {
                MacroItem = new MacroItem(0, actions, "Macro 1") { ListIndex = [7, 8] },
                LoopType = LoopType.LoopToRelease,
                LoopCount = 2,
            };

            var records = new MacroModel(item).ToStruct();

            Assert.Equal(2, records.Count);
            Assert.All(records, r => Assert.Equal(127, Bytes(r).Length));
            Assert.Equal(7, records[0].Index);
            Assert.Equal(DriverApi.MACRO_CODE_TYPE.LOOP_TO_RELEASE, records[0].MacroCodeType);
            Assert.Equal(50, records[0].KeyMacroNumber);
            Assert.Equal(6, records[0].KeyInfo[0].AttributeCode);
            Assert.Equal(0x85, records[0].KeyInfo[1].AttributeCode);
            Assert.Equal((0xFE, 8), (records[0].KeyInfo[49].KeyCode, records[0].KeyInfo[49].AttributeCode));
            Assert.Equal(8, records[1].Index);
            Assert.Equal(11, records[1].KeyMacroNumber);
        }

        [Fact]
        public void MacroFile_IsSavedAndLoadedBack()
        {
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Macro 1.macro");
            var macro = new MacroItem(0, [new(0, MacroActionType.Keyboard, "A") { Key = HidKey.key_a, Delay = 3 }], "Macro 1");
            // Save rewrites a file that exists, as the macro page creates it first.
            Assert.False(macro.Save());
            File.WriteAllText(path, JsonSerializer.Serialize(macro));
            macro.Path = path;

            macro.LoopCount = 4;

            var loaded = JsonSerializer.Deserialize<MacroItem>(File.ReadAllText(path))!;
            Assert.Equal(4, loaded.LoopCount);
            Assert.Equal("Macro 1", loaded.Text);
            Assert.Equal(HidKey.key_a, Assert.Single(loaded.Value).Key);
            Assert.Equal(3, loaded.Value[0].Delay);

            // A macro read from a file with no step list can't be written; the saved file stays.
            var noSteps = JsonSerializer.Deserialize<MacroItem>("{\"Text\":\"Macro 1\"}")!;
            noSteps.Path = path;
            noSteps.LoopCount = 5;
            Assert.Equal(4, JsonSerializer.Deserialize<MacroItem>(File.ReadAllText(path))!.LoopCount);
        }
    }
}

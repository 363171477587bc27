/*
 * Splits one macro's event list into driver MACRO records of at most 49 events each, linking each
 * full record to the next one. ToStruct walks the events in order and packs each into a key code
 * and one attribute byte. When a record fills or the list ends, it copies in the name, loop
 * settings and record index, adds a link entry when more events follow, and pads the entries to
 * 50. Record indices come from macro.ListIndex by position, with 0 where that list is null or too
 * short. An empty list is returned when MacroItem.MacroItem is null or has no events.
 */
using obrenix.allinone.common.Enum;
using obrenix.allinone.devices.MOJO7.Api;
using obrenix.allinone.model;
using System.Collections.Generic;
using System.Text;

namespace obrenix.allinone.devices.MOJO7.Model
{
    /// <summary>
    /// 宏模型
    /// </summary>
    public class MacroModel
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="item">宏项目</param>
        public MacroModel(MacroAssignmentItem item)
        {
            MacroItem = item;
        }

        /// <summary>
        /// 宏项目
        /// </summary>
        public MacroAssignmentItem MacroItem { get; set; }

        /// <summary>
        /// 转换为结构体
        /// </summary>
        /// <returns>宏结构体列表</returns>
        public List<DriverApi.MACRO> ToStruct()
        {
            List<DriverApi.MACRO> items = [];
            // Counts records emitted so far and selects which ListIndex entry names the current
            // record and the next one.
            var listindex = 0;
            var loop = 0;
            var macro = MacroItem.MacroItem;
            if (macro is not null)
            {
                List<DriverApi.MACRO_KEY_INFO> keyInfos = [];
                for (; loop < macro.Value.Count; loop++)
                {
                    if (keyInfos is not null)
                    {
                        var item = macro.Value[loop];
                        byte keyinfo = 0;
                        switch (item.Key)
                        {
                            // For delay-unit keys, the attribute is the delay divided by the unit
                            // with integer division, so 130 ms under key_50M gives 2.
                            case HidKey.key_25M:
                                keyinfo = (byte)(item.Delay / 25);
                                break;
                            case HidKey.key_50M:
                                keyinfo = (byte)(item.Delay / 50);
                                break;
                            case HidKey.key_100M:
                                keyinfo = (byte)(item.Delay / 100);
                                break;
                            default:
                                // Other keys put ActType in the top bit and the delay's low seven
                                // bits below it. ActType 1 with delay 10 gives 128 | 10 = 138, and
                                // a delay of 130 keeps only 2.
                                keyinfo = (byte)(((int)item.ActType << 7 | (item.Delay & 0x7F)));
                                break;
                        }
                        keyInfos.Add(new() { KeyCode = (byte)item.Key, AttributeCode = keyinfo });
                        // A record closes at 49 events, leaving room for the link entry, or at the
                        // last event. With 100 events this gives records of 49, 49 and 2 events,
                        // and the first two also get a link entry.
                        if (keyInfos.Count >= 49 || loop == macro.Value.Count - 1)
                        {
                            var nameBytes = Encoding.UTF8.GetBytes(MacroItem.Text);
                            var macros = new DriverApi.MACRO()
                            {
                                Index = (byte)(macro.ListIndex == null || macro.ListIndex.Count <= listindex ? 0 : macro.ListIndex[listindex]),
                                MacroCodeType = (DriverApi.MACRO_CODE_TYPE)MacroItem.LoopType,
                                MacroExecBehavior = MacroItem.LoopCount,
                                KeyMacroNumber = 0,
                                Reserve = new byte[3],
                                MacroName = new byte[20]
                            };

                            // Copies at most 20 bytes of the UTF-8 name, and the rest of MacroName
                            // stays zero.
                            System.Array.Copy(nameBytes, 0, macros.MacroName, 0, nameBytes.Length > 20 ? 20 : nameBytes.Length);

                            // Only records followed by more events get the 0xFE entry, whose
                            // attribute is the next record's index; the last record has none.
                            if (loop < macro.Value.Count - 1)
                            {
                                var nindex = (byte)(macro.ListIndex == null || macro.ListIndex.Count <= listindex + 1 ? 0 : macro.ListIndex[listindex + 1]);
                                keyInfos.Add(new() { KeyCode = 0xFE, AttributeCode = nindex });
                            }

                            // Counts the real entries, including any link, before padding: 50 for
                            // a full linked record, or 2 for a final record of two events.
                            macros.KeyMacroNumber = (byte)keyInfos.Count;
                            while (keyInfos.Count < 50)
                            {
                                keyInfos.Add(new() { KeyCode = 0, AttributeCode = 0 });
                            }
                            // The spread copies the entries into a new array, so the list can be
                            // replaced for the next record without touching this one.
                            macros.KeyInfo = [.. keyInfos];
                            items.Add(macros);
                            if (loop < macro.Value.Count - 1)
                            {
                                keyInfos = [];
                            }
                            listindex++;
                        }
                    }
                }
            }

            return items;
        }

    }
}

/*
 * An entry whose value is an ActionInsertEvent, shown with an index and text.
 */
using obrenix.allinone.common.Enum;

namespace obrenix.allinone.model
{
    public class MacroInsertEvenyItem : ItemBase<ActionInsertEvent>
    {
        public MacroInsertEvenyItem(int index, ActionInsertEvent value, string text) : base(index, value, text)
        {
        }
    }
}

/*
 * A folder entry whose value is a list of macros.
 */
namespace obrenix.allinone.model
{
    public class MacroFolderItem : ItemBase<List<MacroItem>>
    {
        public MacroFolderItem(int index, List<MacroItem> value, string text) : base(index, value, text)
        {
        }
    }
}

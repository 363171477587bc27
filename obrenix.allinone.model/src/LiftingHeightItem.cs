/*
 * A selectable entry whose value is an integer height.
 */
namespace obrenix.allinone.model
{
    public class LiftingHeightItem : SelectableItem<int>
    {
        public LiftingHeightItem(int index, int value, string text) : base(index, value, text)
        {
        }
    }
}

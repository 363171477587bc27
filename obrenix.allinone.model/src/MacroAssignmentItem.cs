/*
 * An assignment entry linked to a MacroItem that copies the macro's text and loop settings when
 * the macro reports a change. Subscribing the handler happens outside this class; Dispose removes
 * it from the linked macro.
 */
using obrenix.allinone.common.Enum;
using System.ComponentModel;

namespace obrenix.allinone.model
{
    public class MacroAssignmentItem : AssignmentItem, IDisposable
    {
        public MacroAssignmentItem(int index, string name, string text) : base(index, name, text)
        {
        }

        public MacroItem? MacroItem { get; set; }
        public LoopType LoopType { get; set; }

        public byte LoopCount { get; set; }

        /// <summary>
        /// Ignores senders that are not MacroItem. It matches names taken from this class's own
        /// members, which line up with MacroItem's properties of the same names.
        /// </summary>
        public void PropertyChangedHandle(object? sender, PropertyChangedEventArgs e)
        {
            var macroItem = sender as MacroItem;
            if (macroItem != null)
            {
                if (e.PropertyName == nameof(Text))
                {
                    // Text notifies through the base class, while LoopType and LoopCount are plain
                    // auto-properties that raise nothing.
                    Text = macroItem.Text;
                }

                if (e.PropertyName == nameof(LoopType))
                {
                    LoopType = macroItem.LoopType;

                }

                if (e.PropertyName == nameof(LoopCount))
                {
                    LoopCount = macroItem.LoopCount;
                }
            }
        }

        /// <summary>
        /// Unsubscribes from whatever MacroItem currently holds, so it must still point at the
        /// macro the handler was added to.
        /// </summary>
        public void Dispose()
        {
            if (this.MacroItem != null)
            {
                this.MacroItem.PropertyChanged -= PropertyChangedHandle;
            }

            MacroItem = null;
        }
    }
}

/*
 * Declares collection-holding contracts, a generic selectable list and a list of AssignmentItem
 * entries, each exposing a settable ObservableCollection.
 */
using obrenix.allinone.model;
using System.Collections.ObjectModel;

namespace obrenix.allinone.interfaces.Controls
{
    public interface ISelectableControlList<T>
    {
        ObservableCollection<T> Items { get; set; }
    }

    public interface IKeyAssignFunctionList
    {
        ObservableCollection<AssignmentItem> Items { get; set; }
    }
}

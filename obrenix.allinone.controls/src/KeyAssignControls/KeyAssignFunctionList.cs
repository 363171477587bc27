namespace obrenix.allinone.controls.KeyAssignControls
{
    /// <summary>
    /// A list of function assignments; it looks and works as the mouse function list.
    /// </summary>
    public class KeyAssignFunctionList : KeyAssignMouseList
    {
    }
}

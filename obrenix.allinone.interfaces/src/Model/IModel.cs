namespace obrenix.allinone.interfaces.Model
{
    /// <summary>
    /// Model item interface.
    /// </summary>
    /// <typeparam name="T">Value type</typeparam>
    public interface IModel<T>
    {
        /// <summary>
        /// Index
        /// </summary>
        int Index { get; set; }
        /// <summary>
        /// Value
        /// </summary>
        T Value { get; set; }
        /// <summary>
        /// Text display for user.
        /// </summary>
        string Text { get; set; }
    }
}

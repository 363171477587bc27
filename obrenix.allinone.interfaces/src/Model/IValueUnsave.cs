namespace obrenix.allinone.interfaces.Model
{
    /// <summary>
    /// Value unsave interface.
    /// Indicates whether the value needs to be saved.
    /// </summary>
    public interface IValueUnsave
    {
        /// <summary>
        /// The interface only carries the flag; clearing it after a save is left to implementers.
        /// </summary>
        bool IsValueUnsave { get; set; }
    }
}

/*
 * Holds a notification's title and content, both empty strings by default.
 */
namespace obrenix.allinone.model
{
    public class NotifyData
    {

        #region constructors

        public NotifyData() { }

        #endregion constructors

        #region properties

        public string Title { get; set; } = string.Empty;
        public string Content { get; set; } = string.Empty;

        #endregion properties

    }
}

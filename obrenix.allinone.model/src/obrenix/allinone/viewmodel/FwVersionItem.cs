/*
 * A firmware version record holding five string properties, all defaulting to empty, with no
 * behaviour of its own.
 */
namespace obrenix.allinone.viewmodel
{
    public class FwVersionItem
    {

        #region constructors

        public FwVersionItem() { }

        #endregion constructors

        #region properties

        public string Version { get; set; } = string.Empty;
        public string Exec { get; set; } = string.Empty;
        public string Bin { get; set; } = string.Empty;
        public string Sha256 { get; set; } = string.Empty;
        public string Url { get; set; } = string.Empty;
        #endregion properties

    }
}

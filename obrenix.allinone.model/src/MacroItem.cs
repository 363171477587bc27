/*
 * A macro whose value is its list of actions and whose loop settings save themselves to the JSON
 * file at Path whenever they change. Save rewrites that file only when it already exists, going
 * through a temporary file, and reports success as a bool. The whole object is serialized,
 * including the action list and the computed page count.
 */
using obrenix.allinone.common.Enum;
using NLog;
using System.Text;
using System.Text.Json;

namespace obrenix.allinone.model
{
    public class MacroItem : ItemBase<List<MacroAction>>
    {

        #region fields

        /// <summary>
        /// Per instance. As a field rather than a property, it is not written by the JSON
        /// serializer.
        /// </summary>
        protected Logger _logger = LogManager.GetCurrentClassLogger();

        LoopType _loopType;
        /// <summary>
        /// Starts at 1, while the loop type starts at its enum's zero value.
        /// </summary>
        byte _loopCount = 1;

        #endregion fields

        #region constructors

        public MacroItem(int index, List<MacroAction> value, string text) : base(index, value, text)
        {
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// While Path is empty, File.Exists is false, so Save writes nothing and returns false.
        /// </summary>
        public string Path { get; set; } = string.Empty;

        public LoopType LoopType
        {
            get
            {
                return _loopType;
            }
            set
            {
                // Only a real change triggers a save, so setting the same loop type does no file
                // I/O.
                if (SetProperty(ref _loopType, value))
                {
                    Save();
                }
            }
        }

        public byte LoopCount
        {
            get
            {
                return _loopCount;
            }
            set
            {
                if (SetProperty(ref _loopCount, value))
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Number of 49-action pages, rounded up: 0 actions give 0, 49 give 1 and 50 give 2.
        /// </summary>
        public int IndexCount { get { return (int)Math.Ceiling(Value.Count / 49.0); } }

        /// <summary>
        /// Not initialized, so it is null until assigned.
        /// </summary>
        public List<int> ListIndex { get; set; }

        #endregion properties

        #region methods

        public bool Save()
        {
            // A missing file is not created; the method returns false instead.
            if (File.Exists(Path))
            {
                try
                {
                    // The new content is written in full beside the file, which is then deleted and
                    // replaced by it, so a failed write keeps the saved macro. Any error is logged
                    // and gives false.
                    var json = JsonSerializer.Serialize(this, new JsonSerializerOptions()
                    {
                        WriteIndented = true
                    });
                    File.WriteAllBytes(Path + ".tmp", Encoding.UTF8.GetBytes(json));
                    File.Delete(Path);
                    File.Move(Path + ".tmp", Path);
                    return true;
                }
                catch (UnauthorizedAccessException ex)
                {
                    _logger.Error("权限不足: " + ex.Message);
                }
                catch (IOException ex)
                {
                    _logger.Error("文件被占用: " + ex.Message);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex);
                }
            }

            return false;
        }

        #endregion methods

    }
}

/*
 * Keeps one device profile's settings (sensor, light, key layouts, rate, linked program) and
 * stores them as an indented JSON file under Profile/ModelName in the application's base folder.
 * The file is named from ProfileSn, which defaults to the creation time down to the millisecond,
 * plus an OnBoard or Local suffix. New builds a profile with every sub-model filled in, and
 * SaveToFile, Delete and Load all derive the same folder and suffix, so ProfileSn, IsOnBoard and
 * ModelName decide which file each one touches. Load creates the folder when it is missing, and
 * the parameterless SaveToFile writes nothing until that folder exists. Every file operation logs
 * its exceptions instead of throwing, so callers see failure only as an empty list or null.
 */
using obrenix.allinone.devices.MOJO7.Api;
using obrenix.allinone.interfaces.Model;
using obrenix.allinone.viewmodel;
using LayoutType = obrenix.allinone.common.Enum.LayoutType;
using FnType = obrenix.allinone.common.Enum.FnType;
using System.Buffers.Binary;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.InteropServices;
using NLog;

namespace obrenix.allinone.devices.MOJO7.Model
{
    public class ProfileModel : IProfileModel
    {
        /// <summary>
        /// New sets this from its index argument, and AgeComparer orders profiles by it.
        /// </summary>
        public byte ProfileId { get; set; } = 0;

        /// <summary>
        /// 配置文件的唯一标志
        /// </summary>
        public string ProfileSn { get; set; } = DateTime.Now.ToString("yyyyMMddHHmmssfff");

        public string ProfileName { get; set; } = "Profile";


        /// <summary>
        /// Chooses the file suffix, so changing it after a save makes SaveToFile and Delete target
        /// a different file from the one already written.
        /// </summary>
        public bool IsOnBoard { get; set; } = false;

        public bool IsLinked { get; set; } = false;

        public bool IsRenamed { get; set; } = false;

        /// <summary>
        /// Names the subfolder under Profile. Load takes its folder name as a parameter instead, so
        /// a profile is found only when that argument matches the ModelName it was saved with.
        /// </summary>
        public string ModelName { get; set; } = "MOJO7";

        private IProgramInfo _linkedProgramInfo;

        /// <summary>
        /// System.Text.Json cannot create an instance of an interface type on its own, so this
        /// converter reads and writes the linked program.
        /// </summary>
        [JsonConverter(typeof(ProgramInfo.ProgramInfoJsonConverter))]
        public IProgramInfo LinkedProgramInfo
        {
            get
            {
                return _linkedProgramInfo;
            }
            set
            {
                _linkedProgramInfo = value;
            }
        }

        private int _aimDpi = 350;
        public int AimDpi
        {
            get
            {
                return _aimDpi;
            }
            set
            {
                _aimDpi = value;
            }
        }

        public SensorModel Sensor { get; set; }

        public LightModel Light { get; set; }

        /// <summary>
        /// GetMacroButton indexes LayoutType.Normal and LayoutType.Fn directly, so a non-null
        /// dictionary missing either key throws KeyNotFoundException there.
        /// </summary>
        public Dictionary<LayoutType, KeysModel> Keys { get; set; }

        public RateModel Rate { get; set; }

        public FnType FnType { get; set; }

        /// <summary>
        /// Collects macro-assigned buttons from the Normal layout and then the Fn layout, keeping
        /// one button per KeyIndex. Normal is scanned first, so an index that is a macro in both
        /// layouts yields the Normal button. For example, macros at index 3 in both layouts and at
        /// index 5 only in Fn give two buttons: Normal's 3 and Fn's 5. The list is empty when Keys
        /// is null.
        /// </summary>
        public List<ButtonModel> GetMacroButton()
        {
            List<ButtonModel> _list = new List<ButtonModel>();
            if (Keys != null)
            {
                foreach (var item in Keys[LayoutType.Normal].GetButtons())
                {
                    if (item != null)
                    {
                        if (item.ButtonFunction == MOJO7.Api.DriverApi.BUTTON_FUNCTION_TABLE.AssignMacro)
                        {
                            if (!_list.Exists(p => p.KeyIndex == item.KeyIndex))
                                _list.Add(item);
                        }
                    }
                }

                foreach (var item in Keys[LayoutType.Fn].GetButtons())
                {
                    if (item != null)
                    {
                        if (item.ButtonFunction == MOJO7.Api.DriverApi.BUTTON_FUNCTION_TABLE.AssignMacro)
                        {
                            if (!_list.Exists(p=>p.KeyIndex==item.KeyIndex))
                                _list.Add(item);
                        }
                    }
                }
            }

            return _list;
        }

        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 保存到本地
        /// </summary>
        public void SaveToFile()
        {
            try
            {
                // Uses the same name formula as Delete and the Load filter. For example, ProfileSn
                // X with IsOnBoard false gives X_Local.profile.
                string fileName = $"{ProfileSn}_{(IsOnBoard ? "OnBoard" : "Local")}";
                var path = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Profile", ModelName);
                // If the folder is missing, nothing is written and nothing is logged; Load is what
                // creates the folder.
                if(Directory.Exists(path))
                {
                    var filePath = Path.Combine(path, $"{fileName}.profile");
                    // The file is deleted first because FileMode.OpenOrCreate does not truncate.
                    // Writing a shorter JSON over a longer existing file would leave trailing
                    // bytes that break later parsing.
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }

                    using (var fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                    {
                        try
                        {
                            var options = new JsonSerializerOptions() { WriteIndented = true };
                            // Serializes every public property of this instance, including Keys
                            // with its LayoutType enum keys, and encodes the text as UTF-8.
                            var json = System.Text.Encoding.UTF8.GetBytes(JsonSerializer.Serialize(this, options));
                            fs.Write(json, 0, json.Length);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex);
                        }
                        finally
                        {
                            fs.Close();
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException uaeEx)
            {
                _logger.Error("权限不足: " + uaeEx.Message);
            }
            catch (IOException ioEx)
            {
                _logger.Error("文件被占用: " + ioEx.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Writes to a path the caller chooses, using the same delete-then-write steps but without
        /// checking the folder. A missing folder raises DirectoryNotFoundException, which derives
        /// from IOException, so it is logged under the file-in-use message.
        /// </summary>
        public void SaveToFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                using (var fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite))
                {
                    try
                    {
                        var options = new JsonSerializerOptions() { WriteIndented = true };
                        var json = System.Text.Encoding.UTF8.GetBytes(JsonSerializer.Serialize(this, options));
                        fs.Write(json, 0, json.Length);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
            }
            catch (UnauthorizedAccessException uaeEx)
            {
                _logger.Error("权限不足: " + uaeEx.Message);
            }
            catch (IOException ioEx)
            {
                _logger.Error("文件被占用: " + ioEx.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Must build the path exactly as the parameterless SaveToFile does, or it removes nothing.
        /// A missing file is not treated as an error.
        /// </summary>
        public void Delete()
        {
            try
            {
                string fileName = $"{ProfileSn}_{(IsOnBoard ? "OnBoard" : "Local")}";
                var path = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Profile", ModelName), $"{fileName}.profile");

                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (UnauthorizedAccessException uaeEx)
            {
                _logger.Error("权限不足: " + uaeEx.Message);
            }
            catch (IOException ioEx)
            {
                _logger.Error("文件被占用: " + ioEx.Message);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        /// <summary>
        /// Sets the backing field, marks the profile linked and saves at once through the
        /// parameterless SaveToFile. The link therefore reaches disk only if the profile folder
        /// already exists.
        /// </summary>
        public void LinkToProgram(IProgramInfo app)
        {
            _linkedProgramInfo = app;

            IsLinked = true;
            SaveToFile();
        }

        /// <summary>
        /// Creates a profile with fresh sub-models, the sensor at its defaults. Keys gets both
        /// layouts, which GetMacroButton requires. FnType keeps its default value.
        /// </summary>
        public static ProfileModel New(byte index, string name)
        {
            var profile = new ProfileModel
            {
                ProfileId = index,
                ProfileName = name,
                Sensor = new SensorModel(),
                Light = new LightModel(),
                Keys = new()
                {
                    { LayoutType.Normal, new() },
                    { LayoutType.Fn, new() },
                },
                Rate = new RateModel(),
            };
            // SensorModel has no constructor of its own, so DpiColor starts null, and its ToStruct
            // calls ToArray on it. ToDefault or SetValue must fill it first.
            profile.Sensor.ToDefault();

            return profile;
        }

        /// <summary>
        /// Orders profiles by ProfileId, lowest first, with nulls first. For ids 2 and 0 it returns
        /// 1, so 0 sorts ahead of 2; two nulls compare equal.
        /// </summary>
        public class AgeComparer : IComparer<ProfileModel>
        {
            public int Compare(ProfileModel? x, ProfileModel? y)
            {
                if (x == null && y == null)
                {
                    return 0;
                }
                if (x == null)
                {
                    return -1;
                }
                else if (y == null)
                {
                    return 1;
                }
                else if (x.ProfileId > y.ProfileId)
                {
                    return 1;
                }
                else if (x.ProfileId == y.ProfileId)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// 从本地加载配置文件
        /// </summary>
        /// <param name="isOnBoard">是否为板载</param>
        /// <param name="modelName">机器名称</param>
        /// <returns></returns>
        public static List<ProfileModel> Load(bool isOnBoard, string modelName)
        {
            // Gathers every profile in the folder whose file suffix matches isOnBoard. The result
            // is an empty list, never null, when the folder is new or every read fails.
            var profileModels = new List<ProfileModel>();
            try
            {
                var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Profile", modelName);
                if (!Directory.Exists(path))
                {
                    // The folder is created on first use and flagged NotContentIndexed, so Windows
                    // content indexing skips it. Creating it here is also what lets the
                    // parameterless SaveToFile write later.
                    DirectoryInfo di = Directory.CreateDirectory(path);
                    di.Attributes |= FileAttributes.NotContentIndexed;
                }

                var ls = new DirectoryInfo(path);
                // The pattern keeps onboard and local profiles apart, for example *_Local.profile
                // when isOnBoard is false. GetFiles does not promise any order, so results are
                // unordered; AgeComparer can sort them by ProfileId.
                var files = ls.GetFiles($"*_{(isOnBoard ? "OnBoard" : "Local")}.profile");
                foreach (var item in files)
                {
                    // The try around each file means one corrupt or locked file is logged and
                    // skipped while the others still load.
                    try
                    {
                        using (FileStream fs = item.OpenRead())
                        {
                           
                                try
                                {
                                    byte[] bytes = new byte[fs.Length];
                                    fs.Read(bytes, 0, bytes.Length);
                                    // Parses the UTF-8 bytes directly. A file whose content is the
                                    // JSON literal null deserializes to null and is left out.
                                    var profileModel = JsonSerializer.Deserialize<ProfileModel>(bytes);
                                    if (profileModel != null)
                                        profileModels.Add(profileModel);
                                }
                                catch (Exception ex)
                                {
                                    _logger.Error(ex);
                                }
                                finally
                                {
                                    fs.Close();
                                }
                           
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex);
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return profileModels;
        }

        /// <summary>
        /// Returns null when the file is missing, cannot be opened, or holds JSON that does not
        /// deserialize. The error is logged in the last two cases.
        /// </summary>
        public static ProfileModel? LoadFromFile(string filePath)
        {
            try
            {
                ProfileModel? profileModel = null;
                if(File.Exists(filePath))
                {
                        using (FileStream fs = File.OpenRead(filePath))
                        {

                            try
                            {
                                byte[] bytes = new byte[fs.Length];
                                fs.Read(bytes, 0, bytes.Length);
                                profileModel = JsonSerializer.Deserialize<ProfileModel>(bytes);
                            }
                            catch (Exception ex)
                            {
                                _logger.Error(ex);
                            }
                            finally
                            {
                                fs.Close();
                            }

                        }
                   
                }

                return profileModel;
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return null;
        }

    }
}

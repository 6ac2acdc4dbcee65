/*
 * Holds runtime configuration: named string variables kept in the mes_main database and read by
 * the typed properties through Get, plus connection strings and SqlClient factories. The first
 * Load merges SysVars from appsettings.json with settings from Config.json and writes changed or
 * new values into the database. It then rewrites appsettings.json to hold only the database
 * address and deletes Config.json; later Loads only re-read the table. Get, and so every property,
 * calls Load first, which refreshes at most every 20 seconds unless forced, under a lock on the
 * cached list. GetConnStr needs the address stored by the first Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Apewer;
using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.MesMain;

namespace WebMes_L8
{
    /// <summary>
    /// 系统配置。
    /// </summary>
    public static partial class Config
    {

        public const bool Debug = false;

        /// <summary>
        /// 获取站台配置文件名称。
        /// </summary>
        public static string Profile { get => Get("profile"); }

        /// <summary>
        /// 获取备片站台的配置文件名称
        /// </summary>
        public static string SecondProfile { get => Get("scecond_profile"); }

        /// <summary>
        /// 获取工厂编号。
        /// </summary>
        public static string FactoryCode { get => Get("fectory_code") ?? ""; }

        /// <summary>
        /// 获取来自 Group API 的地址。
        /// </summary>
        public static string GroupApiUrl { get => Get("group-api"); }

        /// <summary>
        /// 获取 WMS API 的地址。
        /// </summary>
        public static string WmsApiUrl { get => Get("url"); }

        /// <summary>
        /// 获取 Agent 服务的地址。
        /// </summary>
        public static string AgentUrl { get => Get("agent-url"); }

        /// <summary>
        /// 焊接完成后 20 秒自动 【消耗物料】。true：自动消耗物料，false：人工手动操作 【消耗物料】。
        /// </summary>
        public static bool WeldAutoConsume { get => Get("weld-auto-consume").Boolean(); }

        /// <summary>
        /// 使用虚拟ID。true：由外部程序生成 ID（例如 OverlayComposer），false：使用插单保存的 ID。
        /// </summary>
        public static bool UseVirtualID { get => Get("overlay-composer-url").NotEmpty(); }

        /// <summary>
        /// 获取 S+ 管壳复检提醒。
        /// </summary>
        public static string M15HookOk { get => Get("m15_hook_ok"); }

        /// <summary>
        /// 获取生产用替代管壳复检提醒。
        /// </summary>
        public static string M45HookOk { get => Get("m45_hook_ok"); }

        /// <summary>
        /// 获取管壳检测项目集合字符串。
        /// </summary>
        public static string BarCodeVerification { get => Get("barcodeverification"); }

        /// <summary>
        /// 配方等是否必须是材料内包含的。
        /// </summary>
        public static bool AutoTraceMode { get => Get("auto-trace-mode").Boolean(); }

        /// <summary>
        /// 相邻的电池产品规格号相同的的批次号可以合批。
        /// </summary>
        public static bool MaterialLotAutoMerge { get => Get("material-lot-auto-merge").Boolean(); }

        /// <summary>
        /// 何否计算成本。
        /// </summary>
        public static bool DoNotCost { get => Get("do-not-cost").Boolean(); }

        /// <summary>
        /// 撤销复检后工序转移策略：true：成型开路、切条、贴合需要开路后继续做流程，false：不允许工序转移
        /// </summary>
        public static bool CyhjHold { get => Get("cyhj-hold").Boolean(); }

        /// <summary>
        /// 层压后检验释放时是否同时写入释放记录并把组件状态改为 G
        /// </summary>
        public static bool CyhjAutoRelease { get => Get("cyhj-auto-release").Boolean(); }

        /// <summary>
        /// 分选撤销开路策略：true：撤销开路后需要开路前工序打开工艺路径，false：不允许工序转移
        /// </summary>
        public static bool QjHold { get => Get("qj-hold").Boolean(); }

        /// <summary>
        /// 焊带工序码是否允许相同，hj_wks_id有值时,为工序码前几位校验
        /// </summary>
        public static int WeldingWkdIdPrefixLength { get => Get("hj_wks_id").Int32(); }

        /// <summary>
        /// 包装时是否需要满足成组包装的条件
        /// </summary>
        public static bool GradedPackaging { get => Get("graded_packaging").Boolean(); }

        /// <summary>
        /// 是否后续过站自动进行的条件判定
        /// </summary>
        public static bool SeparatorPassWks { get => Get("separator_pass_wks").Boolean(); }

        /// <summary>
        /// 是否需要在生产时进行默认隔片操作
        /// </summary>
        public static string DefaultSepPos { get => Get("default_sep_pos"); }

        /// <summary>
        /// 叠片是否需要检查红点及返工信息
        /// </summary>
        public static bool LaminateCheckoutSpecial { get => Get("laminate-checkout-special").Boolean(); }

        /// <summary>
        /// 红外热斑是否需要校验
        /// </summary>
        public static bool HelNoHold { get => Get("hel-nohold").Boolean(); }

        /// <summary>
        /// 是否需要过组件的串数控制，true：控制，false：不控制
        /// </summary>
        public static bool ControlPassH { get => Get("control_pass_h").Boolean(); }

        /// <summary>
        /// 获取组件排版系统的接口地址
        /// </summary>
        public static string OverlayComposerUrl { get => Get("overlay-composer-url"); }

        /// <summary>
        /// EL撤销工序转移
        /// </summary>
        public static bool QcNotCheck { get => Get("qc-notcheck").Boolean(); }

        /// <summary>
        /// Builds a SQL Server connection string from the address stored by Load, for one of four
        /// accepted catalog names. Any other name throws. An empty address also throws, which is
        /// the case until a first Load has set it.
        /// </summary>
        private static string GetConnStr(string store)
        {
            if (store.IsEmpty())
            {
                throw new ArgumentNullException(nameof(store));
            }

            string database = _database;
            if (database.IsEmpty())
            {
                Logger.Write("Program", nameof(GetConnStr), store, "配置文件中没有指定数据库地址。");
                throw new Exception($"无法创建 {store} 的连接：配置文件中没有指定数据库地址。");
            }

            if (
                store == "mes_auth" ||
                store == "mes_level2_iface" ||
                store == "mes_level4_iface" ||
                store == "mes_main"
                )
            {
                // pooling=false makes every SqlClient open its own physical connection instead of
                // reusing one from the ADO.NET pool.
                return $"Data Source={database}; Initial Catalog={store}; User ID=mes; Pwd=YOUR_PASSWORD; pooling=false";
            }

            throw new Exception($"不支持连接到【{store}】数据库。");
        }

        /// <summary>
        /// 获取 mes_main 数据库的连接字符串。
        /// </summary>
        public static string MesMainConnStr { get => GetConnStr("mes_main"); }

        /// <summary>
        /// 获取 mes_auth 数据库的连接字符串。
        /// </summary>
        public static string MesAuthConnStr { get => GetConnStr("mes_auth"); }

        /// <summary>
        /// 获取 mes_level2_iface 数据库的连接字符串。
        /// </summary>
        public static string MesLevel2ConnStr { get => GetConnStr("mes_level2_iface"); }

        /// <summary>
        /// 获取 mes_level4_iface 数据库的连接字符串。
        /// </summary>
        public static string MesLevel4ConnStr { get => GetConnStr("mes_level4_iface"); }

        /// <summary>
        /// 获取 mes_report 数据库的连接字符串。
        /// </summary>
        public static string MesReportConnStr { get => GetConnStr("mes_report"); }

        /// <summary>
        /// 获取 mes_main 数据库的连接。
        /// </summary>
        public static SqlClient MesMain()
        {
            // Each factory makes a new client on every call and rebuilds the connection string
            // each time, so the client always follows the currently stored address.
            return new SqlClient(MesMainConnStr);
        }

        /// <summary>
        /// 获取 mes_auth 数据库的连接。
        /// </summary>
        public static SqlClient MesAuth()
        {
            return new SqlClient(MesAuthConnStr);
        }

        /// <summary>
        /// 获取 mes_level2_iface 数据库的连接。
        /// </summary>
        public static SqlClient MesLevel2()
        {
            return new SqlClient(MesLevel2ConnStr);
        }

        /// <summary>
        /// 获取 mes_level4_iface 数据库的连接。
        /// </summary>
        public static SqlClient MesLevel4()
        {
            return new SqlClient(MesLevel4ConnStr);
        }

        /// <summary>
        /// 获取 mes_report 数据库的连接。
        /// </summary>
        public static SqlClient MesReport()
        {
            return new SqlClient(MesReportConnStr);
        }

        /// <summary>
        /// Unlike Get, this copies every cached variable, whatever its Flag, into one JSON object
        /// keyed by name.
        /// </summary>
        public static Json SysVarsJson()
        {
            // Refreshes the cache first, so the result is at most about 20 seconds old unless a
            // reload fails.
            Load();
            Json json = new Json();
            lock (_variables)
            {
                foreach (ConfigSystemVariable item in _variables)
                {
                    json.SetProperty(item.Name, item.Value);
                }
            }

            return json;
        }

        /// <summary>
        /// 读取指定的系统配置项。
        /// </summary>
        /// <param name="name">配置项的名称。</param>
        public static string Get(string name)
        {
            // Every typed property reads through here, so a property read can trigger a database
            // reload. Load locks the same list; Monitor locks are reentrant, so the nested lock
            // here does not block itself.
            Load();
            lock (_variables)
            {
                List<ConfigSystemVariable> list = _variables;
                if (list is null)
                {
                    throw new NotSupportedException("当前程序尚未加载配置信息。");
                }

                // Does a linear scan of the name-sorted list. Only records with Flag 1 count, the
                // first record with a matching name wins, and a missing name gives null, which
                // FactoryCode turns into an empty string.
                foreach (ConfigSystemVariable variable in list)
                {
                    if (variable is object)
                    {
                        if (variable.Flag == 1 && variable.Name == name)
                        {
                            return variable.Value;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Cached variables, sorted by name. This list is also the lock object for Load, Get and
        /// SysVarsJson, which is why it is cleared and refilled in place rather than replaced.
        /// </summary>
        private static List<ConfigSystemVariable> _variables = new List<ConfigSystemVariable>();

        /// <summary>
        /// Time of the last completed load. MinValue means the first load, the one that reads the
        /// files, has not yet completed.
        /// </summary>
        private static DateTime _variables_load = DateTime.MinValue;

        /// <summary>
        /// Database address chosen by the first Load. GetConnStr throws while it is empty.
        /// </summary>
        private static string _database = null;

        public static void Load(bool force = false)
        {
            lock (_variables)
            {
                // The value of force bypasses this 20-second cache. For example, after a load at
                // 10:00:00, a call at 10:00:15 returns at once and a call at 10:00:25 reloads.
                bool isOutDate = (DateTime.Now - _variables_load).TotalSeconds > 20;
                if (force == false & isOutDate == false)
                {
                    return;
                }

                // After a first completed load, refreshes only re-read the table and never look at
                // the files again. File edits after startup therefore have no effect within this
                // process.
                if (_variables_load > DateTime.MinValue)
                {
                    // Records are read before the list is cleared. A failed read throws and leaves
                    // the previous cache and timestamp intact, so the next call tries again.
                    ConfigSystemVariable[] records = LoadRecords();
                    _variables.Clear();
                    _variables.AddRange(records);
                    _variables.Sort((a, b) => string.Compare(a.Name, b.Name));
                    _variables_load = DateTime.Now;
                    Logger.Write(nameof(Config), nameof(Load), "Finish", $"Count = {_variables.Count}");
                    return;
                }

                // Sorted map of the values taken from the files. Config.json is read second, so
                // its settings overwrite appsettings.json SysVars of the same name.
                SortedDictionary<string, string> config = new SortedDictionary<string, string>();
                string appSettingsAddress = LoadAppSettings(config);
                string configAddress = LoadConfig(config);

                try
                {
                    // The database address from Config.json wins over the one from
                    // appsettings.json.
                    string database = configAddress;
                    if (database.IsEmpty())
                    {
                        database = appSettingsAddress;
                    }

                    // Falls back to the local server only when the files supplied no variables at
                    // all. Having variables but no address is treated as an error.
                    if (database.IsEmpty())
                    {
                        if (config.Count > 0)
                        {
                            throw new Exception("配置文件中未指定数据库地址。");
                        }

                        Logger.Write(nameof(Config), nameof(Load), "未从配置文件中获取到数据库地址，将连接到 127.0.0.1 的数据库。");
                        database = "127.0.0.1";
                    }

                    // Must be set before MesMain(), which builds its connection string from this
                    // field.
                    _database = database;
                    List<ConfigSystemVariable> result = new List<ConfigSystemVariable>();
                    using (SqlClient client = MesMain())
                    {
                        // The code treats a non-empty text from Initialize, and likewise from
                        // Records, Update and Insert, as a failure that aborts the load.
                        string initialize = client.Initialize<ConfigSystemVariable>();
                        if (initialize.NotEmpty())
                        {
                            throw new Exception($"无法初始化 {nameof(ConfigSystemVariable)} 模型。${initialize}");
                        }

                        Result<ConfigSystemVariable[]> query = client.Records<ConfigSystemVariable>(1);
                        if (query.Message.NotEmpty())
                        {
                            throw new Exception($"读取 {nameof(ConfigSystemVariable)} 失败。${query.Message}");
                        }

                        // Each stored row whose name appears in the files takes the file value,
                        // which is written back only when it differs. The name is then removed
                        // from the map, so only names new to the table remain for the insert loop.
                        // For example, with a table holding a=1 and b=2 and files giving a=1 and
                        // c=3, a is left alone, b is kept and c is inserted.
                        foreach (ConfigSystemVariable variable in query.Value)
                        {
                            if (config.TryGetValue(variable.Name, out string newValue))
                            {
                                if (variable.Value != newValue)
                                {
                                    variable.Value = newValue;
                                    string error = client.Update(variable);
                                    if (error.NotEmpty())
                                    {
                                        throw new Exception($"更新 {nameof(ConfigSystemVariable)} 失败。${error}");
                                    }
                                    Logger.Write(nameof(Config), nameof(Load), "Updated", variable.Name + " = " + variable.Value);
                                }

                                config.Remove(variable.Name);
                            }

                            result.Add(variable);
                        }

                        // Names not yet in the table are inserted with Flag 1, the flag that Get
                        // requires.
                        foreach (var kvp in config)
                        {
                            ConfigSystemVariable variable = new ConfigSystemVariable();
                            variable.Flag = 1;
                            variable.Name = kvp.Key;
                            variable.Value = kvp.Value;
                            string error = client.Insert(variable);
                            if (error.NotEmpty())
                            {
                                throw new Exception($"新增 {nameof(ConfigSystemVariable)} 失败。${error}");
                            }
                            Logger.Write(nameof(Config), nameof(Load), "Added", variable.Name + " = " + variable.Value);
                            result.Add(variable);
                        }

                        // The cache is replaced only after every update and insert has succeeded.
                        // A failure before this point leaves the timestamp at MinValue, so the
                        // next call repeats the whole file path.
                        _variables.Clear();
                        _variables.AddRange(result);
                        _variables.Sort((a, b) => string.Compare(a.Name, b.Name));
                        _variables_load = DateTime.Now;

                        Logger.Write(nameof(Config), nameof(Load), "Finish", $"Count = {_variables.Count}");

                        foreach (var variable in result)
                        {
                            Logger.Write(nameof(Config), nameof(Load), "Records", variable.Name + " = " + variable.Value);
                        }

                        // Once the values live in the database, appsettings.json is reduced to the
                        // address and Config.json is removed. Later starts then find no file
                        // variables and take the address from MesDatabase.
                        SaveAppSettings(database);
                        DeleteConfigFile();
                    }
                }
                catch (Exception ex)
                {
                    // Logs the error and rethrows with a bare throw, so callers see the original
                    // exception and its stack.
                    Logger.Write(nameof(Config), nameof(Load), ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// Used by refreshes after the first load. Each call opens one client for a single read and
        /// disposes it.
        /// </summary>
        private static ConfigSystemVariable[] LoadRecords()
        {
            using (SqlClient client = MesMain())
            {
                Result<ConfigSystemVariable[]> query = client.Records<ConfigSystemVariable>(1);
                if (query.Message.NotEmpty())
                {
                    throw new Exception($"读取 {nameof(ConfigSystemVariable)} 失败。${query.Message}");
                }
                return query.Value;
            }
        }

        /// <summary>
        /// Adds the SysVars entries to the map and returns the mes_main server address, or null if
        /// none is found. A missing appsettings.json is fatal.
        /// </summary>
        private static string LoadAppSettings(IDictionary<string, string> variables)
        {
            string site = AppDomain.CurrentDomain.BaseDirectory;
            string path = StorageUtility.CombinePath(site, "appsettings.json");
            if (StorageUtility.FileExists(path) == false)
            {
                Logger.Write(nameof(Config), "缺少 appsettings.json 文件。");
                throw new CrashedException();
            }

            Json appsettings = Json.From(StorageUtility.ReadFile(path, true).Text());
            Json sysvars = appsettings.GetProperty("SysVars");
            int count = 0;
            if (sysvars is object)
            {
                foreach (Json item in sysvars.GetProperties())
                {
                    string key = item.Name;
                    // Only string values are taken. Numbers, booleans or objects become null
                    // through the as cast and are skipped, along with empty strings.
                    string value = item.Value as string;
                    if (value.IsEmpty() == false)
                    {
                        if (variables.ContainsKey(key))
                        {
                            variables[key] = value;
                        }
                        else
                        {
                            variables.Add(key, value);
                        }
                        count++;
                    }
                }
            }
            Logger.Write(nameof(Config), "AppSettings", $"已读取 {count} 个配置项。");

            // The address is looked up in this order: the MesDatabase property first, then the
            // first SqlServerConnection entry whose catalog is mes_main.
            string oldDatabase = appsettings["MesDatabase"];
            if (oldDatabase.IsEmpty())
            {
                Json connections = appsettings.GetProperty("SqlServerConnection");

                if (connections is object)
                {
                    foreach (Json config in connections.GetItems())
                    {
                        // Example: Data Source = db01; Initial Catalog = MES_MAIN splits into
                        // pairs, and the keys are lower-cased and trimmed. That gives source db01
                        // and catalog MES_MAIN, which matches case-insensitively, so db01 is
                        // returned.
                        string[] properties = config["SqlServerConnectionString"].Split(';');
                        string source = null;
                        string database = null;
                        foreach (string pair in properties)
                        {
                            string[] kvp = pair.Split('=');
                            if (kvp.Length >= 2)
                            {
                                string key = kvp[0].Lower().Trim();
                                string val = kvp[1].Trim();
                                if (key.IsEmpty() == false && val.IsEmpty() == false)
                                {
                                    switch (key)
                                    {
                                        case "data source": { source = val; break; }
                                        case "initial catalog": { database = val; break; }
                                    }
                                }
                            }
                        }

                        if (source.NotEmpty() && database.NotEmpty() && database.Lower() == "mes_main")
                        {
                            oldDatabase = source;
                            break;
                        }
                    }
                }
            }

            if (oldDatabase.NotEmpty())
            {
                Logger.Write(nameof(Config), "AppSettings", "已读取数据库地址。", "Address = " + oldDatabase);
                return oldDatabase;
            }

            return null;
        }

        /// <summary>
        /// Adds the settings from the optional Config.json to the map and returns its
        /// database.address. An absent file returns null; unreadable content is fatal.
        /// </summary>
        private static string LoadConfig(IDictionary<string, string> variables)
        {
            string site = AppDomain.CurrentDomain.BaseDirectory;
            string path = StorageUtility.CombinePath(site, "Config.json");
            if (StorageUtility.FileExists(path) == false)
            {
                Logger.Write(nameof(Config), nameof(LoadConfig), "文件 Config.json 不存在。");
                return null;
            }

            byte[] bytes = StorageUtility.ReadFile(path, true);
            Json json = Json.From(bytes.Text());

            // Plain JSON is tried first. Otherwise the bytes go through Decrypt and are parsed
            // again, so the file may be stored either way.
            if (json == false)
            {
                bytes = Decrypt(bytes);
                json = Json.From(bytes.Text());

                if (json == false)
                {
                    Logger.Write(nameof(Config), nameof(LoadConfig), "文件 Config.json 无法读取。");
                    throw new CrashedException();
                }
            }

            Json settings = json.GetProperty("settings");
            int count = 0;
            if (settings is object)
            {
                foreach (Json item in settings.GetProperties())
                {
                    string key = item.Name;
                    string value = item.Value as string;
                    // Unlike appsettings.json, entries here also need a non-empty key.
                    if (key.IsEmpty() == false && value.IsEmpty() == false)
                    {
                        if (variables.ContainsKey(key))
                        {
                            variables[key] = value;
                        }
                        else
                        {
                            variables.Add(key, value);
                        }
                        count++;
                    }
                }
            }
            Logger.Write(nameof(Config), nameof(LoadConfig), $"已读取 {count} 个配置项。");

            Json database = json.GetProperty("database");
            if (database)
            {
                string address = database["address"];
                if (address.NotEmpty())
                {
                    Logger.Write(nameof(Config), nameof(LoadConfig), "已读取数据库地址。", "Address = " + address);
                    return address;
                }
            }

            return null;
        }

        /// <summary>
        /// Rewrites appsettings.json as a fixed document holding only MesDatabase and logging
        /// defaults. Any SysVars section and SqlServerConnection list are dropped.
        /// </summary>
        private static void SaveAppSettings(string database)
        {
            string appDomain = AppDomain.CurrentDomain.BaseDirectory;
            string path = StorageUtility.CombinePath(appDomain, "appsettings.json");
            // Backslashes are doubled before quotes are escaped, so an address such as srv\inst
            // becomes srv\\inst in the JSON text.
            string json = "{\"MesDatabase\":\"" + database.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"AllowedHosts\":\"*\",\"Logging\":{\"LogLevel\":{\"Default\":\"Information\",\"Microsoft\":\"Warning\",\"Microsoft.Hosting.Lifetime\":\"Information\"}}}";
            // Both texts go through the same formatter, so the comparison ignores layout. An
            // unchanged file is not touched and gets no backup.
            json = Json.From(json).ToString(true);
            string old = Json.From(StorageUtility.ReadFile(path, true).Text()).ToString(true);
            if (json == old)
            {
                return;
            }

            try
            {
                // The previous content is kept in a timestamped .bak file next to the original,
                // scrambled with Encrypt; Decrypt turns it back into text.
                System.IO.File.WriteAllBytes(path + "." + DateTime.Now.Compact(true, true, true, true) + ".bak", Encrypt(old.Bytes()));
                System.IO.File.WriteAllBytes(path, json.Bytes());
                Logger.Write(nameof(Config), nameof(SaveAppSettings), "OK");
            }
            catch (Exception ex)
            {
                Logger.Write(nameof(Config), nameof(SaveAppSettings), ex.GetType().Name, ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Removes Config.json once its values have reached the database. A missing file is not an
        /// error; other failures are logged and rethrown into Load.
        /// </summary>
        private static void DeleteConfigFile()
        {
            string appDomain = AppDomain.CurrentDomain.BaseDirectory;
            string path = StorageUtility.CombinePath(appDomain, "Config.json");
            if (System.IO.File.Exists(path) == false)
            {
                return;
            }

            try
            {
                System.IO.File.Delete(path);
                Logger.Write(nameof(Config), nameof(DeleteConfigFile), "OK");
            }
            catch (Exception ex)
            {
                Logger.Write(nameof(Config), nameof(DeleteConfigFile), ex.GetType().Name, ex.Message);
                throw ex;
            }
        }

        public readonly static string[] IgnoreUrls = {
            "/",
            "/program",
            "/program/data-dict",
            "/api/program",
            "/api/program/data-dict",
            "/api/login",
            "/api/login/auth-info",
            "/api/login/dormevex-login",
            "/api/afterLamination/lotDefects",
            "/api/AutoVisit/ListQueryableWorkstation",
            "/api/barcode/changeassemblystatus",
            "/api/corner/getpackinfocorner",
            "/api/fullLamination/lotDefects",
            "/api/ivdata/getClassIvYield",
            "/api/lamination/wksvisit",
            "/api/mes/GetAutoVisitLog",
            "/api/mes/getclasstime",
            "/api/mes/GetDhDefects",
            "/api/mes/getgradinginfo",
            "/api/mes/getgradinginfoAll",
            "/api/mes/getNameplateCheck",
            "/api/mes/GetPBJString",
            "/api/mes/getPowerGrade",
            "/api/mes/getprintinfo",
            "/api/mes/getprintinfoZY",
            "/api/mes/getstrandinfo",
            "/api/mes/GetWorkOrderList",
            "/api/mes/importDhDefects",
            "/api/mes/importNowDHJVid",
            "/api/mes/rfidBurnLog",
            "/api/mes/serialCodeAndNameplatedetectionCheck",
            "/api/mes/serialCodeCheck",
            "/api/mes/SerialDistribute",
            "/api/models/querySmallFields",
            "/api/oneLanguage/importDictXlsx",
            "/api/oneLanguage/listStrings",
            "/api/open/changePalletStatus",
            "/api/open/listWorkorderCode",
            "/api/pack/doGradingPack",
            "/api/palletinfo/getprintdata",
            "/api/product/addproduct",
            "/api/repair/eltestseriallotenter",
            "/api/rfid/getTagInfo",
            "/api/ServiceCY/InsertLaminateInfoL8",
            "/api/sysSetting/listNetScanner",
            "/api/sysSetting/SaveDividing",
            "/api/virtualId/get",
            "/api/virtualId/get",
            "/api/virtualId/linewriteback",
            "/api/virtualid/print",
            "/api/weld/phonePass",
            "/api/mes/GetCrossStationAuto",
            "/mes/el/strandeldefects",
            "/mes/laminat/getsetting",
            "/mes/lot/lotdispatch",
            "/mes/lot/serialRepair",
            "/mes/machine/wrapping",
            "/mes/picturedata/get",
		};
    }
}

/*
 * Connects the MES to a separate contract-manufacturing database. The constructor picks connection
 * settings by profile and opens two clients: one to the main MES database for work-order attribute
 * lookups, and one to the contract database, where module, pallet and serial-number records are
 * written. Work-order attributes are read into a lowercased code-to-value set, which both the
 * "required" checks and the record builders consult. Module and pallet records are keyed by an MD5
 * code built from the serial or pallet number plus the base_area attribute: modules are updated or
 * inserted on that code, while pallets are inserted once and later confirmed with a number from
 * NextSN. The instance operations that read or write contract records call CheckProfile first and
 * throw when the profile has no contract connection, while Initialize and the two Required checks
 * do nothing or return false instead.
 */
using Apewer;
using Apewer.Source;
using Apewer.Web;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Dravafen;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WebMes_L8.Application.Services.Service
{
    /// <summary>
    /// 代工模块对接。
    /// </summary>
    public sealed class DravafenService : IDisposable
    {
        /// <summary>
        /// 实例化。
        /// </summary>
        public DravafenService()
        {
            // A profile not matched by any case below leaves both clients null. That makes
            // Initialize a no-op, makes the Required checks return false, and makes CheckProfile
            // throw.
            Profile = Config.Profile;
            switch (Profile)
            {
                // 龙嘉厂
                case "龙嘉":
                    // Each recognised profile opens the same main MES client and differs only in
                    // the contract database server it connects to.
                    _mes_main = Config.MesMain();
                    _dravafen = new SqlClient("10.82.41.50", "dravafen", "mes", "<password>");
                    break;

                // 宇晖厂
                case "宇辉":
                    _mes_main = Config.MesMain();
                    _dravafen = new SqlClient("10.6.10.78", "dravafen", "mes", "<password>");
                    break;

                // 伍华厂
                case "伍华":
                    _mes_main = Config.MesMain();
                    _dravafen = new SqlClient("172.16.0.234", "dravafen", "mes", "<password>");
                    break;

                // 昱辉厂
                case "昱辉":
                    _mes_main = Config.MesMain();
                    _dravafen = new SqlClient("172.16.40.39", "dravafen", "mes", "<password>");
                    break;

                // ================================================== //

                // 测试库
                case "测试_DRAVAFEN":
                    _mes_main = Config.MesMain();
                    _dravafen = new SqlClient("192.168.0.69", "dravafen", "mes", "<password>");
                    break;
            }
        }

        /// <summary>
        /// 获取当前 Profile 名称。
        /// </summary>
        public string Profile { get; }

        /// <summary>
        /// Main MES connection, read only by QueryAttributes for work-order attributes; it is null
        /// for unrecognised profiles and after Dispose.
        /// </summary>
        private SqlClient _mes_main;
        /// <summary>
        /// 获取对接的 SqlClient 实例。
        /// </summary>
        public SqlClient DravafenSource { get { return _dravafen; } }
        /// <summary>
        /// Contract database connection, where all module, pallet and serial-number rows live;
        /// whether it is null is what CheckProfile and the Required checks test.
        /// </summary>
        private SqlClient _dravafen;

        /// <summary>
        /// 释放实例。
        /// </summary>
        public void Dispose()
        {
            // Each field is nulled after disposal, so a second Dispose call does nothing and later
            // calls fail through CheckProfile instead of using a disposed client.
            if (_mes_main != null)
            {
                _mes_main.Dispose();
                _mes_main = null;
            }
            if (_dravafen != null)
            {
                _dravafen.Dispose();
                _dravafen = null;
            }
        }

        /// <summary>
        /// 初始化代工相关表。
        /// </summary>
        public void Initialize()
        {
            if (_dravafen == null) return;
            // Only model types registered for the "dravafen" store are created or brought up to
            // date on the contract database.
            var models = ModelsInitializer.EnumModels().Where(x => x.Store == "dravafen").ToArray();
            var count = models.Length;
            var success = 0;
            foreach (var attribute in models)
            {
                var model = attribute.Model;
                // An empty error string means success. A failure is logged and the loop continues,
                // so one failing table does not stop the rest, and the method never throws for a
                // table error.
                var error = _dravafen.Initialize(model, null);
                if (error.IsEmpty()) success += 1;
                else Logger.Write("Dravafen", "Initialize", model.Name, "Error", error);
            }
            // The summary line lets the log show how many of the selected tables initialised out
            // of the total.
            Logger.Write("Dravafen", "Initialize", "Done", $"Success = {success}", $"Total = {count}");
        }

        /// <summary>
        /// 如果当前配置文件不支持代工服务，则抛出异常。
        /// </summary>
        private void CheckProfile()
        {
            // Called first by every instance operation that touches contract records, so an
            // unsupported profile fails with this message before any query runs.
            if (_dravafen == null) throw new Exception($"当前配置文件【{Profile}】不支持代工厂服务。");
        }

        /// <summary>
        /// 生成随机整数。
        /// </summary>
        private static long Random10()
        {
            // Random is not safe for concurrent use, so the shared static instance is only touched
            // under its own lock.
            lock (_random)
            {
                // r1 is redrawn until it has six digits (100000 to 999999), so the result never
                // starts with zero: r1 = 123456 and r2 = 789 give 123456 * 1000000 + 789 =
                // 123456000789, a 12-digit value.
                int r1 = _random.Next(1000000);
                while (r1 < 100000) r1 = _random.Next(1000000);
                int r2 = _random.Next(1000000);
                // The long literal makes the multiplication run in 64 bits; in int arithmetic
                // 999999 * 1000000 would overflow.
                return r1 * 1000000L + r2;
            }
        }

        /// <summary>
        /// 提取 URL 中指定参数的值。
        /// </summary>
        /// <param name="url"></param>
        /// <param name="name"></param>
        private static string QueryString(string url, string name)
        {
            // Empty input throws here; otherwise new Uri requires an absolute URL, and the value
            // of name is read from its parsed query part.
            if (url.IsEmpty()) throw new ArgumentNullException(nameof(url));
            var uri = new Uri(url);
            var query = ApiUtility.Parameters(uri.Query, true);
            return query.GetValue(name, true);
        }

        /// <summary>
        /// 提取二维码文本包含的 ID。
        /// </summary>
        /// <param name="qrcodeText"></param>
        public static string GetID(string qrcodeText)
        {
            if (qrcodeText.IsEmpty()) throw new ArgumentNullException(nameof(qrcodeText));
            // Only the text after the first "id=" is returned, so "scan?id=ABC" gives "ABC"; text
            // without "id=" is returned whole as the ID.
            const string key = "id=";
            var index = qrcodeText.IndexOf(key);
            if (index < 0) return qrcodeText;
            return qrcodeText.Substring(index + key.Length);
        }

        /// <summary>
        /// 指定数组的搜索条件，并返回与指定谓词定义的条件相匹配的特定对象的第一个匹配项。
        /// </summary>
        /// <param name="array"></param>
        /// <param name="match"></param>
        public static T Find<T>(T[] array, Predicate<T> match)
        {
            // Array.Find returns default(T) when nothing matches and throws ArgumentNullException
            // when array or match is null.
            return Array.Find(array, match);
        }

        /// <summary>
        /// 指定数组的搜索条件，并返回与指定谓词定义的条件相匹配的特定对象的所有匹配项。
        /// </summary>
        /// <param name="array"></param>
        /// <param name="match"></param>
        public static T[] FindAll<T>(T[] array, Predicate<T> match)
        {
            // Array.FindAll returns an empty array when nothing matches and throws
            // ArgumentNullException for a null array.
            return Array.FindAll(array, match);
        }

        /// <summary>
        /// 计算一组字符串的 Hash 值。
        /// </summary>
        /// <param name="strings"></param>
        /// <remarks><para>对字符串数组的每个元素进行 BASE64 编码后，以换行符拼接后计算 MD5 并转换为 16 进制格式，全部字母大写。</para></remarks>
        private static string Hash(params string[] strings)
        {
            // Each item is Base64-encoded first so a newline inside a value cannot be confused
            // with the separator: ("a\nb", "c") and ("a", "b\nc") join to different text and so
            // hash differently.
            var base64Strings = new List<string>();
            foreach (var item in strings)
            {
                var base64 = item.Bytes().ToBase64();
                base64Strings.Add(base64);
            }
            var joined = string.Join("\n", base64Strings.ToArray());
            // MD5 yields 16 bytes, so the result is a 32-character uppercase hex string; AddModule
            // and AddPallet store it in code_s and look records up by it.
            return joined.Bytes().MD5().ToHex().Upper();
        }

        /// <summary>
        /// 读取工单属性。
        /// </summary>
        /// <param name="woAttributes"></param>
        public static TextSet LoadWorkorderAttributes(WoAttributeData[] woAttributes)
        {
            // A null array gives an empty set. Null rows are skipped, and values are trimmed with
            // empty ones dropped. Because the duplicate check runs before the value check, for a
            // repeated code the first row with a non-empty value wins.
            var dictionary = new Dictionary<string, string>();
            if (woAttributes != null)
            {
                foreach (var woAttribute in woAttributes)
                {
                    if (woAttribute != null)
                    {
                        // Codes are lowercased, so lookups such as "dravafen_required" or
                        // "base_area" match any case in the database.
                        var code = woAttribute.Code.Lower().ToTrim(false);
                        if (!code.IsEmpty() && !dictionary.ContainsKey(code))
                        {
                            var value = woAttribute.Value.ToTrim(false);
                            if (!value.IsEmpty()) dictionary.Add(code, value);
                        }
                    }
                }
            }
            return new TextSet(dictionary, true);
        }

        /// <summary>
        /// 查询工单属性。
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        private WoAttributeData[] QueryAttributes(string sql, Dictionary<string, object> parameters)
        {
            // The query runs on the main MES database, not the contract one. A failed query throws
            // SqlException, and rows with an empty WorkOrder are dropped before returning.
            using (var query = _mes_main.Query(sql, parameters))
            {
                if (query.Success == false) throw new SqlException($"查询工单属性失败：{query.Message}");
                return query.Fill<WoAttributeData>().Where(x => x.WorkOrder.NotEmpty()).ToArray();
            }
        }

        #region module

        /// <summary>
        /// 指定标签号是否来自代工工单。
        /// </summary>
        /// <param name="pallet_nbr"></param>
        public bool PalletRequired(string pallet_nbr)
        {
            // Unlike the operations that call CheckProfile, an unsupported profile answers false
            // here instead of throwing.
            if (_dravafen == null) return false;
            if (pallet_nbr.IsEmpty()) throw new ArgumentNullException(nameof(pallet_nbr));
            // The where clause on p.pallet_nbr keeps only attributes of work orders that have a
            // pallet with this number. If several work orders match, their rows are merged and the
            // first non-empty value of each code wins.
            const string SQL = "select a.* from WoAttributeData a left join pack_pallets p on p.workorder = a.WorkOrder where p.pallet_nbr = @pallet_nbr";
            var plist = new Dictionary<string, object>();
            plist.Add("pallet_nbr", pallet_nbr);
            var attributes = QueryAttributes(SQL, plist);
            var woAttributes = LoadWorkorderAttributes(attributes);
            // A pallet whose work order lacks dravafen_required reads as not required.
            return woAttributes["dravafen_required"].Boolean();
        }

        /// <summary>
        /// 判断一个序列号关联的工单是否代工工单。
        /// </summary>
        /// <param name="serial_nbr"></param>
        public bool ModuleRequired(string serial_nbr)
        {
            if (_dravafen == null) return false;
            if (serial_nbr.IsEmpty()) throw new ArgumentNullException(nameof(serial_nbr));
            // Same lookup as PalletRequired, but reached through assembly_status by serial number,
            // and selecting only the three columns the attribute set reads.
            const string SQL = "select a.WorkOrder, a.code, a.[value] from WoAttributeData a left join assembly_status m on m.workorder = a.WorkOrder where m.serial_nbr = @serial_nbr";
            var plist = new Dictionary<string, object>();
            plist.Add("serial_nbr", serial_nbr);
            var attributes = QueryAttributes(SQL, plist);
            var woAttributes = LoadWorkorderAttributes(attributes);
            // The flag text is parsed the same way as in PalletRequired, so a serial with no
            // matching work order also answers false.
            return woAttributes["dravafen_required"].Boolean();
        }

        /// <summary>
        /// 根据指定的组件生成代工组件信息格式。
        /// </summary>
        /// <param name="module">当前组件。</param>
        /// <param name="nameplateConfig">当前铭牌配置。</param>
        /// <param name="woAttributes">工单属性。</param>
        public DravafenModule AddModule(assembly_status module, NameplatePowerGradeConfig nameplateConfig, WoAttributeData[] woAttributes)
        {
            CheckProfile();
            if (module == null) throw new ArgumentNullException(nameof(module), "没有指定组件。");
            if (nameplateConfig == null) throw new ArgumentNullException(nameof(nameplateConfig), "没有指定铭牌配置。");
            if (woAttributes == null) throw new ArgumentNullException(nameof(woAttributes), "没有指定工单属性。");
            // The power grade must be at least 1, because it is both written into the product type
            // and stored as power_level.
            if (!module.power_grade.HasValue || module.power_grade.Value < 1) throw new ArgumentException("缺少组件属性：功率等级");
            if (module.workorder.IsEmpty()) throw new ArgumentException("缺少组件属性：工单号");
            // Callers may pass attributes of many work orders; only the rows of this module's work
            // order are kept before they are read into the set.
            woAttributes = FindAll(woAttributes, x => x != null && x.WorkOrder == module.workorder);
            var attrs = LoadWorkorderAttributes(woAttributes);
            var base_area = attrs["base_area"];
            // base_area is checked before the record is built because it feeds code_s, the key for
            // the update-or-insert below.
            if (base_area.IsEmpty()) throw new ArgumentException("缺少工单属性：生产基地（base_area）");
            var now = DateTime.Now.Lucid();
            var power_level = module.power_grade.ToString();
            var production_type = nameplateConfig.family_code;
            // The "***" placeholder in the nameplate family code becomes the module's power grade:
            // family code "X-***" with grade 450 gives "X-450".
            production_type = production_type.Replace("***", power_level);
            var add = new DravafenModule
            {
                Flag = 1,
                atr_key = Random10(),
                site_num = Random10(),
                code_s = Hash(module.serial_nbr, base_area),
                creation_time = now,
                last_modified_time = now,
                mark_print_time = now,
                module_id = module.serial_nbr,
                work_order = module.workorder,
                module_level = module.final_grade,
                production_type = production_type,
                power_level = power_level,
                order_type = attrs["order_type"],
                auth_info = attrs["auth_info"],
                base_area = attrs["base_area"],
                module_city = attrs["module_city"],
                sale_area = attrs["sale_area"],
                project_name = attrs["project_name"],
                power_tolerance = attrs["power_tolerance"],
                standard_work_temp = attrs["standard_work_temp"],
                voc_isc_tolerance = attrs["voc_isc_tolerance"],
                max_fuse_vol = attrs["max_fuse_vol"],
                max_sys_vol = attrs["max_sys_vol"],
                // 铭牌
                pmax_f = nameplateConfig.power_grade,
                ipm_f = nameplateConfig.imp,
                isc_f = nameplateConfig.isc,
                voc_f = nameplateConfig.voc,
                vpm_f = nameplateConfig.vmp,
                current_level = nameplateConfig.current_grade
            };
            // 工单属性优先级大于铭牌配置
            var workorder_pmax_f = attrs["pmax_f"];
            // A pmax_f work-order attribute overrides the nameplate power grade. It is applied
            // before the checks below, so either source satisfies the pmax_f check.
            if (workorder_pmax_f.NotEmpty()) add.pmax_f = workorder_pmax_f;
            // Every required field is checked before any database write, so a missing value throws
            // ArgumentException and nothing reaches the contract database.
            if (add.module_id.IsEmpty()) throw new ArgumentException("缺少组件属性：条码");
            if (add.work_order.IsEmpty()) throw new ArgumentException("缺少组件属性：工单号");
            if (add.module_level.IsEmpty()) throw new ArgumentException("缺少组件属性：组件等级");
            if (add.production_type.IsEmpty()) throw new ArgumentException("缺少组件属性：产品类型");
            if (add.power_level.IsEmpty()) throw new ArgumentException("缺少组件属性：功率等级");
            if (add.auth_info.IsEmpty()) throw new ArgumentException("缺少工单属性：认证信息（auth_info）");
            if (add.module_city.IsEmpty()) throw new ArgumentException("缺少工单属性：生产地（module_city）");
            if (add.sale_area.IsEmpty()) throw new ArgumentException("缺少工单属性：销售区域（sale_area）");
            if (add.order_type.IsEmpty()) throw new ArgumentException("缺少工单属性：订单类型（order_type）");
            if (add.power_tolerance.IsEmpty()) throw new ArgumentException("缺少工单属性：功率公差（power_tolerance）");
            if (add.standard_work_temp.IsEmpty()) throw new ArgumentException("缺少工单属性：标准工作温度（standard_work_temp）");
            if (add.voc_isc_tolerance.IsEmpty()) throw new ArgumentException("缺少工单属性：开路电压和短路电流公差（voc_isc_tolerance）");
            if (add.max_fuse_vol.IsEmpty()) throw new ArgumentException("缺少工单属性：最大保险丝额定电流（max_fuse_vol）");
            if (add.max_sys_vol.IsEmpty()) throw new ArgumentException("缺少工单属性：最大系统电压（max_sys_vol）");
            if (add.pmax_f.IsEmpty()) throw new ArgumentException("缺少铭牌属性：功率等级");
            if (add.vpm_f.IsEmpty()) throw new ArgumentException("缺少铭牌属性：峰值功率电压（VPM）");
            if (add.ipm_f.IsEmpty()) throw new ArgumentException("缺少铭牌属性：峰值功率电流（IPM）");
            if (add.voc_f.IsEmpty()) throw new ArgumentException("缺少铭牌属性：开路电压（VOC）");
            if (add.isc_f.IsEmpty()) throw new ArgumentException("缺少铭牌属性：短路电流（ISC）");
            // Update or Insert
            var exists = QueryModuleByHash(add.code_s);
            // The same serial number and base_area always hash to the same code_s, so a module
            // already written is updated in place rather than inserted a second time.
            if (exists)
            {
                // Update
                add.Key = exists.Key;
                // The update keeps the stored row's Key, atr_key, site_num, base_area, creation
                // time and print time. Only the attribute values, the nameplate values and
                // last_modified_time change.
                add.atr_key = exists.atr_key;
                add.site_num = exists.site_num;
                add.base_area = exists.base_area;
                add.creation_time = exists.creation_time;
                add.mark_print_time = exists.mark_print_time;
                var error = _dravafen.Update(add);
                // The outcome is logged with the error text before a failure is thrown as
                // SqlException, so failed writes still leave a trace.
                Logger.Write("Dravafen", "AddModule", "Update", $"module = {module.serial_nbr}", $"success = {error.IsEmpty()}", error);
                if (error.NotEmpty()) throw new SqlException(error);
            }
            else
            {
                // Insert
                var error = _dravafen.Insert(add);
                Logger.Write("Dravafen", "AddModule", "Insert", $"module = {module.serial_nbr}", $"success = {error.IsEmpty()}", error);
                if (error.NotEmpty()) throw new SqlException(error);
            }
            return add;
        }

        /// <summary>
        /// 查询组件记录。
        /// </summary>
        /// <param name="hash"></param>
        private DravafenModule QueryModuleByHash(string hash)
        {
            // Only _flag = 1 rows are considered. If several share the code, the most recently
            // modified one is returned; if none match, the result is null.
            const string SQL = "select * from dravafen_module where _flag = 1 and code_s = @hash order by last_modified_time desc";
            var plist = new Dictionary<string, object>();
            plist.Add("hash", hash);
            using (var query = _dravafen.Query(SQL, plist))
            {
                if (query.Success == false) throw new SqlException(query.Message);
                return query.Fill<DravafenModule>().FirstOrDefault();
            }
        }

        #endregion

        #region pallet

        /// <summary>
        /// 根据指定的托盘生成代工附加箱标签信息格式。
        /// </summary>
        /// <param name="pallet">要生成信息格式的托盘。</param>
        /// <param name="product"></param>
        /// <param name="woAttributes">工单属性。</param>
        public DravafenPallet AddPallet(pack_pallets pallet, config_products product, WoAttributeData[] woAttributes)
        {
            CheckProfile();
            if (pallet == null) throw new ArgumentNullException(nameof(pallet), "没有指定托盘。");
            if (product == null) throw new ArgumentNullException(nameof(product), "没有指定产品。");
            // A null woAttributes array makes FindAll throw ArgumentNullException, since null is
            // passed straight to Array.FindAll.
            woAttributes = FindAll(woAttributes, x => x != null && x.WorkOrder == pallet.workorder);
            var attrs = LoadWorkorderAttributes(woAttributes);
            var base_area = attrs["base_area"];
            // base_area feeds code_s below, so it is required before the record is built.
            if (base_area.IsEmpty()) throw new ArgumentException("缺少工单属性：生产基地（base_area）");
            // One timestamp serves every time field, local and UTC, and both xfr pid stamps, so a
            // new row's insert and update stamps are equal.
            var date = DateTime.Now;
            var add = new DravafenPallet
            {
                Flag = 1,
                atr_key = Random10(),
                site_num = Random10(),
                atr_name = TextUtility.Key(),
                purge_status = 0,
                creation_time_z = "Asia/Shanghai",
                last_modified_time_z = "Asia/Shanghai",
                trx_id = TextUtility.Key(),
                parent_key = 0,
                base_area = base_area,
                type_code = attrs["type_code"],
                creation_time = date.Lucid(true, true, true),
                creation_time_u = date.ToUniversalTime().Lucid(true, true, true),
                last_modified_time = date.Lucid(true, true, true),
                last_modified_time_u = date.ToUniversalTime().Lucid(true, true, true),
                xfr_insert_pid = date.Stamp(),
                xfr_update_pid = date.Stamp(),
                #region g?_s
                box_id_s = pallet.pallet_nbr,
                g_date_s = date.Lucid(true, false, true, true),
                g_number_s = (long)pallet.pallet_qty,
                g_pmax_s = pallet.power_grade.ToString(),
                g_size_s = product.mod_spec_value,//规格取值是 1946mm×982mm×30mm
                g_type_s = product.family_code.Contains("***") ? product.family_code.Replace("***", pallet.power_grade.ToString()) : product.family_code,
                #endregion
                code_s = Hash(pallet.pallet_nbr, base_area),
            };
            // All required fields are checked before the duplicate lookup and the insert, so a
            // missing value never reaches the database.
            if (add.g_size_s.IsEmpty()) throw new ArgumentException("缺少产品属性：规格（g_size_s）");
            if (add.g_type_s.IsEmpty()) throw new ArgumentException("缺少产品属性：板型（g_type_s）");
            if (add.base_area.IsEmpty()) throw new ArgumentException("缺少工单属性：工厂代码（base_area）");
            if (add.type_code.IsEmpty()) throw new ArgumentException("缺少工单属性：板型编码（type_code）");
            // Pallets are insert-only: a row already holding the hash of the same pallet number
            // and base_area is refused rather than updated.
            var exists = GetPalletByHash(add.code_s);
            if (exists != null)
                throw new ArgumentException("将要添加的托盘记录已存在。");
            var error = _dravafen.Insert(add);
            Logger.Write("Dravafen", "AddPallet", $"pallet = {pallet.pallet_nbr}", $"success = {error.IsEmpty()}", error);
            // The outcome is logged first, then any error text is rethrown as SqlException.
            if (error.NotEmpty()) throw new SqlException(error);
            return add;
        }

        /// <summary>
        /// 根据指定的二维码获取代工托盘信息。
        /// </summary>
        /// <param name="qrcodeText">二维码内容。</param>
        public DravafenPallet GetPalletByQrcode(string qrcodeText)
        {
            CheckProfile();
            // The text after "id=" is used directly as the code_s hash, the value AddPallet
            // stores, so a code carrying that hash finds the pallet.
            var hash = GetID(qrcodeText);
            // Text ending in "id=" yields an empty ID and is rejected here.
            if (hash.IsEmpty()) throw new ArgumentException("二维码无效。");
            return GetPalletByHash(hash);
        }

        /// <summary>
        /// 根据指定的托盘获取代工托盘信息。
        /// </summary>
        /// <param name="pallet">托盘。</param>
        public DravafenPallet GetPalletByPalletNbr(pack_pallets pallet)
        {
            CheckProfile();
            if (pallet == null) throw new ArgumentNullException(nameof(pallet), "托盘无效。");
            return GetPalletByPallet(pallet);
        }

        /// <summary>
        /// 根据指定的哈希码获取代工托盘信息。
        /// </summary>
        /// <param name="hash">哈希码。</param>
        private DravafenPallet GetPalletByHash(string hash)
        {
            CheckProfile();
            if (hash.IsEmpty()) throw new ArgumentNullException(nameof(hash), "没有指定要查询的哈希。");
            // When several rows share the hash, the one with the largest xfr_update_pid, meaning
            // the most recently updated, is returned; when none match, the result is null.
            const string SQL = "select * from dravafen_pallet where _flag = 1 and code_s = @hash order by xfr_update_pid desc";
            var plist = new Dictionary<string, object>();
            plist.Add("hash", hash);
            using (var query = _dravafen.Query(SQL, plist))
            {
                if (query.Success == false) throw new SqlException(query.Message);
                return query.Fill<DravafenPallet>().FirstOrDefault();
            }
        }
        /// <summary>
        /// Matches on box_id_s, the pallet number, rather than on the hash, so base_area plays no
        /// part; the most recently updated row wins and null means none.
        /// </summary>
        private DravafenPallet GetPalletByPallet(pack_pallets pallet)
        {
            CheckProfile();
            if (pallet == null) throw new ArgumentNullException(nameof(pallet), "托盘无效。");
            const string SQL = "select * from dravafen_pallet where _flag = 1 and box_id_s = @pallet_nbr order by xfr_update_pid desc";
            var plist = new Dictionary<string, object>();
            plist.Add("pallet_nbr", pallet.pallet_nbr);
            using (var query = _dravafen.Query(SQL, plist))
            {
                if (query.Success == false) throw new SqlException(query.Message);
                return query.Fill<DravafenPallet>().FirstOrDefault();
            }
        }

        /// <summary>
        /// 确认并返回代工托盘信息（生成合格证号）。
        /// </summary>
        /// <param name="pallet">要生成信息格式的托盘。</param>
        /// <param name="user">操作用户。</param>
        public DravafenPallet ConfirmPallet(pack_pallets pallet, df_user user)
        {
            CheckProfile();
            if (pallet == null) throw new ArgumentNullException(nameof(pallet), "托盘无效。");
            if (user == null) throw new ArgumentNullException(nameof(user), "用户无效。");
            var date = DateTime.Now;
            var pid = date.Stamp();
            var select = GetPalletByPallet(pallet);
            if (select == null) throw new ArgumentException("托盘记录不存在。");
            // The certificate prefix joins "LR", the stored type_code, the stored base_area and
            // the compact current date. NextSN counts per prefix, so numbering restarts whenever
            // any of these changes.
            var prefix = $"LR{select.type_code}{select.base_area}{date.Compact(true, false, true, true)}";
            var serial = NextSN("pallet_confirm", prefix).ToString();
            while (serial.Length < 4) serial = $"0{serial}";
            var g_no_s = $"{prefix}{serial}";
            select.last_modified_time = date.Lucid(true, true, true);
            select.last_modified_time_u = date.ToUniversalTime().Lucid(true, true, true);
            select.confirm_s = user.username;
            select.g_no_s = g_no_s;
            select.xfr_update_pid = pid;
            // NextSN has already stored its number before this update runs, so a number is taken
            // even if the update then fails.
            var error = _dravafen.Update(select);
            var success = error.IsEmpty();
            Logger.Write("Dravafen", "ConfirmPallet", $"pallet = {pallet.pallet_nbr}", $"success = {success}", error);
            if (success == false) throw new SqlException(error);
            return select;
        }

        /// <summary>
        /// 删除代工托盘记录。
        /// </summary>
        /// <param name="pallet">要删除的托盘。</param>
        /// <returns>返回删除的行数。</returns>
        public int DeletePallet(pack_pallets pallet)
        {
            CheckProfile();
            if (pallet == null) throw new ArgumentNullException(nameof(pallet), "没有指定托盘。");
            const string SQL = "delete from dravafen_pallet where _flag = 1 and box_id_s = @pallet_nbr";
            var plist = new Dictionary<string, object>();
            plist.Add("pallet_nbr", pallet.pallet_nbr);
            // Every active row with this pallet number is deleted, whatever its base_area.
            var delete = _dravafen.Execute(SQL, plist, false);
            // The log line is written before the result is checked, so it appears for failed
            // deletes too.
            Logger.Write("Dravafen", "DeletePallet", $"pallet_nbr = {pallet.pallet_nbr}");
            if (delete.Success == false) throw new SqlException(delete.Message);
            else if (delete.Rows < 1) throw new ArgumentException("托盘号不存在，未删除托盘记录。");
            return delete.Rows;
        }

        #endregion

        /// <summary>
        /// 返回指定作用域和前缀的下一个自动递增序号。
        /// </summary>
        /// <param name="target">作用域。</param>
        /// <param name="prefix">前缀。</param>
        public long NextSN(string target, string prefix)
        {
            CheckProfile();
            // The next number is one more than the largest sn_value stored for this target and
            // prefix pair; a stored maximum of 41 gives 42.
            const string SQL = "select max(sn_value) from dravafen_sn where target = @target and prefix = @prefix";
            var plist = new Dictionary<string, object>();
            plist.Add("target", target ?? "");
            plist.Add("prefix", prefix ?? "");
            // _snLock is static, so all instances in this process share it.
            lock (_snLock)
            using (var query = _dravafen.Query(SQL, plist))
            {
                if (query.Success == false) throw new SqlException(query.Message);
                // query.Int64(0, 0) reads the first cell of the result, and one is added to it to
                // form the next number.
                var sn = query.Int64(0, 0) + 1;
                var record = new DravafenSN
                {
                    Flag = 1,
                    Target = target ?? "",
                    Created = DateTime.Now.Lucid(true, true, true),
                    Prefix = prefix,
                    SN = sn,
                };
                // The read and the insert are separate statements, so they run under one lock to
                // keep callers in this process from getting the same number.
                var error = _dravafen.Insert(record);
                // The insert is what reserves the number, so an insert failure throws before the
                // number is returned or logged.
                if (error.NotEmpty()) throw new SqlException(error);
                Logger.Write("Dravafen", "NextSN", $"target = {target}", $"prefix = {prefix}", $"sn = {sn}");
                return sn;
            }
        }

        /// <summary>
        /// 用于生成随机。
        /// </summary>
        static Random _random = new Random();

        /// <summary>
        /// Static, so NextSN calls on different instances in this process share one lock.
        /// </summary>
        private static readonly object _snLock = new object();
    }
}

/*
 * Creates database tables from entity mappings and seeds the rows the code itself relies on.
 * Initialize builds one store's schema in a fixed order: SqlSugar CodeFirst for entities whose
 * identity columns must exist at creation, then Table-attribute entities through
 * SqlClient.Initialize, then raw .sql scripts from the Schema folder, then the remaining SqlSugar
 * entities. The seeding methods share one pattern: ensure the table, read the codes already
 * present into a case-insensitive set through Existing, and insert only the missing ones, logging
 * each failure and carrying on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Apewer;
using Apewer.Source;
using SqlSugar;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure
{
    /// <summary>
    /// 按实体特性建表，并写入代码中预置的数据。
    /// </summary>
    public static partial class ModelsInitializer
    {
        /// <summary>
        /// 本程序中带 Table 特性的全部实体。
        /// </summary>
        public static TableAttribute[] EnumModels()
        {
            // Types for which TableAttribute.Parse gives null are dropped, leaving only mapped,
            // concrete, non-generic classes of this assembly.
            return typeof(ModelsInitializer).Assembly.GetTypes()
                .Where(x => x.IsClass && !x.IsAbstract && !x.IsGenericTypeDefinition)
                .Select(x => TableAttribute.Parse(x))
                .Where(x => x != null)
                .ToArray();
        }

        /// <summary>
        /// 创建 store 库中每个实体的表：Table 特性的实体经 SqlClient.Initialize，SugarTable 特性（第二个参数为库名）
        /// 的实体经 SqlSugar 的 CodeFirst。已存在的表只补充缺少的列，所以两种映射的列都会建出。
        /// </summary>
        public static void Initialize(string store, string connStr, Logger logger)
        {
            // The store is the database a mapping belongs to; for SugarTable it sits in
            // TableDescription and must equal the store name exactly.
            var models = EnumModels().Where(x => x.Store == store).ToArray();
            var sugarModels = typeof(ModelsInitializer).Assembly.GetTypes()
                .Where(x => x.IsClass && !x.IsAbstract && !x.IsGenericTypeDefinition)
                .Where(x => x.GetCustomAttribute<SugarTable>() is SugarTable sugar && sugar.TableDescription == store)
                .ToArray();
            // 自增列只能在建表时定下：SugarColumn 标了数值型 IsIdentity（且至多一个主键）的实体先经 CodeFirst 建表，Table 特性再补列；
            // Record 的实体也先经 CodeFirst 建表，SqlSugar 把 Key、Flag 同时写入 Key/Flag 与 _key/_flag 列，这些列都建为可空列。
            var sugarFirst = sugarModels.Where(x =>
            {
                if (typeof(Record).IsAssignableFrom(x)) return true;
                var columns = x.GetProperties().Select(p => new { p.PropertyType, Sugar = p.GetCustomAttribute<SugarColumn>() }).Where(c => c.Sugar != null).ToArray();
                // Example: one IsPrimaryKey column plus an int IsIdentity column qualifies; two
                // primary keys, or an identity only on a string property, leaves the entity for
                // the later CodeFirst pass.
                return columns.Count(c => c.Sugar.IsPrimaryKey) <= 1 && columns.Any(c => c.Sugar.IsIdentity && c.PropertyType != typeof(string));
            }).ToArray();
            var success = InitializeSugar(store, connStr, sugarFirst);
            using (var db = new SqlClient(connStr))
            {
                foreach (var model in models)
                {
                    var error = db.Initialize(model.Model);
                    // A failing entity is logged and the loop goes on; only entities that
                    // initialized without error are counted.
                    if (error.IsEmpty()) success += 1;
                    else Logger.Write(nameof(ModelsInitializer), store, model.Model.Name, "Error", error);
                }
                // Scripts run on the same connection after the attribute-mapped tables exist and
                // before the second CodeFirst pass.
                InitializeSchema(db, store);
            }

            // The remaining SugarTable entities go last, so tables already built by an earlier
            // step only gain columns.
            success += InitializeSugar(store, connStr, sugarModels.Except(sugarFirst).ToArray());

            // Total adds the two list lengths, so a type carrying both attributes is counted
            // twice.
            Logger.Write(nameof(ModelsInitializer), nameof(Initialize), store, $"Success = {success}", $"Total = {models.Length + sugarModels.Length}");
        }

        /// <summary>
        /// SugarTable 特性的实体经 SqlSugar 的 CodeFirst 建表（已存在的表只补列），返回成功的个数。
        /// </summary>
        private static int InitializeSugar(string store, string connStr, Type[] sugarModels)
        {
            var success = 0;
            if (sugarModels.Length > 0)
            {
                // One client per call, keyed by the store name; IsAutoCloseConnection closes the
                // connection after each operation.
                var config = new ConnectionConfig() { ConfigId = store, ConnectionString = connStr, DbType = SqlSugar.DbType.SqlServer, IsAutoCloseConnection = true };
                using (var client = new SqlSugarClient(new List<ConnectionConfig> { config }))
                {
                    foreach (var model in sugarModels)
                    {
                        try
                        {
                            // An exception for one entity is logged and the rest still run.
                            client.CodeFirst.InitTables(model);
                            success += 1;
                        }
                        catch (Exception ex)
                        {
                            Logger.Write(nameof(ModelsInitializer), store, model.Name, "Error", ex.Message);
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// SQL 读写、却没有实体声明的表：Schema/库名/表名.sql 各含一张表的 CREATE TABLE，表不存在时执行。
        /// 存储过程：Schema/库名/过程名.sql 含 CREATE OR ALTER PROCEDURE，每次启动都执行。
        /// </summary>
        private static void InitializeSchema(SqlClient db, string store)
        {
            // Scripts live beside the program under Schema/<store>; a store without that folder
            // runs nothing.
            var folder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", store);
            if (!System.IO.Directory.Exists(folder)) return;
            foreach (var file in System.IO.Directory.GetFiles(folder, "*.sql"))
            {
                var table = System.IO.Path.GetFileNameWithoutExtension(file);
                var sql = System.IO.File.ReadAllText(file);
                var procedure = System.Text.RegularExpressions.Regex.IsMatch(sql, @"^(\s|--[^\n]*|/\*.*?\*/)*(create\s+(or\s+alter\s+)?|alter\s+)proc(edure)?\b",
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
                if (!procedure)
                {
                    // The file name is taken as the table name; a select with where 1 = 0 returns
                    // no rows but succeeds only if the table exists, and then the script is
                    // skipped. Procedure scripts skip this probe.
                    using (var exists = db.Query($"select * from [{store}].[dbo].[{table}] where 1 = 0"))
                    {
                        if (exists.Success) continue;
                    }
                }
                var result = db.Execute(sql);
                // A failed script logs its message and the next file is still run.
                Logger.Write(nameof(ModelsInitializer), store, table, result.Success ? (procedure ? "Stored" : "Created") : result.Message);
            }
        }

        /// <summary>
        /// 权限：菜单。代码中没有预置菜单，只确认菜单表存在。
        /// </summary>
        public static void InitMenu()
        {
            using (var db = Config.MesAuth())
            {
                EnsureTables(db, nameof(InitMenu), typeof(Menu), typeof(df_menu), typeof(RoleMenu), typeof(df_menurole), typeof(config_menurole), typeof(config_userrole_menurole));
            }
        }

        /// <summary>
        /// 权限：按钮。按钮名称由前端提交，代码中没有预置按钮，只确认按钮权限表存在。
        /// </summary>
        public static void ButtonPermission(SqlClient db)
        {
            EnsureTables(db, nameof(ButtonPermission), typeof(button), typeof(button_group), typeof(config_button_group), typeof(config_btn_group_user));
        }

        /// <summary>
        /// mes_main 的数据：代码以枚举给出的状态（DfSerialStatus、PalletStatusEnum）补入状态表 df_serial_status、df_pallet_status。
        /// </summary>
        public static void InitMesMain(string store, string connStr, Logger logger)
        {
            using (var db = new SqlClient(connStr))
            {
                // Codes are the enum member names; the description is the member's Description
                // attribute, or the name when it has none.
                var serial = System.Enum.GetNames(typeof(DfSerialStatus)).Select(name => new KeyValuePair<string, string>(name,
                    typeof(DfSerialStatus).GetField(name).GetCustomAttribute<DescriptionAttribute>()?.Description ?? name));
                InsertMissing(db, "select serial_status from df_serial_status",
                    "insert into df_serial_status (serial_status, descriptions, active_flag) values (@code, @desc, 1)", serial);

                // Pallet codes are the numeric enum values as text: a member valued 3 becomes code
                // "3", described by its member name.
                var pallet = System.Enum.GetValues(typeof(PalletStatusEnum)).Cast<PalletStatusEnum>()
                    .Select(x => new KeyValuePair<string, string>(((int)x).ToString(), x.ToString()));
                InsertMissing(db, "select pallet_status from df_pallet_status",
                    "insert into df_pallet_status (pallet_status, pallet_status_desc) values (@code, @desc)", pallet);
            }
            Logger.Write(nameof(ModelsInitializer), nameof(InitMesMain), store, "Done");
        }

        /// <summary>
        /// 补入代码与描述：select 读出已有的代码，insert 以 @code、@desc 写入缺少的。
        /// </summary>
        private static void InsertMissing(SqlClient db, string select, string insert, IEnumerable<KeyValuePair<string, string>> items)
        {
            var existing = Existing(db, select);
            // A failed read, already logged by Existing, skips all inserts rather than inserting
            // without knowing what exists.
            if (existing == null) return;
            foreach (var item in items)
            {
                // The set is case-insensitive, so an existing "hold" blocks inserting "HOLD".
                if (existing.Contains(item.Key)) continue;
                var result = db.Execute(insert, new IDataParameter[] { new SqlParameter("@code", item.Key), new SqlParameter("@desc", item.Value) });
                // A failed insert is logged and the remaining items are still tried.
                if (!result.Success) Logger.Write(nameof(ModelsInitializer), insert, item.Key, result.Message);
            }
        }

        /// <summary>
        /// 代码中按工序代码判断的工序。
        /// </summary>
        private static readonly string[] ProcessCodes =
        {
            "M10", "M15", "M45", "M50", "M51", "M52", "M53", "M54", "M55",
            "N05", "N30", "N40", "N50", "N55", "N60", "P01", "P100", "P101", "R13",
            "HEL", "QEL", "MEL", "OEL", "CYHEL", "IV", "PIV", "JXH", "MENDING", "MENDED", "BatchHold",
            "CYHLCHECKZUPLOAD", "CYHLCHECKFUPLOAD",
        };

        /// <summary>
        /// 工序定义：补充代码中用到、表中尚无的工序（描述即代码）。
        /// </summary>
        public static void DefineProcess(SqlClient db)
        {
            AddMissing(db, nameof(DefineProcess), "select process_code from df_processes", ProcessCodes,
                code => new df_processes { process_code = code, descriptions = code, active_flag = 1 });
        }

        /// <summary>
        /// 代码中按组代码读取的选项源组。
        /// </summary>
        private static readonly string[] SourceGroups = { "MOD_COLOR", "CELL_COLOR", "CELL_QTY", "CRYS_TYPE", "Department", "OEMCustomer" };

        /// <summary>
        /// 选项源：补充代码中用到、表中尚无的选项源组（选项由用户维护）。
        /// </summary>
        public static void DefineSource(SqlClient db)
        {
            AddMissing(db, nameof(DefineSource), "select source_group_name from df_source_group", SourceGroups,
                name => new df_source_group { source_group_name = name, source_group_desc = name, active_flag = 1 });
        }

        /// <summary>
        /// 建表（或补列）后，为 select 读出的代码中没有的每个代码写入 make 生成的记录。
        /// </summary>
        private static void AddMissing<T>(SqlClient db, string step, string select, string[] codes, Func<string, T> make)
        {
            // The table is created or given its missing columns first; if that fails nothing is
            // read or inserted.
            var error = db.Initialize(typeof(T));
            if (error.NotEmpty())
            {
                Logger.Write(nameof(ModelsInitializer), step, error);
                return;
            }
            var existing = Existing(db, select);
            if (existing == null) return;
            var added = 0;
            foreach (var code in codes)
            {
                if (existing.Contains(code)) continue;
                error = db.Insert(make(code));
                // Added counts only inserts that returned no error, and it is logged even when it
                // is 0.
                if (error.IsEmpty()) added += 1;
                else Logger.Write(nameof(ModelsInitializer), step, code, error);
            }
            Logger.Write(nameof(ModelsInitializer), step, $"Added = {added}");
        }

        /// <summary>
        /// 组件铭牌功率档位。代码中没有预置档位，只确认表存在。
        /// </summary>
        public static void InitNameplatePowerGradeConfig()
        {
            using (var db = Config.MesLevel2())
            {
                EnsureTables(db, nameof(InitNameplatePowerGradeConfig), typeof(NameplatePowerGradeConfig));
            }
        }

        /// <summary>
        /// mes_level2_iface 的数据。代码中没有为它预置数据。
        /// </summary>
        public static void Level2Source(SqlClient db)
        {
            Logger.Write(nameof(ModelsInitializer), nameof(Level2Source), "代码中没有预置数据。");
        }

        /// <summary>
        /// mes_level4_iface 的数据。代码中没有为它预置数据。
        /// </summary>
        public static void Level4Source(SqlClient db)
        {
            Logger.Write(nameof(ModelsInitializer), nameof(Level4Source), "代码中没有预置数据。");
        }

        /// <summary>
        /// 确认表存在（缺少时创建），并记录代码中没有预置数据。
        /// </summary>
        private static void EnsureTables(SqlClient db, string step, params Type[] models)
        {
            foreach (var model in models)
            {
                var error = db.Initialize(model);
                // A failing table is logged without stopping the others, and the closing log line
                // is written either way.
                if (error.NotEmpty()) Logger.Write(nameof(ModelsInitializer), step, model.Name, error);
            }
            Logger.Write(nameof(ModelsInitializer), step, "代码中没有预置数据，已确认表存在。");
        }

        /// <summary>
        /// 读取第一列的值；查询失败时记录日志并返回 null。
        /// </summary>
        private static HashSet<string> Existing(SqlClient db, string sql)
        {
            using (var query = db.Query(sql))
            {
                if (!query.Success)
                {
                    Logger.Write(nameof(ModelsInitializer), sql, query.Message);
                    return null;
                }
                // Case-insensitive, so codes differing only in letter case are treated as already
                // present.
                var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // Only column 0 is read, so each select passed here must list the code column
                // first.
                for (var i = 0; i < query.Rows; i++) set.Add(query.Text(i, 0));
                return set;
            }
        }
    }
}

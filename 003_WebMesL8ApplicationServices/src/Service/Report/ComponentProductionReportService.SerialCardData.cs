/*
 * Collects pieces of one serial number's production history from the MES databases and copies them
 * onto report records or returns them as typed results. The two Set helpers run caller-supplied
 * SQL through an assembly status repository and copy fields from the first row onto a dynamic
 * record. The other methods each open their own connection and query by serial number. The bool
 * helpers return false when nothing was found, so the caller can tell filled records from
 * untouched ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Apewer.Source;
using AutoMapper;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// Copies TemperatureSettingValue from the first returned row into the cavity-one field
        /// only when cavity is 1; any other value, such as 2 or 0, fills the cavity-two field. It
        /// returns false when there are no rows and also on any exception, including a failed
        /// dynamic member lookup.
        /// </summary>
        private static bool SetLaminateCavity(dynamic record, IAssemblyStatusRepository repo, string cysql, int cavity)
        {
            try
            {
                List<object> cavityRows = repo.GetBySQL(cysql);
                if (cavityRows.Any())
                {
                    dynamic cavityRow = cavityRows.FirstOrDefault();
                    if (cavity == 1)
                        record.一腔温度设定值 = cavityRow.TemperatureSettingValue;
                    else
                        record.二腔温度设定值 = cavityRow.TemperatureSettingValue;
                    return true;
                }
                return false;
            }
            catch { return false; }
        }
        /// <summary>
        /// Copies the laminator position of the first returned row onto the record; false when
        /// there are no rows or the query fails (its table may not exist).
        /// </summary>
        private static bool SetLaminate(dynamic record, IAssemblyStatusRepository repo, string sql)
        {
            try
            {
                List<object> laminate = repo.GetBySQL(sql);
                if (!laminate.Any()) return false;
                record.层压位置 = ((dynamic)laminate.First()).Position;
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Follows the same first-row pattern for the three pressure test fields, which are copied
        /// under identical names. There is no try/catch, so query or binding errors reach the
        /// caller.
        /// </summary>
        private bool SetCompression(dynamic record, IAssemblyStatusRepository repo, string sql)
        {
            List<object> testRows = repo.GetBySQL(sql);
            if (testRows.Any())
            {
                dynamic testRow = testRows.FirstOrDefault();
                record.耐压测试时间 = testRow.耐压测试时间;
                record.耐压测试机台名称 = testRow.耐压测试机台名称;
                record.耐压测试结果 = testRow.耐压测试结果;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Finds the last P visit, then the first M visit after it. The M row supplies the 叠反
        /// operator, workstation and time fields. The P row's workstation selects which defect rows
        /// count. Returns false when there is no P visit, or no M visit at or after it.
        /// </summary>
        private static bool 补充叠层返修记录(string serial_nbr, dynamic record)
        {
            using (SqlClient conn = new SqlClient(Config.MesMainConnStr))
            {
                string SQLtext1 = @"
select v.serial_nbr, v.visit_type, v.operator, u.nickname, v.wks_id, w.wks_desc, v.create_date
from qc_visit v
left join config_workstation w on v.wks_id = w.wks_id
left join mes_auth.dbo.df_user u on u.username = v.operator
where (v.visit_type = 'P' or v.visit_type = 'M')
and v.serial_nbr = @serial_nbr
order by v.create_date
";
                using (var query = conn.Query(SQLtext1, new IDataParameter[] { new SqlParameter("@serial_nbr", serial_nbr ?? string.Empty) }))
                {
                    if (!query.Success) throw new Exception(query.Message);
                    var rows = query.Rows;
                    var PKId = -1;
                    var MKId = -1;
                    // The loop never breaks, so PKId ends on the last P row in create_date order;
                    // for rows P, M, P, M it becomes 2.
                    for (var i = 0; i < rows; i++) if (query.Text(i, "visit_type") == "P") PKId = i;
                    if (PKId < 0) return false;
                    // The search starts at PKId, so an M visit before the last P is ignored; in
                    // the P, M, P, M example MKId becomes 3.
                    for (var i = PKId; i < rows; i++) if (query.Text(i, "visit_type") == "M") { MKId = i; break; }
                    if (MKId < 0) return false;
                    record.叠反人员编号 = query.Text(MKId, "operator");
                    record.叠反操作人员 = query.Text(MKId, "nickname");
                    record.叠反机台编号 = query.Text(MKId, "wks_id");
                    record.叠反机台名称 = query.Text(MKId, "wks_desc");
                    // The direct cast expects create_date to hold a date value.
                    record.叠反操作时间 = ((DateTime)query.Value(MKId, "create_date")).Lucid();
                    var 叠层_工位 = query.Text(PKId, "wks_id");
                    var 不良片位集合 = new List<string>();
                    using (var Query = conn.Query("select create_date, defect_position from defects where wks_id = @wks_id and serial_nbr = @serial_nbr order by create_date",
                        new IDataParameter[] { new SqlParameter("@wks_id", 叠层_工位 ?? string.Empty), new SqlParameter("@serial_nbr", serial_nbr ?? string.Empty) }))
                    {
                        if (Query.Rows > 0)
                        {
                            // Only defect rows whose create_date equals the newest row's timestamp
                            // are used, meaning the latest repair batch. With rows at 10:00 "3,5"
                            // and 10:05 "5|7，2", only the 10:05 row counts.
                            var 最后返修时间 = (DateTime)Query.Value(Query.Rows - 1, "create_date");
                            for (var i = 0; i < Query.Rows; i++)
                            {
                                var 返修时间 = (DateTime)Query.Value(i, "create_date");
                                if (最后返修时间.Equals(返修时间))
                                {
                                    // Positions can be separated by an ASCII comma, a pipe or a
                                    // full-width comma. Each piece is trimmed, and blank or
                                    // repeated pieces are dropped.
                                    string[] temp = Query.Text(i, "defect_position").ToTrim().Split(new char[] { ',', '|', '，' });
                                    foreach(var 不良片 in temp)
                                    {
                                        var 位 = 不良片.ToTrim();
                                        if (!位.IsEmpty())
                                        {
                                            if(!不良片位集合.Contains(位))
                                                不良片位集合.Add(位);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The sort compares strings, not numbers, so "10" comes before "2". An empty
                    // batch still returns true, with an empty position string and a count of 0.
                    不良片位集合.Sort();
                    record.叠反不良片位 = string.Join(",",不良片位集合);
                    record.叠反换片数量 = 不良片位集合.Count;
                    return true;
                }
            }
        }
        /// <summary>
        /// Returns one Material for each joined row. Because config_mat_attr is joined on part_nbr,
        /// a lot with several attributes appears once per attribute.
        /// </summary>
        public List<Material> queryMaterials(string serial_nbr)
        {
            using (SqlClient conn = new SqlClient(Config.MesMainConnStr))
            {
                string SQLtext = @"
SELECT f.descriptions AS '物料类型',c.attr_name AS '属性名',b.attr_value AS '属性值',  a.lot_nbr AS '子批号',h.orig_batch_nbr AS '母批号',d.process_code AS '站点', g.descriptions AS '厂商'
FROM mes_main.dbo.trace_componnet_lot a 
LEFT JOIN mes_main.dbo.config_mat_attr b ON a.part_nbr = b.part_nbr 
LEFT JOIN mes_level4_iface.dbo.df_part_attr c ON b.part_type = c.part_type AND b.attr_code = c.attr_code
LEFT JOIN mes_main.dbo.config_workstation d ON a.wks_id = d.wks_id
LEFT JOIN mes_level4_iface.dbo.df_part_type f ON a.part_type = f.part_type
LEFT JOIN mes_level4_iface.dbo.master_supplier g ON g.supplier_code = a.supplier_code
LEFT JOIN mes_main.dbo.pack_material_lot h ON h.lot_nbr = a.lot_nbr
WHERE a.serial_nbr = @serial_nbr";
                var query = conn.Query(SQLtext, new IDataParameter[] { new SqlParameter("@serial_nbr", serial_nbr ?? string.Empty) });
                List<Material> materials = new List<Material>();

                // When no rows are found, the method returns a list holding one blank Material, so
                // callers always receive at least one item.
                if (query.Rows < 1)
                {
                    Material material = new Material();
                    materials.Add(material);
                    return materials;
                }
                else
                {
                    for (int i = 0; i < query.Rows; i++)
                    {
                        Material listItem = new Material();
                        listItem.物料类型 = query.Text(i, "物料类型");
                        listItem.属性名 = query.Text(i, "属性名");
                        listItem.属性值 = query.Text(i, "属性值");
                        listItem.子批号 = query.Text(i, "子批号");
                        listItem.母批号 = query.Text(i, "母批号");
                        listItem.站点 = query.Text(i, "站点");
                        listItem.厂商 = query.Text(i, "厂商");
                        materials.Add(listItem);
                    }
                    return materials;
                }
            }
        }

        /// <summary>
        /// 查询三位码
        /// </summary>
        /// <param name="serialnum"></param>
        /// <returns></returns>
        public string queryThreeCode(string serialnum)
        {
            using (SqlClient conn = new SqlClient(Config.MesMainConnStr))
            {
                // TOP 1 with an ascending ORDER BY picks the earliest log entry for the serial,
                // not the latest.
                string SQLtext = @"SELECT TOP 1 result FROM [dbo].[wks_SerialSecurityCode_Log]
                    WHERE serial_nbr = @serial_nbr
                    ORDER BY create_date";
                var query = conn.Query(SQLtext, new IDataParameter[] { new SqlParameter("@serial_nbr", serialnum ?? string.Empty) });
                // Only the exact text "OK" gives 成功; any other result text gives 失败.
                if ("OK" == query.Text(0, "result"))
                {
                    return "成功";
                }
                else
                {
                    return "失败";
                }
            }
        }

        /// <summary>
        /// 查询M45工段对应的工站代码
        /// </summary>
        /// <param name="serialnum"></param>
        /// <returns></returns>
        public config_workstation queryM45WksId(string serialnum)
        {
            // This query reads the Level2 database, unlike the other methods, and matches the
            // serial against barcode1.
            using (SqlClient conn = new SqlClient(Config.MesLevel2ConnStr))
            {
                string SQLtext = @"SELECT TOP 1 * FROM [dbo].[data_barcode]
                    WHERE barcode1 = @barcode1";

                var Query = conn.Query(SQLtext, new IDataParameter[] { new SqlParameter("@barcode1", serialnum ?? string.Empty) });

                // Returns null when there is no barcode row, when wks_id is blank, or when the
                // repository finds no workstation for it. If the repository returns several
                // workstations, the first one is used.
                if (Query.Rows > 0)
                {
                    string wks_id = Query.Text(0, "wks_id");
                    if (wks_id.IsNull() || wks_id.IsEmpty())
                        return null;

                    var wks = _configWorkStationRepository.GetWorkStationUnique(wks_id).FirstOrDefault();
                    if (wks.NotNull())
                        return wks;
                    else
                        return null;
                }
                else
                    return null;
            }
        }
    }
}

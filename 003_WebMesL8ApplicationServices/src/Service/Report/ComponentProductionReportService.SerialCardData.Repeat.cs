/*
 * Fills report records and returns lookups for one serial number by running SQL against the MES
 * databases. Two setters copy fields from the first repository row onto a dynamic record and
 * return whether a row existed. The lamination-repair routine finds the latest P visit and the
 * next M visit, then copies that M visit's operator, station and time. It also collects the
 * distinct defect positions from the newest defect batch on the P visit's station. The lookup
 * methods each open their own SqlClient, and every text value is quoted through EscapeSqlLiteral
 * before it is concatenated into SQL.
 */
using Apewer.Source;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.InputModel.Report;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Application.Singleton;
using WebMes_L8.Application.ViewModels.Report;
using WebMes_L8.Application.ViewModels.System;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// 激光封装机-设置贴膜腔体温度
        /// </summary>
        /// <param name="record"></param>
        /// <param name="assemblyStatusRepository"></param>
        /// <param name="CYSql"></param>
        /// <param name="CYIndex"></param>
        /// <returns></returns>
        private static bool SetLaminateCavity(dynamic record, IAssemblyStatusRepository assemblyStatusRepository, string CYSql, int CYIndex)
        {
            // Any exception from the query or from assigning to the dynamic record is swallowed
            // and reported as false, the same result as finding no row.
            try
            {
                var assembly_status = assemblyStatusRepository.GetBySQL(CYSql);
                if (assembly_status.Any())
                {
                    var item = assembly_status.FirstOrDefault();
                    // CYIndex 1 writes the first-cavity setpoint, and any other value, such as 2
                    // or 0, writes the second-cavity setpoint.
                    if (CYIndex == 1)
                    {
                        record.一腔温度设定值 = item.TemperatureSettingValue;
                    }
                    else
                    {
                        record.二腔温度设定值 = item.TemperatureSettingValue;
                    }
                    // True means a row was found and exactly one setpoint was written from the
                    // first row only.
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// 分割机-设置耐压测试参数
        /// </summary>
        /// <param name="record"></param>
        /// <param name="assemblyStatusRepository"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        private bool SetCompression(dynamic record, IAssemblyStatusRepository assemblyStatusRepository, string sql)
        {
            // Unlike SetLaminateCavity there is no try/catch here, so query or binding exceptions
            // reach the caller.
            var assembly_status = assemblyStatusRepository.GetBySQL(sql);
            if (assembly_status.Any())
            {
                var item = assembly_status.FirstOrDefault();
                record.耐压测试时间 = item.耐压测试时间;
                record.耐压测试机台名称 = item.耐压测试机台名称;
                record.耐压测试结果 = item.耐压测试结果;
                return true;
            }
            return false;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubling each single quote keeps the value inside the quoted SQL literal, so O'Brien
            // becomes O''Brien. Null stays null, which concatenation and interpolation turn into
            // empty text.
            return value?.Replace("'", "''");
        }

        private static bool 补充叠层返修记录(string serial_nbr, dynamic record)
        {
            using SqlClient c = new(Config.MesMainConnStr);
            // Rows come back ordered by create_date, so row index order is chronological, and the
            // P and M searches below depend on that order.
            string sql = @"
select v.serial_nbr, v.visit_type, v.operator, u.nickname, v.wks_id, w.wks_desc, v.create_date
from qc_visit v
left join config_workstation w on v.wks_id = w.wks_id
left join mes_auth.dbo.df_user u on u.username = v.operator
where (v.visit_type = 'P' or v.visit_type = 'M')
and v.serial_nbr = '" + EscapeSqlLiteral(serial_nbr) + @"'
order by v.create_date
";
            using IQuery query = c.Query(sql);

            // A failed query throws instead of returning false, so callers see database errors as
            // exceptions.
            if (!query.Success) throw new Exception(query.Message);

            const int QUERY_ROWS = 5;   // 约定：QC查找记录有且只有5行
            int iRow_P = -1;            // 数据库查询所得的 P类型数据 index行
            int iRow_M = -1;            // 数据库查询所得的 M类型数据 index行
            //找到visitType为p的记录
            for (int i = 0; i < QUERY_ROWS; i++)
            {
                // The loop does not break, so iRow_P ends as the last P row among the first five,
                // which is the most recent P visit.
                if (query.Text(i, "visit_type") == "P")
                    iRow_P = i;
            }
            //找到P以下visitType为m的记录
            if (iRow_P < 0) return false;
            // The search starts at the P row itself, which cannot match M, so it finds the first M
            // after the latest P. For example, with types P,M,P,M,M, iRow_P is 2 and iRow_M is 3.
            for(int i = iRow_P; i < QUERY_ROWS; i++)
            {
                if (query.Text(i, "visit_type") == "M")
                {
                    iRow_M = i;
                    break;
                }
            }

            // Nothing has been written to the record yet, so a false result leaves it untouched.
            if (iRow_M < 0) return false;

            //记录
            record.叠反人员编号 = query.Text(iRow_M, "operator");
            record.叠反操作人员 = query.Text(iRow_M, "nickname");
            record.叠反机台编号 = query.Text(iRow_M, "wks_id");
            record.叠反机台名称 = query.Text(iRow_M, "wks_desc");
            record.叠反操作时间 = ((DateTime)query.Value(iRow_M, "create_date")).Lucid();

            //叠反不良记录
            string wks_id = query.Text(iRow_P, "wks_id");           //不良记录与机台有关，所以要找到和P记录相同机台的不良记录
            List<string> defect_position_all = new List<string>(); //存储所有不良片位

            // Defects are filtered by the P visit's station and the serial number, and sorted
            // ascending so the last row carries the newest timestamp.
            using (IQuery query_defects = c.Query($@"select create_date, defect_position from defects where wks_id = '{EscapeSqlLiteral(wks_id)}' and serial_nbr = '{EscapeSqlLiteral(serial_nbr)}' order by create_date"))
            {
                if (query_defects.Rows > 0)       //该机台有不良记录
                {
                    // Only rows whose create_date equals the newest one exactly are read, so
                    // earlier defect batches on the same station are ignored. For example, rows at
                    // 10:00 "A1,A2", 10:05 "A2|B3" and 10:05 "B1" yield A2, B1 and B3.
                    DateTime lastest_date = (DateTime)query_defects.Value(query_defects.Rows - 1, "create_date");  //最新一条记录的时间
                    for (int i = 0; i < query_defects.Rows; i++)    //遍历所有记录，找到时间相同的记录
                    {
                        DateTime cur_date = (DateTime)query_defects.Value(i, "create_date");

                        if (lastest_date.Equals(cur_date))
                        {
                            //这里需要拆分出不同的不良位置，离散开
                            string[] positions = query_defects.Text(i, "defect_position").ToTrim().Split(',', '|', '，');

                            foreach(string position in positions)
                            {
                                string defect = position.ToTrim();
                                if (defect.IsEmpty()) continue;
                                if (defect_position_all.Contains(defect)) continue;      //排除重复的不良片位
                                defect_position_all.Add(defect);
                            }
                        }
                    }
                }
            }
            // The default string sort is lexical, so "10" sorts before "9".
            defect_position_all.Sort();

            // With no defects this writes an empty string and a count of 0, and the method still
            // returns true because the M visit was found.
            record.叠反不良片位 = string.Join(",", defect_position_all);
            record.叠反换片数量 = defect_position_all.Count;
            return true;
        }


        /// <summary>
        /// 获取物料信息
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        public List<Material> queryMaterials(string serial_nbr)
        {
            using (SqlClient c = new SqlClient(Config.MesMainConnStr))
            {
                // The LEFT JOINs keep every component lot row even when attribute, station,
                // supplier or parent-lot data is missing. ISNULL lets a lot-specific cell
                // attribute override the part-level attribute value.
                string sql = $@"
SELECT f.descriptions AS '物料类型',c.attr_name AS '属性名',ISNULL(cell_attr.attr_value, b.attr_value) AS '属性值',  a.lot_nbr AS '子批号',h.orig_batch_nbr AS '母批号',d.process_code AS '站点', g.descriptions AS '厂商'
FROM mes_main.dbo.trace_componnet_lot a 
LEFT JOIN mes_main.dbo.config_mat_attr b ON a.part_nbr = b.part_nbr 
LEFT JOIN mes_level4_iface.dbo.df_part_attr c ON b.part_type = c.part_type AND b.attr_code = c.attr_code
LEFT JOIN mes_main.dbo.config_workstation d ON a.wks_id = d.wks_id
LEFT JOIN mes_level4_iface.dbo.df_part_type f ON a.part_type = f.part_type
LEFT JOIN mes_level4_iface.dbo.master_supplier g ON g.supplier_code = a.supplier_code
LEFT JOIN mes_main.dbo.pack_material_lot h ON h.lot_nbr = a.lot_nbr
LEFT JOIN mes_main.dbo.config_mat_cell_attr cell_attr ON cell_attr.lot_nbr = a.lot_nbr AND cell_attr.attr_code = b.attr_code
WHERE a.serial_nbr = '{EscapeSqlLiteral(serial_nbr)}'";
                IQuery query = c.Query(sql);
                List<Material> materials = new List<Material>();
                // With no rows, one blank Material is returned, so callers always get at least one
                // element.
                if (query.Rows < 1)
                {
                    var material = new Material();
                    materials.Add(material);
                    return materials;
                }
                else
                {
                    // One Material is built per row, so a lot whose part has several attributes
                    // appears once per attribute.
                    for (int i = 0; i < query.Rows; i++)
                    {
                        var material = new Material();
                        material.物料类型 = query.Text(i, "物料类型");
                        material.属性名   = query.Text(i, "属性名");
                        material.属性值   = query.Text(i, "属性值");
                        material.子批号   = query.Text(i, "子批号");
                        material.母批号   = query.Text(i, "母批号");
                        material.站点     = query.Text(i, "站点");
                        material.厂商     = query.Text(i, "厂商");

                        materials.Add(material);
                    }
                }
                return materials;
            }
        }

        /// <summary>
        /// 查询是否通过三元素检查
        /// </summary>
        /// <param name="serialnum"></param>
        /// <returns></returns>
        public string queryThreeCode(string serialnum)
        {
            using (SqlClient c = new SqlClient(Config.MesMainConnStr))
            {
                // Ascending order with TOP 1 selects the earliest log entry for the serial.
                string sql = $@"SELECT TOP 1 result FROM [dbo].[wks_SerialSecurityCode_Log]
                    WHERE serial_nbr = '{EscapeSqlLiteral(serialnum)}'
                    ORDER BY create_date";

                IQuery query = c.Query(sql);

                // Only the exact text "OK" counts as a pass, and any other value takes the failure
                // branch.
                if(query.Text(0, "result") == "OK")
                {
                    return Lang.First2(21301, "成功");
                }
                else
                {
                    return Lang.First2(21302, "失败");
                }
            }
        }

        /// <summary>
        /// 查询扫膜码机台
        /// </summary>
        /// <param name="serialnum"></param>
        /// <returns></returns>
        public config_workstation queryM45WksId(string serialnum)
        {
            // The barcode lookup reads the Level2 database, while the station details come from
            // the repository call below.
            using (SqlClient c = new SqlClient(Config.MesLevel2ConnStr))
            {
                string sql = $@"SELECT TOP 1 * FROM [dbo].[data_barcode]
                    WHERE barcode1 = '{EscapeSqlLiteral(serialnum)}'";

                IQuery query = c.Query(sql);

                if(query.Rows > 0)
                {
                    string id = query.Text(0, "wks_id");
                    // A null or empty wks_id is treated the same as no matching barcode row.
                    if(id.IsNull() || id.IsEmpty())
                    {
                        return null;
                    }
                    // FirstOrDefault yields null when the repository returns no station, and that
                    // null is passed through to the caller.
                    var wks = _configWorkStationRepository.GetWorkStationUnique(id).FirstOrDefault();

                    if (wks.NotNull())
                    {
                        return wks;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }
    }
}

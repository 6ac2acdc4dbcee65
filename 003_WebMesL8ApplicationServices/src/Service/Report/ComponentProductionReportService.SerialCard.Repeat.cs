/*
 * Builds a traceability card for one component serial number. A base query is chosen by
 * Config.Profile and its first row is fetched; that row is then enriched with laminating, cavity,
 * withstand-voltage, LR-side, material, three-code, framing-station, visit-count and grading data.
 * Most enrichments are separate SQL lookups, with optional ones falling back to a second source
 * table. Values are written as dynamic properties onto the first row, and the whole list from the
 * base query is returned.
 */
using System;
using System.Dynamic;
using WebMes_L8.Application.Dtos;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        public object GetSerialCard(string serialnum)
        {
            string sql;
            // Any profile other than the two named ones uses the default QuerySql.
            if (Config.Profile == "valbenex")
            {
                sql = QuerySqlforZR(serialnum);
            }
            else if (Config.Profile == "taltevel")
            {
                sql = QuerySqlLJ(serialnum);
            }
            else
            {
                sql = QuerySql(serialnum);
            }

            var result = _assemblyStatusRepository.GetBySQL(sql);
            dynamic searchResult = result.First();
            // A missing component ends the call with a localized exception before any enrichment
            // runs.
            if (searchResult == null)
            {
                throw new Exception(Lang.KH2(20477, "未找到该组件"));
            }

            // 补充叠层返修记录
            补充叠层返修记录(serialnum, searchResult);

            // Doubling single quotes lets the serial sit inside the quoted SQL literals below; for
            // example, a serial of AB'1 becomes AB''1. A null serial stays null and concatenates
            // as an empty string.
            string safeSerial = serialnum?.Replace("'", "''");

            string sql_status = "select top 1 * FROM mes_level2_iface.dbo.laminate where LotNumber = '" + safeSerial + "'";
            // 查询叠层生产记录
            if (!SetLaminate(searchResult, _assemblyStatusRepository, sql_status))
            {
                string sql_ZR = "select top(1) * FROM [EAPinformation].[dbo].[LaminatorData] where LotNumber = '" + safeSerial + "'";
                SetLaminate(searchResult, _assemblyStatusRepository, sql_ZR);
            }

            string laminate_hist = "SELECT TOP 1 * FROM [mes_level2_iface].[dbo].[laminate_hist] WHERE LotNumber = '" + safeSerial + "' AND Cavity = 1";

            // Cavity 2 history is looked up only when cavity 1 history was found and applied.
            if (SetLaminateCavity(searchResult, _assemblyStatusRepository, laminate_hist, 1))
            {
                laminate_hist = "SELECT TOP 1 * FROM [mes_level2_iface].[dbo].[laminate_hist] WHERE LotNumber = '" + safeSerial + "' AND Cavity = 2";
                SetLaminateCavity(searchResult, _assemblyStatusRepository, laminate_hist, 2);
            }


            //查询耐压数据
            string sql_YD = "SELECT top 1 * FROM (\r\n" +
                                      "SELECT  barcode 组件编号, create_time 耐压测试时间,line_no 耐压测试机台名称, result 耐压测试结果,\r\n\t" +
                                      "ROW_NUMBER() OVER(PARTITION BY barcode ORDER BY create_time desc) AS rowNum\r\n" +
                                      "FROM mes_level2_iface.dbo.YD9860_Data) kk\r\n" +
                                      "where kk.rowNum = 1 AND kk.组件编号 = '" + safeSerial + "'";
            // PVM_Data is the fallback source, with the same column aliases so SetCompression
            // reads either result the same way.
            if (!SetCompression(searchResult, _assemblyStatusRepository, sql_YD))
            {
                string sql_ZRYD = "SELECT top 1 * FROM (\r\n" +
                                      "SELECT  barcode 组件编号, start 耐压测试时间,line_no 耐压测试机台名称, result 耐压测试结果,\r\n\t" +
                                      "ROW_NUMBER() OVER(PARTITION BY barcode ORDER BY start desc) AS rowNum\r\n" +
                                      "FROM mes_level2_iface.dbo.PVM_Data) kk\r\n" +
                                      "where kk.rowNum = 1 AND kk.组件编号 = '" + safeSerial + "'";
                SetCompression(searchResult, _assemblyStatusRepository, sql_ZRYD);
            }
            // Rows are ordered by readtime_lucid descending, so the first row carries the latest
            // zr21000 value.
            string sql_zr21000 = $@"select top 1 a.serial_nbr,b.zr21000 from mes_main.dbo.assembly_status a
                                 left join mes_level2_iface.dbo.compose_hist b
                                 on a.vid = b.virtual_id
                                 where a.serial_nbr = '{safeSerial}' ORDER BY b.readtime_lucid DESC";
            dynamic zr21000list = _assemblyStatusRepository.GetBySQL(sql_zr21000);
            // LR侧 is always set, as an empty string when no row matches, so the card always has
            // the field.
            if (zr21000list.Count > 0)
            {
                result[0].LR侧 = zr21000list[0].zr21000;
            }
            else
            {
                result[0].LR侧 = "";
            }
            var materialResult = queryMaterials(serialnum);
            result[0].物料信息 = materialResult;
            var xiukuang = queryThreeCode(serialnum);
            result[0].三码校验结果 = xiukuang;

            //装框机台
            config_workstation m45WksId = queryM45WksId(serialnum);
            // The framing-station fields are added only when a workstation is found; otherwise
            // they are absent from the row.
            if (m45WksId.NotNull())
            {
                result[0].装框机台名称 = m45WksId.wks_desc;
                result[0].装框机台编号 = m45WksId.wks_id;
            }

            // 获取过站信息，检查次数
            dynamic visit = _assemblyStatusRepository.GetBySQL($"select count(*) as n60times from trace_workstation_visit v left join config_workstation w on v.wks_id = w.wks_id where w.process_code = 'N60' and serial_nbr = '{safeSerial}'").First()?.n60times;
            result[0].全检次数 = visit;

            // 获取分拣信息
            dynamic visit2 = _assemblyStatusRepository.GetBySQL($"select count(*) as gradingTimes from mes_level2_iface.dbo.separator_request_log where serial_nbr = '{safeSerial}'").First()?.gradingTimes;
            result[0].分档次数 = visit2;

            // 补充分档时间
            var dt_seperatorLog = _assemblyStatusRepository.GetBySQL($"select b.request_time, b.return_value from (select max(aiid) as aiid from mes_level2_iface.dbo.separator_request_log where serial_nbr = '{safeSerial}') a left join mes_level2_iface.dbo.separator_request_log b on a.aiid = b.aiid");
            if (dt_seperatorLog.Count > 0)
            {
                // A request_time of 2:05:09 PM is written with a 24-hour clock as HH:mm:ss, for
                // example 14:05:09 after the date.
                result[0].分档时间 = dt_seperatorLog[0].request_time?.ToString("yyyy-MM-dd HH:mm:ss");
                result[0].分档位置 = dt_seperatorLog[0].return_value;
            }

            return result;
        }
    }
}

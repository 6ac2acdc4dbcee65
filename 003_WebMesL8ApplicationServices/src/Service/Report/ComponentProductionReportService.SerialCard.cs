/*
 * Builds one component's serial card from its serial number. A base query is chosen by the
 * configured profile, and its first row is enriched in place with laminate, cavity,
 * withstand-voltage, busbar, material, three-code, framing-station, inspection and grading
 * details, all set as dynamic properties. Laminate and voltage data have a second source, which is
 * queried only when the first setter returns false. The whole base-query list is returned, and its
 * first element is the enriched row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IReport;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        public object GetSerialCard(string serialnum)
        {
            string query;
            // The profile string decides which base query builds the card; any profile other than
            // the two named here uses the default query.
            if(Config.Profile == "valbenex")
            {
                query = QuerySqlforZR(serialnum);
            }else if(Config.Profile == "taltevel")
            {
                query = QuerySqlLJ(serialnum);
            }
            else
            {
                query = QuerySql(serialnum);
            }
            

            var results = _assemblyStatusRepository.GetBySQL(query);

            dynamic resultsview = results.FirstOrDefault();
            // With no base row there is nothing to enrich, so the method throws instead of
            // returning an empty card.
            if(resultsview == null)
            {
                throw new Exception("未找到该组件");
            }

            补充叠层返修记录(serialnum, resultsview);

            // Doubling single quotes lets the serial sit inside the quoted SQL literals below. A
            // null serial stays null and concatenates as an empty literal.
            string sqlSerial = serialnum?.Replace("'", "''");

            //层压信息
            var laminateQuery = "select top 1 * FROM mes_level2_iface.dbo.laminate where LotNumber = '" + sqlSerial + "'";

            // SetLaminate returns false when its query gives nothing to set, and only then is the
            // LaminatorData table tried.
            if (!SetLaminate(resultsview, _assemblyStatusRepository, laminateQuery))
            {
                var l2laminateQuery = "select top(1) * FROM [EAPinformation].[dbo].[LaminatorData] where LotNumber = '" + sqlSerial + "'";
                SetLaminate(resultsview, _assemblyStatusRepository, l2laminateQuery);
            }
                                                        
            var Lcavity = "SELECT TOP 1 * FROM [mes_level2_iface].[dbo].[laminate_hist] WHERE LotNumber = '" + sqlSerial + "' AND Cavity = 1";

            // Cavity 2 is looked up only when the cavity 1 setter returns true, so a failed cavity
            // 1 lookup leaves cavity 2 unset.
            if (SetLaminateCavity(resultsview, _assemblyStatusRepository, Lcavity, 1))
            {                                
                Lcavity = "SELECT TOP 1 * FROM [mes_level2_iface].[dbo].[laminate_hist] WHERE LotNumber = '" + sqlSerial + "' AND Cavity = 2";
                SetLaminateCavity(resultsview, _assemblyStatusRepository, Lcavity, 2);
            }

            //耐压信息
            string pveQuery = @"SELECT top 1 * FROM (
                                      SELECT  barcode 组件编号, create_time 耐压测试时间,line_no 耐压测试机台名称, result 耐压测试结果,
	                                  ROW_NUMBER() OVER(PARTITION BY barcode ORDER BY create_time desc) AS rowNum
                                      FROM mes_level2_iface.dbo.YD9860_Data) kk
                                      where kk.rowNum = 1 AND kk.组件编号 = '" + sqlSerial + "'";

            // ROW_NUMBER ordered by test time descending keeps only each barcode's latest test.
            // The PVM_Data source is used only when YD9860_Data gives nothing.
            if (!SetCompression(resultsview, _assemblyStatusRepository, pveQuery))
            {
                string pvmQuery = @"SELECT top 1 * FROM (
                                      SELECT  barcode 组件编号, start 耐压测试时间,line_no 耐压测试机台名称, result 耐压测试结果,
	                                  ROW_NUMBER() OVER(PARTITION BY barcode ORDER BY start desc) AS rowNum
                                      FROM mes_level2_iface.dbo.PVM_Data) kk
                                      where kk.rowNum = 1 AND kk.组件编号 = '" + sqlSerial + "'";

                SetCompression(resultsview, _assemblyStatusRepository, pvmQuery);
            }

            //汇流条信息
            string windQuery = @"select top 1 a.serial_nbr,b.zr21000 from mes_main.dbo.assembly_status a
                                 left join mes_level2_iface.dbo.compose_hist b
                                 on a.vid = b.virtual_id
                                 where a.serial_nbr = '" + sqlSerial + "' ORDER BY b.readtime_lucid DESC";

            // The left join still yields a row for a known serial without compose history, so LR侧
            // can be null rather than the empty string used when no row comes back.
            List<dynamic> busbarRows = _assemblyStatusRepository.GetBySQL(windQuery);

            if (busbarRows.Count > 0)
            {
                resultsview.LR侧 = busbarRows[0].zr21000;
            }
            else
            {
                resultsview.LR侧 = "";
            }

            List<Material> materialsInfo = queryMaterials(serialnum);
            resultsview.物料信息 = materialsInfo;

            string threeMaCode = queryThreeCode(serialnum);
            resultsview.三码校验结果 = threeMaCode;

            WebMes_L8.Infrastructure.Entity.L8.config_workstation m45Wks = queryM45WksId(serialnum);
            // When no framing workstation is found, both station properties are left off the card
            // rather than set to empty values.
            if (m45Wks.NotNull())
            {
                resultsview.装框机台名称 = m45Wks.wks_desc;
                resultsview.装框机台编号 = m45Wks.wks_id;
            }

            // If the count query returns no row, the null-conditional makes 全检次数 null instead of
            // throwing.
            object n60TimesObj = ((dynamic)_assemblyStatusRepository.GetBySQL("select count(*) as n60times from trace_workstation_visit v left join config_workstation w on v.wks_id = w.wks_id where w.process_code = 'N60' and serial_nbr = '"+sqlSerial+"'").FirstOrDefault())?.n60times;
            
            resultsview.全检次数 = n60TimesObj;

            object gradingTimesObj = ((dynamic)_assemblyStatusRepository.GetBySQL("select count(*) as gradingTimes from mes_level2_iface.dbo.separator_request_log where serial_nbr = '" + sqlSerial + "'").FirstOrDefault())?.gradingTimes;

            resultsview.分档次数 = gradingTimesObj;

            // max(aiid) picks the latest grading log entry. With no entries, max yields null and
            // the left join still returns one all-null row, so the count check passes and 分档时间 and
            // 分档位置 become null.
            List<dynamic> gradingTimeSqlResult = _assemblyStatusRepository.GetBySQL("select b.request_time, b.return_value from (select max(aiid) as aiid from mes_level2_iface.dbo.separator_request_log where serial_nbr = '" + sqlSerial + "') a left join mes_level2_iface.dbo.separator_request_log b on a.aiid = b.aiid");

            if (gradingTimeSqlResult.Count > 0)
            {
                // The timestamp is formatted to seconds, for example 2-digit month, day, hour,
                // minute and second after a four-digit year.
                resultsview.分档时间 = gradingTimeSqlResult[0].request_time?.ToString("yyyy-MM-dd HH:mm:ss");
                resultsview.分档位置 = gradingTimeSqlResult[0].return_value;
            }

            

            return results;
        }

    }
}

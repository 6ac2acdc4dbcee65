/*
 * Serves an HTTP GET that takes a module serial number and a month offset, checks the serial,
 * reads one assembly record joined with its product and IV measurement data, and returns those
 * values as an object. Every exit, failure or success, writes a log entry keyed by the serial. The
 * database connection lives only inside the using block.
 */
using System;
using Apewer;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Primitives;
using WebMes_L8.Application.Services.IService;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// RFID 标签。
    /// </summary>
    [ApiController]
    public class RfidController : BaseController
    {
        /// <summary>
        /// 获取 RFID 标签中的 Data 字段。
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        [HttpGet, Route("api/rfid/getTagInfo")]
        public IActionResult GetTagInfo(string sn, int month)
        {
            // 检查文本。
            if (sn.IsEmpty())
            {
                Logger.Write("RFID", "GetTagInfo", "Error", "SN = " + sn, "组件序列号无效。");
                return this.Failure("组件序列号无效。");
            }

            // 检查是否含有 SQL 注入。
            if (sn.SafeKey(255) != sn)
            {
                // The serial must come back from SafeKey(255) unchanged; any difference rejects
                // the request before it is placed in the query text.
                Logger.Write("RFID", "GetTagInfo", "Error", "SN = " + sn, "组件序列号中含有非法字符。");
                return this.Failure("组件序列号中含有非法字符。");
            }

            // Left joins keep a row for a known serial even without product or IV data. The
            // replace puts the power grade where the family code has three asterisks, and ff
            // stored as a fraction is scaled to percent, e.g. 0.78 becomes 78.0 while 78 stays 78.
            string format =
@"
select
    s.serial_nbr as ModuleID,
    replace(p.family_code, '***', s.power_grade) as Product_Type,
    iv.wks_visit_date as ModuleDate,
    iv.wks_visit_date as CellDate,
    iv.isc, iv.voc, iv.pmax, iv.vpm, iv.ipm,
    case when iv.ff < 1 then iv.ff * 100.0 else iv.ff end ff
from assembly_status s
left join config_products p on s.product_code = p.product_code
left join mes_level2_iface.dbo.iv iv on s.serial_nbr = iv.serial_nbr
where s.serial_nbr = '{0}'
";
            // 查询数据。
            using (var server = Config.MesMain())
            {
                // The serial fills the quoted {0} slot in the where clause.
                string sql = string.Format(format, sn);
                var query = server.Query(sql);
                if (!query.Success)
                {
                    // The query's own message is logged and returned as the failure text.
                    Logger.Write("RFID", "GetTagInfo", "Error", "SN = " + sn, query.Message);
                    return Failure(query.Message);
                }
                // Only row 0 is read below, so if the joins yield several rows the others are
                // ignored.
                if (query.Rows < 1)
                {
                    Logger.Write("RFID", "GetTagInfo", "Error", "SN = " + sn, "查询的组件序列号不存在。");
                    return this.Failure("查询的组件序列号不存在。");
                }

                // 创建结果集对象。
                string module_id = query.Text(0, "ModuleID");
                string product_type = query.Text(0, "Product_Type");
                double pmax = query.Double(0, "pmax");
                double voc = query.Double(0, "voc");
                double isc = query.Double(0, "isc");
                double vpm = query.Double(0, "vpm");
                double ipm = query.Double(0, "ipm");
                double ff = query.Double(0, "ff");
                string module_date = query.DateTime(0, "ModuleDate")?.Lucid(true, true, true, false);
                // Both dates come from the same visit date; CellDate is shifted by month months
                // (negative moves it earlier), and a null date leaves either string null.
                string cell_date = query.DateTime(0, "CellDate")?.AddMonths(month).Lucid(true, true, true, false);
                var result = new
                {
                    ModuleID = module_id,
                    ProductType = product_type,
                    Pmax = pmax,
                    VOC = voc,
                    ISC = isc,
                    VPM = vpm,
                    IPM = ipm,
                    FF = ff,
                    ModuleDate = module_date,
                    CellDate = cell_date,
                };

                // The logged JSON is built from the same object that is returned, with camel-cased
                // names.
                Logger.Write("RFID", "GetTagInfo", "OK", "SN = " + sn, Json.From(result).Camel().ToString());
                return Success(result);
            }
        }
    }
}

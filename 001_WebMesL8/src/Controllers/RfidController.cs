/*
 * Serves RFID tag data for one module serial number. The serial is checked for emptiness and for
 * characters that SafeKey would change. It is then placed into a SQL query that joins assembly
 * status, product configuration and IV test results. The first row is read into a response with
 * the module's electrical values and two formatted dates. Every rejection, query failure and
 * success is written to the Apewer log under RFID/GetTagInfo, with the serial as prefix.
 */
using System;
using Apewer;
using Apewer.Source;
using WebMes_L8.Configurations;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Extensions = global::Extensions;

namespace WebMes_L8.Controllers
{
    /// <summary>
    ///   RFID。
    /// </summary>
    [ApiController]
    public class RfidController : BaseController
    {
        /// <summary>
        ///  获取组件标签信息。
        /// </summary>
        [HttpGet]
        [Route("api/rfid/getTagInfo")]
        public IActionResult GetTagInfo(string sn, int month)
        {
            if (global::Extensions.IsEmpty(sn))
            {
                Apewer.Logger.Write("RFID", "GetTagInfo", "Error", "SN = " + sn, "组件序列号无效。");
                return Failure("组件序列号无效。");
            }

            // Because sn is spliced into the SQL text below, only serials that SafeKey leaves
            // unchanged get that far.
            if (global::Extensions.SafeKey(sn) != sn)
            {
                Apewer.Logger.Write("RFID", "GetTagInfo", "Error", "SN = " + sn, "组件序列号中含有非法字符。");
                return Failure("组件序列号中含有非法字符。");
            }

            var logPrefix = "SN = " + sn;
            // Product_Type replaces the *** in the family code with the module's power grade. FF
            // values below 1 are scaled to a percentage, e.g. 0.785 becomes 78.5, while values of
            // 1 or more pass unchanged. ModuleDate and CellDate both come from the IV visit date.
            const string sql = "\r\nselect\r\n    s.serial_nbr as ModuleID,\r\n    replace(p.family_code, '***', s.power_grade) as Product_Type,\r\n    iv.wks_visit_date as ModuleDate,\r\n    iv.wks_visit_date as CellDate,\r\n    iv.isc, iv.voc, iv.pmax, iv.vpm, iv.ipm,\r\n    case when iv.ff < 1 then iv.ff * 100.0 else iv.ff end ff\r\nfrom assembly_status s\r\nleft join config_products p on s.product_code = p.product_code\r\nleft join mes_level2_iface.dbo.iv iv on s.serial_nbr = iv.serial_nbr\r\nwhere s.serial_nbr = '";
            var commandText = sql + sn + "'\r\n";

            // The connection from Config.MesMain is disposed when the using block ends, on every
            // return path inside it.
            using (var mes = Config.MesMain())
            {
                var query = mes.Query(commandText);
                if (!query.Success)
                {
                    Apewer.Logger.Write("RFID", "GetTagInfo", "Error", logPrefix, query.Message);
                    return Failure(query.Message);
                }

                // A serial with no assembly_status row yields zero rows; the left joins mean a
                // missing product or IV record still yields a row, just with empty columns.
                if (query.Rows < 1)
                {
                    Apewer.Logger.Write("RFID", "GetTagInfo", "Error", logPrefix, "查询的组件序列号不存在。");
                    return Failure("查询的组件序列号不存在。");
                }

                // Only the first row is read; the equality filter on serial_nbr is expected to
                // match at most one row.
                var moduleId = query.Text(0, "ModuleID");
                var productType = query.Text(0, "Product_Type");
                var pmax = query.Double(0, "pmax");
                var voc = query.Double(0, "voc");
                var isc = query.Double(0, "isc");
                var vm = query.Double(0, "vpm");
                var im = query.Double(0, "ipm");
                var ff = query.Double(0, "ff");

                var module = query.DateTime(0, "ModuleDate");
                var moduleDate = module == null ? null : global::Extensions.Lucid(module.Value, true, true, true, false);

                var cell = query.DateTime(0, "CellDate");
                // CellDate is the same visit date moved by month months, e.g. month = -2 turns a
                // March visit into January, while moduleDate stays unshifted. A missing date stays
                // null.
                var cellDate = cell == null ? null : global::Extensions.Lucid(cell.Value.AddMonths(month), true, true, true, false);

                var result = new
                {
                    moduleID = moduleId,
                    product_Type = productType,
                    pmax,
                    voc,
                    isc,
                    vm,
                    im,
                    ff,
                    moduleDate,
                    cellDate
                };

                // The success entry logs the whole response, converted to camel-case JSON.
                Apewer.Logger.Write("RFID", "GetTagInfo", "OK", logPrefix, Apewer.Json.From(result).Camel().ToString());

                return Success(result);
            }
        }
    }
}

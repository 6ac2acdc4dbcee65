/*
 * Builds one segment of a pallet code from a rule's custom SQL. The query template has its length
 * markers and the serial and order values filled in, then runs through the work order repository.
 * The last column of the first row becomes the segment, which is padded and cut to the rule's
 * length unless the profile is "seg".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using Microsoft.AspNetCore.Http;
using NPOI.SS.Formula.Functions;

namespace WebMes_L8.Application.Utils
{
    /// <summary>
    /// 栈盘号生成工具
    /// </summary>
    public partial class PalletCodeGenerate
    {
        private string GetSqlData(dynamic rule, string serial_nbr, string order)
        {
            string barcode = "";

            if (rule.CodeSection_Lenght <= 0)
                return barcode;

            string sql = string.Empty;

            // The lowercase member name is tried first; if dynamic binding throws, the capitalized
            // name is read instead.
            try
            {
                sql = (string)rule.sqlstring;
            }
            catch (Exception)
            {
                sql = (string)rule.Sqlstring;
            }

            if (sql == null)
                throw new Exception(Lang.KH2(50626, "自定义sql条件存在问题") + rule.Source_Desc);

            string strsql = sql;

            if (string.IsNullOrEmpty(strsql))
                return barcode;

            string startFrom = (string)rule.startfrom ?? "";

            // For example, startfrom "SUBSTRING" with length 4 turns "~$x#$" into
            // "SUBSTRING(x,4)".
            strsql = strsql.Replace("~$", startFrom + "(")
                .Replace("#$", "," + rule.CodeSection_Lenght + ")");

            if (string.IsNullOrEmpty(strsql))
                return barcode;

            // Single quotes are doubled so the values can sit inside SQL string literals.
            string safeSerial = serial_nbr?.Replace("'", "''");
            string safeOrder = order?.Replace("'", "''");

            strsql = strsql.Replace("@serialnbr", safeSerial)
                .Replace("@workorder", safeOrder)
                .Replace("|@", safeSerial);

            dynamic snItem = _workOrderRepository.GetBySQL(strsql)?.FirstOrDefault();

            if (snItem == null)
                throw new Exception(Lang.KH2(50626, "自定义sql条件存在问题") + rule.Source_Desc);

            // Each column overwrites barcode, so the last column's value is kept; a null value
            // leads to the exception below.
            foreach (KeyValuePair<string, object> item in (IDictionary<string, object>)snItem)
            {
                barcode = item.Value?.ToString();
            }

            if (barcode == null)
                throw new Exception(rule.Source_Desc + Lang.KH2(50626, "值未获取到"));

            if (Config.Profile != "seg")
            {
                var defaultCount = Convert.ToInt32(rule.CodeSection_Lenght);

                // With length 4, "7" becomes "0007" and "123456" is cut to "1234".
                barcode = barcode.PadLeft(defaultCount, '0');

                barcode = barcode.Substring(0, defaultCount);
            }
            return barcode;
        }
    }
}

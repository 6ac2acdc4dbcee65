/*
 * Builds one fixed-width code segment from a rule's custom SQL, filled with rule values and the
 * current work order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;

namespace WebMes_L8.Application.Utils
{
    public partial class CodeGenerate
    {
        private string GetSqlData(dynamic rule)
        {
            string infoData = "";
            // A non-positive length yields an empty segment.
            if (rule.CodeSection_Lenght <= 0)
            {
                return infoData;
            }
            string str = string.Empty;
            // If reading sqlstring throws, the capitalized Sqlstring name is tried.
            try
            {
                str = rule.sqlstring;
            }
            catch (Exception)
            {
                str = rule.Sqlstring;
            }
            if (str == null)
            {
                throw (new Exception(Lang.KH2(50626L, "自定义sql条件存在问题")));
            }
            string sql = str;
            string startNum = (string)rule.startfrom ?? "";
            // With startfrom "5" and length 4, "~$x#$" becomes "5(x,4)".
            sql = sql.Replace("~$", startNum + "(").Replace("#$", "," + rule.CodeSection_Lenght + ")");

            if (string.IsNullOrEmpty(sql))
            {
                return infoData;
            }
            // Quotes are doubled because the work order is spliced into the SQL text.
            string workOrder = _model.WorkOrder?.Replace("'", "''");
            sql = sql.Replace("@workorder", workOrder).Replace("|@", workOrder);
            dynamic listItem = _workOrderRepository.GetBySQL(sql)?.FirstOrDefault();
            // With no row, the rule's Message is thrown if it is set.
            if (listItem == null)
            {
                if (rule?.Message != null)
                {
                    throw new Exception(rule?.Message);
                }
                throw new Exception("自定义sql条件存在问题" + rule.Source_Desc);
            }
            // Later columns overwrite earlier ones, so the first row's last column wins.
            foreach (KeyValuePair<string, object> dicItem in (IDictionary<string, object>)listItem)
            {
                infoData = dicItem.Value?.ToString() ?? "";
            }
            // Padding then truncation fixes the width, so length 4 turns "7" into "0007" and
            // "123456" into "1234".
            infoData = infoData.PadLeft(Convert.ToInt32(rule.CodeSection_Lenght), '0');
            infoData = infoData.Substring(0, Convert.ToInt32(rule.CodeSection_Lenght));
            return infoData;
        }

    }
}

/*
 * Builds a SQL query on el_hist, filtered by an optional serial number and process code, runs it
 * through the repository and returns the first matching row or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebMes_L8.Application.Services.Service.Report
{


    public partial class ComponentProductionReportService : IService.IReport.IComponentProductionReportService
    {
        public dynamic QueryImageSql(string serialnum, string processcode)
        {
            string wherestr = string.Empty;
            if (!string.IsNullOrEmpty(serialnum))
            {
                // Single quotes are doubled so the value stays inside the string literal.
                wherestr += " and [serial_nbr] = '" + serialnum.Replace("'", "''") + "'  ";
            }
            if (!string.IsNullOrEmpty(processcode))
            {
                wherestr += " and [process_code] = '" + processcode.Replace("'", "''") + "'  ";
            }

            // "where 1=1" lets each optional filter start with "and"; with both inputs empty, the
            // query has no filter.
            string sql = " SELECT  [serial_nbr],[wks_id],[wks_visit_date] ,[el_grade] ,[process_code],[el_path] ,[operator] FROM [mes_level2_iface].[dbo].[el_hist] where 1=1 " + wherestr;
            List<object> list = _elHistControlRepository.GetBySQL(sql);
            // Gives null when the repository returns null or no rows.
            return list != null ? list.FirstOrDefault() : null;
        }
    }
}

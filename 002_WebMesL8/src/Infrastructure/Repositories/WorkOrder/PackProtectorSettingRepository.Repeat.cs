/*
 * Reads pack separator settings and active separator lines, and asks a stored procedure for a
 * separator position and error text for a serial number on a line. The procedure's answer comes
 * back through out parameters. The two list queries bind their filter, using an empty string when
 * it is null, and map rows onto entities.
 */
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class PackProtectorSettingRepository : Repository<PackProtectorSetting>, IPackProtectorSettingRepository
    {
        public PackProtectorSettingRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// The inputs sit at indexes 0 and 1 and the added outputs at 2 to 4. The reads below
        /// therefore take the position from index 3 and the error text from index 4. The returned
        /// string is always empty.
        /// </summary>
        public string ExecSpSeparatorPos(SearchPackMainModel model, out int sep_pos, out string v_err)
        {
            sep_pos = 0;
            var parameters = Db.Ado.GetParameters(new { v_serial_nbr = model.SerialNum, v_line_id = model.Line }).ToList();
            parameters.Add(new SugarParameter("@v_mod_power", null, true) { IsRefCursor = true });
            parameters.Add(new SugarParameter("@v_sep_pos", null, true) { IsRefCursor = true });
            parameters.Add(new SugarParameter("@v_err", null, true) { IsRefCursor = true });
            var proName = @"mes_level2_iface.dbo.sp_get_separator_pos_jy";
            Db.Ado.UseStoredProcedure().GetDataTable(proName, parameters);
            // Any reordering or insertion above shifts these indexes and reads the wrong output,
            // such as the power cursor at index 2.
            sep_pos = parameters[3].Value.Int32();
            v_err = parameters[4].Value.ToString();
            return "";
        }
        /// <summary>
        /// 按工位分组查询
        /// </summary>
        /// <param name="lineId"></param>
        /// <returns></returns>
        public List<PackProtectorSetting> GetDistinctList(string lineId)
        {
            // Returns one row per Position, with Place and MaxCount as independent MAX values. For
            // example, rows (A, 1, 20) and (A, 3, 10) give A, 3, 20.
            string sql = @"SELECT Position, MAX(Place) AS Place, MAX(MaxCount) AS MaxCount FROM [dbo].[PackProtectorSetting] WITH(NOLOCK) 
                        WHERE Line = @lineId GROUP BY Position";

            return Db.Ado.SqlQuery<PackProtectorSetting>(sql, new { lineId = lineId ?? "" }).ToList();
        }

        public List<separator_lines> GetLinesList(string areaCode)
        {
            // Only lines with active_flag 1 in the requested area are returned.
            string sql = @"select line_id,line_desc,area_code,active_flag
                         FROM mes_level2_iface.dbo.separator_lines
                         WHERE active_flag=1 and area_code=@areaCode";
            return Db.Ado.SqlQuery<separator_lines>(sql, new { areaCode = areaCode ?? "" }).ToList();
        }
    }
}

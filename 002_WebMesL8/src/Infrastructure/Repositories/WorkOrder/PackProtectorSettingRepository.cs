using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class PackProtectorSettingRepository: Repository<PackProtectorSetting>,IPackProtectorSettingRepository
    {
        public PackProtectorSettingRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        #region 执行sp_get_separator_pos_jy存储过程

        public string ExecSpSeparatorPos(SearchPackMainModel model,  out int sep_pos, out string v_err)
        {
            sep_pos = 0;
            // The order of parameters matters. The two inputs take indexes 0 and 1, so v_mod_power
            // is index 2, v_sep_pos index 3 and v_err index 4. Moving or adding a parameter shifts
            // the indexes read below.
            var p = Db.Ado.GetParameters(new { v_serialnbr = model.SerialNum, linectrl_id = model.Line }).ToList();
            var pOut1 = new SugarParameter("@v_mod_power", null, true) { IsRefCursor = true };
            p.Add(pOut1);
            var pOut2 = new SugarParameter("@v_sep_pos", null, true) { IsRefCursor = true };
            p.Add(pOut2);
            var pOut3 = new SugarParameter("@v_err", null, true) { IsRefCursor = true };
            p.Add(pOut3);

            string sqlStr = "mes_level2_iface.dbo.sp_get_separator_pos_jy";
            Db.Ado.UseStoredProcedure().GetDataTable(sqlStr, p);
            // Reads the outputs by position after the call. A null v_err would throw on ToString.
            // The return value is always an empty string, so callers must use the out values.
            sep_pos = p[3].Value.Int32();
            v_err = p[4].Value.ToString();
            return ("");
        }

        #endregion

        /// <summary>
        /// 根据线体ID和Position分组
        /// </summary>
        /// <param name="lineId">线体号</param>
        /// <returns></returns>
        public List<PackProtectorSetting> GetDistinctList(string lineId)
        {
            // Collapses duplicate Position rows for a line into one row each, taking MAX of Place
            // and MaxCount. NOLOCK reads may include uncommitted rows.
            string sql = $@"SELECT Position, MAX(Place) AS Place, MAX(MaxCount) AS MaxCount FROM [dbo].[PackProtectorSetting] WITH(NOLOCK) 
                        WHERE Line = @Line GROUP BY Position";
            return Db.Ado.SqlQuery<PackProtectorSetting>(sql, new { Line = lineId }).ToList();
        }

        /// <summary>
        /// 加载工段线体
        /// </summary>
        /// <param name="areaCode">工段</param>
        /// <returns></returns>
        public List<separator_lines> GetLinesList(string areaCode)
        {
            // Only active lines (active_flag = 1) of the given area are listed.
            string sql = $@"select line_id,line_desc,area_code,active_flag
                         FROM mes_level2_iface.dbo.separator_lines
                         WHERE active_flag=1 and area_code=@AreaCode";
            return Db.Ado.SqlQuery<separator_lines>(sql, new { AreaCode = areaCode }).ToList();
        }
    }
}

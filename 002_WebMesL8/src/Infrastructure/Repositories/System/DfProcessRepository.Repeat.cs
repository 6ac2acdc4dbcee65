/*
 * Serves process lookups: all active processes, and the distinct process types that have
 * time-constraint settings on work orders of one area.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel.System;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 工序表
    /// </summary>
    public class DfProcessRepository : Repository<df_processes>, IDfProcessRepository
    {
        /// <summary>
        /// 工序表
        /// </summary>
        public DfProcessRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>工序下拉</summary>
        public List<df_processes> GetProcessesOption()
        {
            return Db.Queryable<df_processes>().Where(it => it.active_flag == 1).ToList();
        }

        /// <summary>工序下拉</summary>
        public List<object> GetProcessesOptionByAreaCodeForQTime(string areaCode)
        {
            // Only constraints whose work order lies in the area pass, because the WHERE on c
            // rejects unmatched rows. The description can be null when wks_type has no process
            // row.
            var sql = @"
SELECT DISTINCT
       b.descriptions,
       a.wks_type
FROM mes_main.dbo.cfg_time_cnstrnt_by_wo a
    left JOIN mes_main.dbo.df_processes b
        ON a.wks_type = b.process_code
    left JOIN mes_main.dbo.wo_mfg c
        ON a.workorder = c.workorder
WHERE c.area_code = @AreaCode";
            return Db.SqlQueryable<object>(sql).AddParameters(new { AreaCode = areaCode }).ToList();

        }
    }
}

/*
 * Lists active processes, and the distinct process types configured in work-order time constraints
 * for a given area.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class DfProcessRepository : Repository<df_processes>, IDfProcessRepository
    {
        public DfProcessRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public List<df_processes> GetProcessesOption()
        {
            return Db.Queryable<df_processes>().Where(it => it.active_flag == 1).ToList();
        }

        public List<dynamic> GetProcessesOptionByAreaCodeForQTime(string areaCode)
        {
            // The WHERE on c.area_code drops constraints with no work order in the area. b stays a
            // left join, so a type without a process row shows a null description.
            string sql = @"
SELECT DISTINCT
       b.descriptions,
       a.wks_type
FROM mes_main.dbo.cfg_time_cnstrnt_by_wo a
    left JOIN mes_main.dbo.df_processes b
        ON a.wks_type = b.process_code
    left JOIN mes_main.dbo.wo_mfg c
        ON a.workorder = c.workorder
WHERE c.area_code = @AreaCode";
            return Db.SqlQueryable<dynamic>(sql).AddParameters(new
            {
                AreaCode = areaCode
            }).ToList();
        }
    }
}

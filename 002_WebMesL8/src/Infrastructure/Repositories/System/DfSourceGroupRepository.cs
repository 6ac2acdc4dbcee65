using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// Repository for option groups (df_source_group).
    /// </summary>
    public class DfSourceGroupRepository : Repository<df_source_group>, IDfSourceGroupRepository
    {
        public DfSourceGroupRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 获取下拉框类型
        /// </summary>
        public List<df_source_group> GetSourceGroupForOption(int flag)
        {
            // Some groups are shown only on particular site profiles: PROJECT only for "alralor",
            // LaminatedModule only for "旭合100"; every other profile hides both.
            string profile = Config.Profile;
            return Db.Queryable<df_source_group>().Where(it => it.active_flag == flag)
                .WhereIF(profile!= "alralor",it=>it.source_group_name!= "PROJECT")
                .WhereIF(profile!="旭合100",it=>it.source_group_name!= "LaminatedModule").ToList();
        }
        /// <summary>
        /// 新增type类型
        /// </summary>
        public bool AddDFSourceGroup(df_source_group model)
        {
            // Returns true when at least one row was inserted.
            return Db.Insertable(model).ExecuteCommand() > 0;
        }
    }
}

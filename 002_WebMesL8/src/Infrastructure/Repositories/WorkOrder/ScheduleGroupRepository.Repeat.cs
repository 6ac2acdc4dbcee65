/*
 * Lists schedule groups and the detail rows of one group, and updates a group or a detail row by
 * its key. The two reads run through a provider from NewSource, which is disposed after each
 * query, and turn a failed result into an exception carrying its message. The two updates run
 * parameterised commands through the base repository's Db and report whether any row changed.
 * Details are tied to a group through group_key, so the detail read expects a key taken from the
 * GroupKey column of the group list.
 */
using Apewer.Source;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ScheduleGroupRepository : Repository<ScheduleGroup>, IScheduleGroupRepository
    {
        public ScheduleGroupRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// 获取排班组
        /// </summary>
        /// <returns></returns>
        public List<ScheduleGroupList> GetScheduleGroup()
        {
            // Returns at most 1000 groups, newest createDate first. The left joins keep a group
            // even when its user, shift or area has no match; the missing names then come back
            // null. ScheduleTime joins start and end as "start ~ end".
            var SQLString = @"
select top 1000 a.area_code as AreaCode, d.descriptions as AreaDesc,
a.[key] as GroupKey,
a.scheduleDate + ' ~ ' + a.scheduleEndDate as ScheduleTime,
a.shiftCode as ShiftCode, c.descriptions as ShiftDesc,
a.[user] as UserName, b.nickname as NickName,
a.createDate as CreateTime
from mes_auth.dbo.ScheduleGroup a
left join mes_auth.dbo.df_user b on a.[user] = b.username
left join mes_main.dbo.df_shift_type c on a.shiftCode = c.shift_type
left join mes_main.dbo.df_areas d on a.area_code = d.area_code
order by a.createDate desc
";
            using (var adoDataProvider = NewSource())
            {
                var result = adoDataProvider.Query<ScheduleGroupList>(SQLString, null);
                // Callers therefore get either the full list or an exception, never a partial or
                // null list.
                if (result is false) throw new Exception(result.Message);
                return result.Value.ToList();
            }
        }

        /// <summary>
        /// 获取排班明细
        /// </summary>
        /// <param name="GroupKey"></param>
        /// <returns></returns>
        public List<ScheduleDetailList> GetScheduleDetail(string GroupKey)
        {
            // Rows are ordered by line_id. Left joins keep a detail row whose user, shift, process
            // or line has no match, with a null description.
            var SQLString = @"
select a.[user] as UserName, b.nickname as NickName,
a.shift_code as ShiftCode, c.descriptions as ShiftDesc,
a.process_code as ProcessCode, d.descriptions as ProcessDesc,
a.line_id as LineId, e.descriptions as LineDesc,a.[key] as DetailKey
from mes_auth.dbo.ScheduleDetail a
left join mes_auth.dbo.df_user b on a.[user] = b.username
left join mes_main.dbo.df_shift_type c on a.shift_code = c.shift_type
left join mes_main.dbo.df_processes d on a.process_code = d.process_code
left join mes_main.dbo.df_lines e on a.line_id = e.line_id
where a.group_key = @GroupKey
order by a.line_id
";
            // A null GroupKey is bound as an empty string, so the parameter always has a value.
            var parameters = new IDataParameter[] { new SqlParameter("@GroupKey", GroupKey ?? "") };
            using (var adoDataProvider = NewSource())
            {
                var result = adoDataProvider.Query<ScheduleDetailList>(SQLString, parameters);
                if (result is false) throw new Exception(result.Message);
                return result.Value.ToList();
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateGroup(ScheduleGroup model)
        {
            // Rewrites every listed column from the model, so a null property in the model
            // overwrites the stored value. createDate is left unchanged.
            var SQLString = @"
update mes_auth.dbo.ScheduleGroup
set area_code = @area_code, scheduleDate = @scheduleDate, scheduleStamp = @scheduleStamp, scheduleEndDate = @scheduleEndDate, scheduleEndStamp = @scheduleEndStamp, shiftCode = @shiftCode, [user] = @user
where [key] = @Key
";
            // The anonymous property names must match the @ names in the SQL. The method returns
            // true when at least one row had the given Key, and false when none did.
            return Db.Ado.ExecuteCommand(SQLString, new { model.area_code, model.scheduleDate, model.scheduleStamp, model.scheduleEndDate, model.scheduleEndStamp, model.shiftCode, model.user, model.Key }) > 0;
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateDetail(ScheduleDetail model)
        {
            // group_key is not in the SET list, so a detail row keeps its group. All other listed
            // columns take the model's values, including nulls.
            var SQLString = @"
update mes_auth.dbo.ScheduleDetail
set [user] = @user, shift_code = @shift_code, process_code = @process_code, line_id = @line_id
where [key] = @Key
";
            // The method returns true when at least one detail row matched Key, and false when
            // none did.
            return Db.Ado.ExecuteCommand(SQLString, new { model.user, model.shift_code, model.process_code, model.line_id, model.Key }) > 0;
        }

    }

}

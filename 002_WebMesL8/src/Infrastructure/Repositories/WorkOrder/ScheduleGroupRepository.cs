using Apewer.Source;
using SqlSugar;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;


namespace WebMes_L8.Infrastructure.Repositories.WorkOrder
{
    public class ScheduleGroupRepository : Repository<ScheduleGroup>, IScheduleGroupRepository
    {
        public ScheduleGroupRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Returns at most 1000 groups, newest first by creation date, so older groups drop off the
        /// list once that count is passed.
        /// </summary>
        public List<ScheduleGroupList> GetScheduleGroup()
        {
            // Left joins keep a group even when its user, shift or area code has no match; the
            // description columns then come back null. ScheduleTime concatenates start and end
            // with " ~ ", so a null on either side makes the whole value null.
            string sql = @"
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
            // The client is opened per call and disposed on exit, so it is not shared with the
            // unit-of-work connection used by the update methods.
            using (IDbClient db = NewSource())
            {
                var query = db.Query<ScheduleGroupList>(sql);
                return query.ToList();
            }
        }
        public List<ScheduleDetailList> GetScheduleDetail(string GroupKey)
        {
            string sql = @"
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
            using (IDbClient db = NewSource())
            {
                // A null key is sent as an empty string, which then matches only details whose
                // group key is empty.
                var parameters = new IDataParameter[] { new SqlParameter("@GroupKey", GroupKey ?? "") };
                var query = db.Query<ScheduleDetailList>(sql, parameters);
                return query.ToList();
            }
        }

        /// <summary>
        /// Overwrites every schedule column from the model, so any field left null in the model is
        /// written as null. Returns false when no row has the key.
        /// </summary>
        public bool UpdateGroup(ScheduleGroup model)
        {
            string sql = @"
update mes_auth.dbo.ScheduleGroup
set area_code = @area_code, scheduleDate = @scheduleDate, scheduleStamp = @scheduleStamp, scheduleEndDate = @scheduleEndDate, scheduleEndStamp = @scheduleEndStamp, shiftCode = @shiftCode, [user] = @user
where [key] = @Key
";
            // Parameter names come from the anonymous object's property names and must match the @
            // names in the SQL exactly.
            return Db.Ado.ExecuteCommand(sql, new { model.area_code, model.scheduleDate, model.scheduleStamp, model.scheduleEndDate, model.scheduleEndStamp, model.shiftCode, model.user, model.Key }) > 0;
        }
        /// <summary>
        /// Replaces user, shift, process and line together; the group key of a detail is never
        /// changed here.
        /// </summary>
        public bool UpdateDetail(ScheduleDetail model)
        {
            string sql = @"
update mes_auth.dbo.ScheduleDetail
set [user] = @user, shift_code = @shift_code, process_code = @process_code, line_id = @line_id
where [key] = @Key
";
            return Db.Ado.ExecuteCommand(sql, new { model.user, model.shift_code, model.process_code, model.line_id, model.Key }) > 0;
        }
    }
}

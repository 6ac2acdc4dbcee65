/*
 * Repository contract for schedule groups and their details: bool updates for a group or a detail,
 * a list of all groups, and the details for one group key.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IScheduleGroupRepository : IRepository<ScheduleGroup>
    {
        bool UpdateGroup(ScheduleGroup model);
        bool UpdateDetail(ScheduleDetail model);

        List<ScheduleGroupList> GetScheduleGroup();

        List<ScheduleDetailList> GetScheduleDetail(string GroupKey);
    }
}

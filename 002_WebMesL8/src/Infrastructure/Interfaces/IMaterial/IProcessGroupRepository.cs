/*
 * Extends IRepository<config_process_group> with option and flag-filtered lists, reads and updates
 * by int id, an int-returning insert, and a makeup station change that takes its own model.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface IProcessGroupRepository : IRepository<config_process_group>
    {
        List<config_process_group> GetGroupListForOption();

        int AddData(config_process_group model);

        List<config_process_group> GetGroupListById(int id);

        bool UpdateProcessGroup(UpdateProcessGroupModel model);

        bool UpdateProcessGroupById(int id);

        List<config_process_group> GetGroupList(int flag);

        bool ChangeProcessMakeupStation(ChangeProcessMakeupStationModel model);
    }
}

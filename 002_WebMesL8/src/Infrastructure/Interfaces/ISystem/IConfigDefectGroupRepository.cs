/*
 * Maintains defect groups: lists the groups, inserts one, and applies updates or changes described
 * by view models.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 缺陷分组表
    /// </summary>
    public interface IConfigDefectGroupRepository : IRepository<config_defect_group>
    {
        /// <summary>
        /// 获取缺陷分组
        /// </summary>
        /// <returns></returns>
        List<config_defect_group> GetDefectGroupList();
        int AddDefectGroup(config_defect_group model);
        bool UpdateDefectGroup(UpdateDefectGroupModel model);
        /// <summary>
        /// Takes ChangeDefectTypeModel, the same model that the defect-type repository's change
        /// call uses.
        /// </summary>
        bool ChangeDefectGroup(ChangeDefectTypeModel model);
    }
}

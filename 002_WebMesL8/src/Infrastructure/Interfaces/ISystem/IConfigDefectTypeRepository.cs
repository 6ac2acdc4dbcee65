/*
 * Maintains defect types: lists them by group id or by a filter model, inserts, updates and
 * changes them, and also reads a defect type list and the process list.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 缺陷类型表
    /// </summary>
    public interface IConfigDefectTypeRepository : IRepository<config_defect_type>
    {
        /// <summary>
        /// 获取缺陷类型
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        List<dynamic> GetDefectTypeList(int groupId);
        List<dynamic> GetDefectTypeListAll(AddDefectTypeModel model);
        int AddDefectType(config_defect_type model);
        bool UpdateDefectType(UpdateDefectTypeModel model);
        bool ChangeDefectType(ChangeDefectTypeModel model);


        List<config_defect_type> GetDefectTypeList();
        /// <summary>
        /// Returns df_processes rows, an entity other than this repository's defect type.
        /// </summary>
        List<df_processes> GetProcessList();

    }
}

/*
 * Reads and updates workstation configuration: attribute rows for one workstation id, idle-station
 * rows, and the full attribute list, with updates driven by a view model.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    public interface IConfigWksAttributeRepository : IRepository<config_wks_attribute>
    {
        /// <summary>
        /// 根据 工位ID获取 工位配置信息
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        List<config_wks_attribute> GetCheckDataByWks(string wksId);
        /// <summary>
        /// Returns config_workstation_idle rows, not this repository's own entity type.
        /// </summary>
        List<config_workstation_idle> GetCheckDataByWksidel(string wksId);
        List<config_wks_attribute> GetStationAttribute();
        bool UpdateStationAttribute(UpdateStationAttributeModel model);
    }
}

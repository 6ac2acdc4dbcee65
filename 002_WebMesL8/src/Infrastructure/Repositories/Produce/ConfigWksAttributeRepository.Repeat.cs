/*
 * Reads workstation check data: attribute rows for one workstation or for all of them from
 * config_wks_attribute, and idle rows for one workstation from config_workstation_idle.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class ConfigWksAttributeRepository : Repository<config_wks_attribute>, IConfigWksAttributeRepository
    {
        public ConfigWksAttributeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
        /// <summary>
        /// Exact match on wks_id. An unknown workstation gives an empty list.
        /// </summary>
        public List<config_wks_attribute> GetCheckDataByWks(string wksId)
        {
            return Db.Queryable<config_wks_attribute>().Where(it => it.wks_id == wksId).ToList();
        }

        /// <summary>
        /// Reads a different table, config_workstation_idle, filtered the same way on wks_id.
        /// </summary>
        public List<config_workstation_idle> GetCheckDataByWksidel(string wksId)
        {
            return Db.Queryable<config_workstation_idle>().Where(it => it.wks_id == wksId).ToList();
        }

        public List<config_wks_attribute> GetStationAttribute()
        {
            return Db.Queryable<config_wks_attribute>().ToList();
        }

        public bool UpdateStationAttribute(UpdateStationAttributeModel model)
        {
            return true;
        }
    }
}

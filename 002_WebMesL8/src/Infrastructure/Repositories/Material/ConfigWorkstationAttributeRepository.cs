/*
 * Looks up attribute settings for a workstation, either one attribute or the full set, and
 * persists a single attribute row with SqlSugar's insert-or-update save.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;
using Apewer;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class ConfigWorkstationAttributeRepository : Repository<config_workstation_attribute>, IConfigWorkstationAttributeRepository
    {
        public ConfigWorkstationAttributeRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        { }
        public config_workstation_attribute GetAttributeConfig(string wks_id, string attribute_name)
        {
            // FirstOrDefault runs after ToList, so every row for the workstation and name is
            // fetched; null is returned when none exists.
            var entity = Db.Queryable<config_workstation_attribute>()
                    .Where(s => s.wks_id == wks_id && s.attribute_name == attribute_name).ToList().FirstOrDefault();
            return entity;
        }

        public List<config_workstation_attribute> GetAttributeList(string wks_id, string attribute_name)
        {
            // The filter uses wks_id alone, returning every attribute row of that workstation.
            return Db.Queryable<config_workstation_attribute>().Where(s => s.wks_id == wks_id).ToList();
        }

        public bool Insert(config_workstation_attribute data)
        {
            return Db.Saveable(data).ExecuteCommand() > 0;
        }
    }

}

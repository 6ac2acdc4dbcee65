using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class ConfigWksAttributeRepository : Repository<config_wks_attribute> , IConfigWksAttributeRepository
    {
        public ConfigWksAttributeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<config_wks_attribute> GetCheckDataByWks(string wksId)
        {
            return Db.Queryable<config_wks_attribute>().Where(it => it.wks_id == wksId).ToList();
        }

        public List<config_workstation_idle> GetCheckDataByWksidel(string wksId)
        {
          return Db.Queryable<config_workstation_idle>().Where(it => it.wks_id == wksId).ToList();
        }


    public List<config_wks_attribute> GetStationAttribute()
        {
            return Db.Queryable<config_wks_attribute>().ToList();
        }

        /// <summary>
        /// Inserts the attribute when the station/parameter pair is missing, otherwise updates only
        /// its string value. A null value is stored as "".
        /// </summary>
        public bool UpdateStationAttribute(UpdateStationAttributeModel model)
        {
            if (model.WksId.IsEmpty()){ throw new ArgumentException("Invalid WksId."); }
            if (model.ParmName.IsEmpty()){ throw new ArgumentException("Invalid ParamName."); }
            var existAttr = Db.Queryable<config_wks_attribute>().Where(it=>it.wks_id==model.WksId&&it.parm_name==model.ParmName).First();
            var stationAttr = new config_wks_attribute()
            {
                wks_id = model.WksId,
                parm_name = model.ParmName,
                parm_value_string = model.ParmValue??""
            };
            
            // Reading first and then writing is not atomic, so two concurrent first saves of the
            // same pair can both take the insert path.
            var result = existAttr == null ? Db.Insertable(stationAttr).ExecuteCommand() : Db.Updateable(stationAttr)
                .UpdateColumns(it =>new{it.parm_value_string}).Where(it=>it.wks_id==model.WksId&&it.parm_name==model.ParmName)
                .ExecuteCommand();
            return result > 0;
        }
    }
}

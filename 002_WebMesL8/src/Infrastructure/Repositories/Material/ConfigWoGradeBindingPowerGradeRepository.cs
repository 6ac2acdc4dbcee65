/*
 * Returns the grade bindings of one work order, and executes a caller-built SQL string, handing
 * back its rows as dynamic objects.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;
using Apewer;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class ConfigWoGradeBindingPowerGradeRepository : Repository<config_WoGradeBindingPowerGrade>, IConfigWoGradeBindingPowerGradeRepository
    {
        public ConfigWoGradeBindingPowerGradeRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        { }
        public List<config_WoGradeBindingPowerGrade> GetListByOrder(string workorder)
        {
            // Equality filter on workorder; returns an empty list when the order has no bindings.
            return Db.Queryable<config_WoGradeBindingPowerGrade>().Where(it=>it.workorder== workorder).ToList();
        }

        public List<object> GetDataBySql(string sqlParam)
        {
            // No parameters are attached, so the string must already be complete SQL.
            return Db.SqlQueryable<dynamic>(sqlParam).ToList();
        }
    }

}

/*
 * Adds a dynamic-row query that takes text and a typed list read by work order string.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface IConfigWoGradeBindingPowerGradeRepository : IRepository<config_WoGradeBindingPowerGrade>
    {
        List<dynamic> GetDataBySql(string sqlParam);
        List<config_WoGradeBindingPowerGrade> GetListByOrder(string workorder);
    }
}

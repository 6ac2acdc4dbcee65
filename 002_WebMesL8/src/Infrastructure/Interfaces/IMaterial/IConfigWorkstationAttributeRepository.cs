/*
 * Adds reads by workstation id and attribute name, one returning a single record and one a list,
 * plus a bool-returning insert.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface IConfigWorkstationAttributeRepository : IRepository<config_workstation_attribute>
    {
        config_workstation_attribute GetAttributeConfig(string wks_id, string attribute_name);

        List<config_workstation_attribute> GetAttributeList(string wks_id, string attribute_name);

        bool Insert(config_workstation_attribute data);
    }
}

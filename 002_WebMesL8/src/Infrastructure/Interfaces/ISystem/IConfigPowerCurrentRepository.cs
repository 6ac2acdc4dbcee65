/*
 * Reads config_power_current rows for a given work order, and adds nothing else to the generic
 * repository.
 */
using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    /// <summary>
    /// 功率等级
    /// </summary>
    public interface IConfigPowerCurrentRepository : IRepository<config_power_current>
    {
        List<config_power_current> GetCurrentForSeparator(string workOrder);
    }
}

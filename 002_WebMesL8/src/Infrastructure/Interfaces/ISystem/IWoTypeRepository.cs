/*
 * Repository contract for df_wo_type, adding one call that lists the type options.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.ISystem
{
    public interface IWoTypeRepository : IRepository<df_wo_type>
    {
        List<df_wo_type> GetWoTypeOption();
    }
}

/*
 * Adds a container list read that takes query text, plus two status writes keyed by container
 * string, the second with an explicit int status.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IManufacture
{
    public interface IPackContainerRepository : IRepository<pack_containers>
    {
        List<pack_containers> GetPackContainer(string sql);

        bool UpdateContainerStatus(string container);

        bool UpdateContainerStatusEnd(string container, int status);
    }
}

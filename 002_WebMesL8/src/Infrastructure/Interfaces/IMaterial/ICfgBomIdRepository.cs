/*
 * Extends IRepository<config_bom_id> with reads, an insert and a delete over rows keyed by bom id,
 * bom part number and primary part, plus supplier lookups.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface ICfgBomIdRepository : IRepository<config_bom_id>
    {
        List<config_bom_id> GetBomIdList(string bomId);

        /// <summary>
        /// This overload narrows by the same three keys that DeleteBomIdDetail takes, while the
        /// one-argument form filters only by bom id.
        /// </summary>
        List<config_bom_id> GetBomIdList(string bomId, string bomPartNbr, string primaryPart);

        List<dynamic> GetBomIdDetailList(string bomId);

        int InsertBomIdDetail(config_bom_id model);

        bool DeleteBomIdDetail(string bomId, string bomPartNbr, string primaryPart);

        List<dynamic> GetSupplierList();
        List<dynamic> CheckSupplier(string supplier);
    }
}

/*
 * Extends IRepository<config_bom> with product BOM reads, uom checks and updates, an insert, and
 * deletes, all on rows keyed by product code and bom part number.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface ICfgBomRepository : IRepository<config_bom>
    {
        List<config_bom> GetBomByMaterial(string partCode);

        List<dynamic> GetBomByProduct(string productCode);

        List<config_bom> CheckUom(string uom);

        bool UpdateUom(string uom);

        List<config_bom> GetUniqueList(string productCode, string bomPartNbr);

        int InsertBom(config_bom model);

        bool DeleteBom(string productCode, string bomPartNbr);
        List<config_bom> GetBomByBomId(string bomId, string bomPartNbr, string primaryPart);

        List<config_bom> GetBomListByProduct(string productCode);

        /// <summary>
        /// Takes only the product code, unlike DeleteBom, which also needs a bom part number.
        /// </summary>
        bool DeleteAllBom(string productCode);
    }
}

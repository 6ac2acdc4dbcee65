using SqlSugar;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    /// <summary>
    /// Repository for BOM template rows (config_bom_id), keyed by bom_id, bom_part_nbr and
    /// primary_part, plus the active supplier lookups.
    /// </summary>
    public class CfgBomIdRepository : Repository<config_bom_id>, ICfgBomIdRepository
    {
        public CfgBomIdRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public List<config_bom_id> GetBomIdList(string bomId)
        {
            return Db.Queryable<config_bom_id>().Where(it => it.bom_id == bomId).ToList();
        }

        /// <summary>
        /// The three keys together identify one template row, so this returns an empty list or a
        /// single row unless duplicates were inserted.
        /// </summary>
        public List<config_bom_id> GetBomIdList(string bomId, string bomPartNbr, string primaryPart)
        {
            return Db.Queryable<config_bom_id>().Where(it => it.bom_id == bomId && it.bom_part_nbr == bomPartNbr && it.primary_part == primaryPart).ToList();
        }

        public List<object> GetSupplierList()
        {
            string sql = @"
            SELECT  [supplier_code]
                    ,[descriptions]
            FROM [mes_level4_iface].[dbo].[master_supplier]
            WHERE active_flag = '1'
            
            ";

            return Db.SqlQueryable<object>(sql).ToList();
        }

        /// <summary>
        /// With a null or empty supplier the filter is skipped and every active supplier comes
        /// back, the same as GetSupplierList.
        /// </summary>
        public List<object> CheckSupplier(string supplier)
        {
            string sql = @"
            SELECT  [supplier_code]
                    ,[descriptions]
            FROM [mes_level4_iface].[dbo].[master_supplier]
            WHERE active_flag = '1'
            
            ";

            var parameters = new List<SugarParameter>();
            if (!string.IsNullOrEmpty(supplier))
            {
                // The IN list holds a single parameter, so one supplier code is matched exactly; a
                // comma-separated string would be compared as one value, not split.
                sql += " AND [supplier_code] In (@Supplier)";
                parameters.Add(new SugarParameter("@Supplier", supplier));

            }

            return Db.SqlQueryable<object>(sql).AddParameters(parameters.ToArray()).ToList();
        }
        
        /// <summary>
        /// The inner join drops template rows whose part is absent from master_part, and the result
        /// is capped at 10000 rows ordered by part_type.
        /// </summary>
        public List<object> GetBomIdDetailList(string bomId)
        {
            const string sql =
                @"
SELECT top 10000 a.bom_id,
       a.bom_part_nbr,
       a.primary_part,
       a.is_primary,
       a.part_type,
       a.part_type_desc,
       b.descriptions,
       a.serial_requirement,
       a.uom,
       a.lost_ratio,
       a.gluetype,
       a.supplier
FROM mes_main.dbo.config_bom_id a
   inner JOIN mes_level4_iface.dbo.master_part b
        ON a.bom_part_nbr = b.bom_part_nbr
WHERE a.bom_id = @BomId order by part_type";
            return Db.SqlQueryable<object>(sql).AddParameters(new { BomId = bomId }).ToList();
        }

        public int InsertBomIdDetail(config_bom_id model)
        {
            return Db.Insertable<config_bom_id>(model).ExecuteCommand();
        }

        /// <summary>
        /// Returns true when at least one row matched all three keys; false means nothing was
        /// deleted.
        /// </summary>
        public bool DeleteBomIdDetail(string bomId, string bomPartNbr, string primaryPart)
        {
            var sql = "DELETE mes_main.dbo.config_bom_id WHERE bom_id = @BomId AND bom_part_nbr = @BomPartNbr AND primary_part = @PrimaryPart";
            return Db.Ado.ExecuteCommand(sql, new { BomId = bomId, BomPartNbr = bomPartNbr, PrimaryPart = primaryPart }) > 0;
        }
    }
}

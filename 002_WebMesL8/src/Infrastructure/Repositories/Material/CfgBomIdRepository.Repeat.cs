/*
 * Manages bill-of-material lines in mes_main.dbo.config_bom_id and reads the active supplier list
 * from mes_level4_iface. A single line is addressed by bom_id, bom_part_nbr and primary_part
 * together, which the three-key lookup and the delete both use. Whole-BOM reads take bom_id alone,
 * either as entities or joined with part descriptions. Inserts go through SqlSugar entities, while
 * the reads and the delete use raw SQL with parameters.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class CfgBomIdRepository : Repository<config_bom_id>, ICfgBomIdRepository
    {
        public CfgBomIdRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        public List<config_bom_id> GetBomIdList(string bomId)
        {
            return Db.Queryable<config_bom_id>().Where(it => it.bom_id == bomId).ToList();
        }

        public List<config_bom_id> GetBomIdList(string bomId, string bomPartNbr, string primaryPart)
        {
            // All three keys must match exactly.
            return Db.Queryable<config_bom_id>()
            .Where(it => it.bom_id == bomId && it.bom_part_nbr == bomPartNbr && it.primary_part == primaryPart).ToList();
        }

        public List<object> GetSupplierList()
        {
            var sql = $@"
            SELECT  [supplier_code]
                    ,[descriptions]
            FROM [mes_level4_iface].[dbo].[master_supplier]
            WHERE active_flag = '1'
            
            ";
            // Only suppliers whose active_flag is '1' are listed, as untyped rows with code and
            // description.
            return Db.SqlQueryable<object>(sql).ToList();
        }
        public List<object> CheckSupplier(string supplier)
        {
            var sql = $@"
            SELECT  [supplier_code]
                    ,[descriptions]
            FROM [mes_level4_iface].[dbo].[master_supplier]
            WHERE active_flag = '1'
            
            ";
            // When a supplier is given, the list narrows to that code; the IN holds a single
            // parameter, so 'A,B' is compared as one literal code. With null or empty input, all
            // active suppliers are returned.
            if (!string.IsNullOrEmpty(supplier))
            {
                sql = sql + " AND [supplier_code] In (@supplier)";
            }
            return Db.SqlQueryable<object>(sql).AddParameters(new { supplier }).ToList();
        }

        public List<object> GetBomIdDetailList(string bomId)
        {
            // The inner join drops BOM lines whose part is not in master_part; at most 10000 rows
            // are returned, sorted by part_type.
            var sql = $@"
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
            // Returns the number of rows inserted, so 1 means the line was added.
            return Db.Insertable<config_bom_id>(model).ExecuteCommand();
        }

        public bool DeleteBomIdDetail(string bomId, string bomPartNbr, string primaryPart)
        {
            var sql = "DELETE mes_main.dbo.config_bom_id WHERE bom_id = @bomId AND bom_part_nbr = @bomPartNbr AND primary_part = @primaryPart";
            // True only when at least one matching line was deleted.
            return Db.Ado.ExecuteCommand(sql, new { bomId, bomPartNbr, primaryPart }) > 0;
        }
    }
}

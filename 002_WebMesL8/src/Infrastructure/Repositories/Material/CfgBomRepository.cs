/*
 * Gives data access to config_bom through SqlSugar, keyed by product code, structure part, primary
 * part, unit and BOM id. Reads return config_bom entities, except GetBomByProduct, which returns
 * untyped rows carrying descriptions, the process name and the process code. Writes are single
 * insert, update or delete statements, and their bool results say only whether any row was
 * touched.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;

using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class CfgBomRepository : Repository<config_bom>, ICfgBomRepository
    {
        public CfgBomRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        public List<config_bom> GetBomByMaterial(string partCode)
        {
            // A part matches whether it is the structure part or the primary part of a row.
            var sql = @"SELECT * FROM mes_main.dbo.config_bom WHERE bom_part_nbr = @PartCode OR primary_part = @PartCode";
            return Db.SqlQueryable<config_bom>(sql).AddParameters(new { PartCode = partCode }).ToList();
        }

        public List<object> GetBomByProduct(string productCode)
        {
            // Also returns d.process_code. Rows without an active master_part entry are excluded
            // by the WHERE, and a part type bound to several stations repeats the BOM row once per
            // station.
            const string sql = @"
SELECT a.product_code,a.part_type,
       a.primary_part,
       a.bom_part_nbr,
       ISNULL(a.bom_id, '') bom_id,
       b.descriptions,
       a.part_type_desc,
       a.uom,
       a.serial_requirement,
       a.lost_ratio,
       a.is_primary,
       ISNULL(d.descriptions, '') processName,
       a.gluetype,
       d.process_code
FROM mes_main.dbo.config_bom a
    LEFT JOIN mes_level4_iface.dbo.master_part b
        ON a.bom_part_nbr = b.bom_part_nbr
    LEFT JOIN mes_level4_iface.dbo.MaterialBindStation c
        ON c.PartTypeCode = a.part_type
    LEFT JOIN mes_main.dbo.df_processes d
        ON c.ProcessCode = d.process_code
WHERE a.product_code = @ProductCode
      AND b.active_flag = 1";
            return Db.SqlQueryable<object>(sql).AddParameters(new { ProductCode = productCode }).ToList();
        }

        public List<config_bom> CheckUom(string uom)
        {
            var sql = @"SELECT * FROM mes_main.dbo.config_bom WHERE uom = @Uom";
            return Db.SqlQueryable<config_bom>(sql).AddParameters(new { Uom = uom }).ToList();
        }

        public bool UpdateUom(string uom)
        {
            // Sets uom to an empty string on every row holding that unit, in all products.
            var sql = "UPDATE mes_main.dbo.config_bom SET uom = '' WHERE uom = @Uom";
            return Db.Ado.ExecuteCommand(sql, new { Uom = uom }) > 0;
        }

        public List<config_bom> GetUniqueList(string productCode, string bomPartNbr)
        {
            var sql = @"SELECT * FROM mes_main.dbo.config_bom WHERE product_code = @ProductCode AND bom_part_nbr = @BomPartNbr";
            return Db.SqlQueryable<config_bom>(sql).AddParameters(new
            { ProductCode = productCode, BomPartNbr = bomPartNbr }).ToList();
        }

        public int InsertBom(config_bom model)
        {
            return Db.Insertable<config_bom>(model).ExecuteCommand();
        }

        public bool DeleteBom(string productCode, string bomPartNbr)
        {
            // dbo.config_bom without a database name is resolved in the connection's current
            // database.
            var sql = "DELETE FROM dbo.config_bom WHERE product_code = @ProductCode AND bom_part_nbr = @BomPartNbr";
            return Db.Ado.ExecuteCommand(sql, new { ProductCode = productCode, BomPartNbr = bomPartNbr }) > 0;
        }

        public List<config_bom> GetBomByBomId(string bomId, string bomPartNbr, string primaryPart)
        {
            // Matches only when bom_id, the part and the primary part are all equal.
            return Db.Queryable<config_bom>().Where(it => it.bom_id == bomId && it.bom_part_nbr == bomPartNbr && it.primary_part == primaryPart).ToList();
        }

        public List<config_bom> GetBomListByProduct(string productCode)
        {
            return Db.Queryable<config_bom>().Where(it => it.product_code == productCode).ToList();
        }

        public bool DeleteAllBom(string productCode)
        {
            // Deletes every BOM row of the product.
            var sql = "DELETE FROM dbo.config_bom WHERE product_code = @ProductCode";
            return Db.Ado.ExecuteCommand(sql, new { ProductCode = productCode }) > 0;
        }
    }
}

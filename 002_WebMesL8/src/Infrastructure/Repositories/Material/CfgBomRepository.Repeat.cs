/*
 * Queries and maintains config_bom, the per-product structure part list, through SqlSugar: lookups
 * by part, product, unit or BOM id, plus inserts, a unit reset and deletes. GetBomByProduct is the
 * one read that joins part descriptions and the bound process name; the other reads return
 * config_bom entities. The reads name mes_main.dbo.config_bom, but the deletes name only
 * dbo.config_bom, so they act on whatever database the connection has as current.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Enum;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    /// <summary>
    /// 结构用料配置仓储
    /// </summary>
    public class CfgBomRepository : Repository<config_bom>, ICfgBomRepository
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="unitOfWork">工作单元</param>
        public CfgBomRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
            
        }

        /// <summary>
        /// 根据物料获取结构用料清单
        /// </summary>
        /// <param name="partCode">物料编码</param>
        /// <returns></returns>
        public List<config_bom> GetBomByMaterial(string partCode)
        {
            // One part code is checked against both bom_part_nbr and primary_part, so a part used
            // either as a structure part or as a primary part is found.
            var strSql = "SELECT * FROM mes_main.dbo.config_bom WHERE bom_part_nbr = @PartCode OR primary_part = @PartCode";
            
            return Db.SqlQueryable<config_bom>(strSql).AddParameters(new { @PartCode = partCode }).ToList();
        }

        /// <summary>
        /// 根据产品获取结构用料清单
        /// </summary>
        /// <param name="productCode">产品编码</param>
        /// <returns></returns>
        public List<object> GetBomByProduct(string productCode)
        {
            // The b.active_flag = 1 filter in WHERE drops BOM rows whose part has no master_part
            // row or is inactive. The MaterialBindStation join on part type gives one row per
            // bound station, so a part type bound to two stations appears twice.
            var strSql = @"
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
       a.gluetype
FROM mes_main.dbo.config_bom a
    LEFT JOIN mes_level4_iface.dbo.master_part b
        ON a.bom_part_nbr = b.bom_part_nbr
    LEFT JOIN mes_level4_iface.dbo.MaterialBindStation c
        ON c.PartTypeCode = a.part_type
    LEFT JOIN mes_main.dbo.df_processes d
        ON c.ProcessCode = d.process_code
WHERE a.product_code = @ProductCode
      AND b.active_flag = 1";

            // @ProductCode is the verbatim-identifier form of ProductCode, which is the name
            // AddParameters binds to the placeholder.
            return Db.SqlQueryable<object>(strSql).AddParameters(new { @ProductCode = productCode }).ToList();
        }

        /// <summary>
        /// 验证计量单位
        /// </summary>
        /// <param name="uom">计量单位</param>
        /// <returns></returns>
        public List<config_bom> CheckUom(string uom)
        {
            // A non-empty result means the unit is still used on at least one BOM row.
            var strSql = "SELECT * FROM mes_main.dbo.config_bom WHERE uom = @Uom";

            return Db.SqlQueryable<config_bom>(strSql).AddParameters(new { @Uom = uom }).ToList();
        }

        /// <summary>
        /// 更新计量单位
        /// </summary>
        /// <param name="uom">计量单位</param>
        /// <returns></returns>
        public bool UpdateUom(string uom)
        {
            // Blanks the unit on every BOM row that uses it, across all products; true if any row
            // changed.
            string strSql = "UPDATE mes_main.dbo.config_bom SET uom = '' WHERE uom = @Uom";

            return Db.Ado.ExecuteCommand(strSql, new { Uom = uom }) > 0;
        }

        /// <summary>
        /// 根据唯一值获取结构用料清单
        /// </summary>
        /// <param name="productCode">产品编码</param>
        /// <param name="bomPartNbr">结构物料编码</param>
        /// <returns></returns>
        public List<config_bom> GetUniqueList(string productCode, string bomPartNbr)
        {
            // Product plus structure part is the lookup key; a non-empty list means that pair
            // already exists.
            var strSql = "SELECT * FROM mes_main.dbo.config_bom WHERE product_code = @ProductCode AND bom_part_nbr = @BomPartNbr";

            return Db.SqlQueryable<config_bom>(strSql).AddParameters(new { @ProductCode = productCode, @BomPartNbr = bomPartNbr }).ToList();
        }

        /// <summary>
        /// 新增结构用料清单
        /// </summary>
        /// <param name="model">结构用料清单实体模型</param>
        /// <returns></returns>
        public int InsertBom(config_bom model)
        {
            // Returns the insert's row count.
            int rtn = Db.Insertable(model).ExecuteCommand();

            return rtn;
        }

        /// <summary>
        /// 删除结构用料清单
        /// </summary>
        /// <param name="productCode">产品编码</param>
        /// <param name="bomPartNbr">结构物料编码</param>
        /// <returns></returns>
        public bool DeleteBom(string productCode, string bomPartNbr)
        {
            // Deletes one product-part pair from dbo.config_bom in the connection's current
            // database.
            var strSql = "DELETE FROM dbo.config_bom WHERE product_code = @ProductCode AND bom_part_nbr = @BomPartNbr";

            return Db.Ado.ExecuteCommand(strSql, new { ProductCode = productCode, BomPartNbr = bomPartNbr }) > 0;
        }

        /// <summary>
        /// 根据BomId、LaminateId及PrimaryPart获取Bom结构数据
        /// </summary>
        /// <param name="bomId">BomId</param>
        /// <param name="bomPartNbr">结构物料编码</param>
        /// <param name="primaryPart">主材编号</param>
        /// <returns></returns>
        public List<config_bom> GetBomByBomId(string bomId, string bomPartNbr, string primaryPart)
        {
            // Matches only rows where bom_id, bom_part_nbr and primary_part all equal the
            // arguments.
            var result = Db.Queryable<config_bom>().Where(it => it.bom_id == bomId && it.bom_part_nbr == bomPartNbr 
                && it.primary_part == primaryPart).ToList();

            return result;
        }

        /// <summary>
        /// 根据产品编码获取Bom列表
        /// </summary>
        /// <param name="productCode">产品编码</param>        
        /// <returns></returns>
        public List<config_bom> GetBomListByProduct(string productCode)
        {
            // Entity rows for one product, without the description joins of GetBomByProduct.
            var result = Db.Queryable<config_bom>().Where(it => it.product_code == productCode).ToList();

            return result;
        }

        /// <summary>
        /// 根据产品编码删除Bom
        /// </summary>
        /// <param name="productCode">产品编码</param>        
        /// <returns></returns>
        public bool DeleteAllBom(string productCode)
        {
            // Removes the product's entire BOM; true if it had at least one row.
            var strSql = "DELETE FROM dbo.config_bom WHERE product_code = @ProductCode";

            return Db.Ado.ExecuteCommand(strSql, new { ProductCode = productCode }) > 0;
        }
    }
}

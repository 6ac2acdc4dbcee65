/*
 * Manages part master data in mes_level4_iface.dbo.master_part: lookups by code or type, a paged
 * and filtered list, an export list joined to df_part_type, insert, update, delete, a bulk
 * active-flag change and a work-order BOM view over mes_main tables. Most methods build one SQL
 * text, bind values through an anonymous object and run it via the inherited Db, either directly
 * through Ado or as a queryable that pages or materializes. List arguments are handed over as
 * whole parameters for IN clauses rather than spliced into the text. The class keeps no state of
 * its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    /// <summary>
    /// All SQL here uses three-part table names, so results do not depend on the connection's
    /// default database.
    /// </summary>
    public class MasterPartRepository : Repository<master_part>, IMasterPartRepository
    {
        /// <summary>
        /// Only forwards the unit of work to the base repository.
        /// </summary>
        public MasterPartRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }


        /// <summary>
        /// 根据bom料号获取物料
        /// </summary>
        /// <param name="bomPartNum"></param>
        /// <returns></returns>
        public List<master_part> GetPartListByPartNum(string bomPartNum)
        {
            // Matches the code in any part_type, so several rows can come back; an unknown code
            // gives an empty list.
            string sql = @"SELECT * FROM mes_level4_iface.dbo.master_part WHERE bom_part_nbr = @BomPartNum";
            // Ado.SqlQuery executes immediately, binding @BomPartNum from the property of that
            // name.
            return Db.Ado.SqlQuery<master_part>(sql, new { BomPartNum = bomPartNum }).ToList();
        }

        /// <summary>
        /// 根据物料编码获取产品列表
        /// </summary>
        /// <param name="bomPartNum"></param>
        /// <returns></returns>
        public List<master_part> GetPartListByPartNumProduct(string bomPartNum)
        {
            // Same lookup restricted to MODULE rows by a literal in the SQL.
            string sql = @"SELECT * FROM mes_level4_iface.dbo.master_part WHERE bom_part_nbr = @BomPartNum and part_type = 'MODULE'";
            return Db.Ado.SqlQuery<master_part>(sql, new { BomPartNum = bomPartNum }).ToList();
        }

        /// <summary>
        /// 获取物料列表
        /// </summary>
        /// <param name="partType"></param>
        /// <returns></returns>
        public List<master_part> GetPartList(string partType)
        {
            // The string is marked as interpolated but has no holes, so the type still travels as
            // @PartType; TOP(1000000) caps the rows and newest CreateTime comes first.
            string sql = $@"SELECT top(1000000)* FROM mes_level4_iface.dbo.master_part WHERE part_type = @PartType ORDER BY CreateTime DESC";
            // AddParameters binds the value on the queryable, and ToList is what executes it.
            return Db.SqlQueryable<master_part>(sql)
                .AddParameters(new
                {
                    PartType = partType
                })
                .ToList();
        }

        /// <summary>
        /// 物料列表分页
        /// </summary>
        /// <returns></returns>
        public List<master_part> GetMasterPartPageList( GetMasterPartPageModel model,ref int total)
        {
            // Type and active flag must both match exactly; the search below only narrows further.
            string sql = $@"SELECT * FROM mes_level4_iface.dbo.master_part WHERE part_type = @PartType AND active_flag = @ActiveFlag";
            // The search clause is added only for non-empty text, so a blank search leaves the
            // bound SearchData unreferenced.
            if (!string.IsNullOrEmpty(model.SearchData))
            {
                sql += " AND (family_code LIKE @SearchData OR descriptions LIKE @SearchData)";
            }

            // Surrounding the text with percent signs makes a contains match, e.g. "frame" becomes
            // "%frame%"; ToPageList returns page model.Page of model.PageSize rows and writes the
            // count of all matches to total.
            return Db.SqlQueryable<master_part>(sql)
                .AddParameters(new
                {
                    PartType = model.PartType,
                    SearchData = "%" + model.SearchData + "%",
                    ActiveFlag = model.ActiveFlag
                })
                .ToPageList(model.Page, model.PageSize,ref total);
        }
     

        /// <summary>
        /// 插入物料
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Insert(master_part model)
        {
            // Returns the number of rows inserted.
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// Returns rows whose type appears in the list; a type listed twice still yields each row
        /// once, since IN matches a row only once.
        /// </summary>
        public List<master_part> GetPartList(List<string> partTypeList)
        {
            // The whole list is bound as the single parameter PartTypeList inside the IN clause.
            string sql = @"SELECT * FROM mes_level4_iface.dbo.master_part WHERE part_type IN (@PartTypeList)";
            var list = Db.Ado
                .SqlQuery<master_part>(sql, new { PartTypeList = partTypeList })
                .ToList();
            // The list may be empty when no type matches.
            return list;
        }

        /// <summary>
        /// Paged view of parts of the requested types joined to their type records, with optional
        /// search and active-state filters.
        /// </summary>
        public List<object> GetPartPageList(BomSearchModel model,ref int total)
        {
            // The left join keeps parts with no df_part_type match, leaving typeCode and typeName
            // null and making uno an empty string via ISNULL; TOP(2000) limits the rows this
            // statement selects.
            string sql = @"SELECT TOP(2000) a.bom_part_nbr code,
                                       b.part_type typeCode,
                                       b.descriptions typeName,
                                       a.descriptions descriptions,
                                       ISNULL(b.part_type_uom, '') uno,
                                       a.active_flag
                                FROM mes_level4_iface.dbo.master_part a
                                    LEFT JOIN mes_level4_iface.dbo.df_part_type b
                                        ON a.part_type = b.part_type
                                WHERE a.part_type IN (@PartType)";
            // Contains-search over code or description, added only for non-empty text.
            if (!string.IsNullOrEmpty(model.SearchParam))
            {
                sql += " AND (a.bom_part_nbr LIKE @SearchParam OR a.descriptions LIKE @SearchParam)";
            }
            // IsUse is a string; a non-empty value filters on active_flag, an empty one lists both
            // states.
            if (!string.IsNullOrEmpty(model.IsUse))
            {
                sql += " AND a.active_flag = @ActiveFlag";
            }
            // Appended after every optional filter because ORDER BY must end the statement.
            sql += " ORDER BY CreateTime DESC";
            // All three values are bound whether or not their clauses were added; rows come back
            // as untyped objects with the aliases above, and total gets the full match count.
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new
                {
                    PartType = model.PartTypeList.ToList(),
                    SearchParam = "%" + model.SearchParam + "%",
                    ActiveFlag = model.IsUse
                })
                .ToPageList(model.Page, model.PageSize, ref total);
        }


        /// <summary>
        /// Unpaged export of code, type name, description and unit for the requested types, with
        /// the same optional search but no active filter, row cap or ordering.
        /// </summary>
        public List<object> GetDownloadList(BomSearchModel model)
        {
            string sql = @"SELECT a.bom_part_nbr code,
                                       b.descriptions typeName,
                                       a.descriptions descriptions,
                                       ISNULL(b.part_type_uom, '') uno
                                FROM mes_level4_iface.dbo.master_part a
                                    LEFT JOIN mes_level4_iface.dbo.df_part_type b
                                        ON a.part_type = b.part_type
                                WHERE a.part_type IN (@PartType)";
            // Same search rule as the paged list, so the export covers what that list pages
            // through, across both active states.
            if (!string.IsNullOrEmpty(model.SearchParam))
            {
                sql += " AND (a.bom_part_nbr LIKE @SearchParam OR a.descriptions LIKE @SearchParam)";
            }

            // The type list is bound as one PartType parameter, matching the IN (@PartType)
            // placeholder.
            return Db.SqlQueryable<object>(sql)
                .AddParameters(new
                {
                    PartType = model.PartTypeList.ToList(),
                    SearchParam = "%" + model.SearchParam + "%"
                })
                .ToList();
        }


        /// <summary>
        /// 根据物料编码查询信息
        /// </summary>
        /// <param name="partCode"></param>
        /// <returns></returns>
        public List<master_part> GetDataList(string partCode)
        {
            // Exact code match across all part types; empty list when nothing matches.
            string sql = "SELECT * FROM mes_level4_iface.dbo.master_part WHERE bom_part_nbr = @PartCode";
            return Db.SqlQueryable<master_part>(sql)
                .AddParameters(new
                {
                    PartCode = partCode
                })
                .ToList();
        }

        /// <summary>
        /// Returns rows for any listed code; a code listed twice does not duplicate its rows.
        /// </summary>
        public List<master_part> GetDataList(List<string> partCodeList)
        {
            // The code list is bound as the single parameter PartCodeList inside IN.
            string sql = "SELECT * FROM mes_level4_iface.dbo.master_part WHERE bom_part_nbr IN (@PartCodeList)";
            return Db.SqlQueryable<master_part>(sql)
                .AddParameters(new
                {
                    PartCodeList = partCodeList
                })
                .ToList();
        }

        /// <summary>
        /// Rewrites description and active flag on every row with the code; true when at least one
        /// row changed.
        /// </summary>
        public bool UpdateData(string partCode, string description, int isuse)
        {
            // isuse is an int written into the text, e.g. 0 gives active_flag = 0, while
            // description and code stay bound parameters.
            string sql = $"UPDATE mes_level4_iface.dbo.master_part SET descriptions = @Description,active_flag = {isuse} WHERE bom_part_nbr = @PartCode";
            return Db.Ado.ExecuteCommand(sql, new { Description = description, PartCode = partCode }) > 0;
        }

        /// <summary>
        /// 删除物料
        /// </summary>
        /// <param name="partCode"></param>
        /// <returns></returns>
        public bool DeleteData(string partCode)
        {
            // Deletes rows with the code unless their type is BOMID; those go only through
            // DeleteBOMIDData.
            string sql = "DELETE mes_level4_iface.dbo.master_part WHERE bom_part_nbr = @PartCode and part_type not in ('BOMID')";
            return Db.Ado.ExecuteCommand(sql, new { PartCode = partCode }) > 0;
        }
        /// <summary>
        /// 删除物料
        /// </summary>
        /// <param name="partCode"></param>
        /// <returns></returns>
        public bool DeleteBOMIDData(string partCode)
        {
            // Deletes only the BOMID row for the code; true when one or more rows were removed.
            string sql = "DELETE mes_level4_iface.dbo.master_part WHERE bom_part_nbr = @PartCode and part_type ='BOMID'";
            return Db.Ado.ExecuteCommand(sql, new { PartCode = partCode }) > 0;
        }
        /// <summary>
        /// 批量修改物料是否启用
        /// </summary>
        /// <param name="bomPartList"></param>
        /// <param name="activeFlag"></param>
        /// <returns></returns>
        public bool UpdateActiveFlag(List<string> bomPartList, int activeFlag)
        {
            // The int flag is interpolated and the code list bound, e.g. activeFlag 0 with ["A",
            // "B"] sets active_flag = 0 on both codes; true when any row changed.
            string sql = $"Update mes_level4_iface.dbo.master_part SET active_flag = {activeFlag} WHERE bom_part_nbr  IN (@BomPartList)";
            return Db.Ado.ExecuteCommand(sql, new { BomPartList = bomPartList }) > 0;
        }

        /// <summary>
        /// Lists the BOM lines of one work order with product, part and process descriptions, for
        /// products whose config_bom entry requires serials.
        /// </summary>
        public List<object> GetBomPartNbr(string workOrder)
        {
            // Inner joins drop lines whose part or product is missing from master_part or
            // config_products; the process join is left, so a missing process only nulls
            // process_desc. The WHERE test ISNULL(f.serial_requirement, 0) <> 0 drops lines with
            // no config_bom match or with a null or zero value there. DISTINCT collapses repeats
            // when several config_bom rows share a product, and TOP(20000) caps the result.
            string sql = @"
                    SELECT  distinct TOP(20000)  a.workorder,
                           a.product_code,
                           d.mod_spec_desc product_desc,
                           a.bom_part_nbr,
                           b.descriptions part_desc,
                           a.is_primary,
                           a.primary_part,
                           a.process_code,
                           c.descriptions process_desc,
                           a.serial_requirement,
                           a.uom,
                           a.part_type,
                           a.part_type_desc,
                           a.lost_ratio,
                           a.gluetype
                    FROM mes_main.dbo.config_bom_mfg a
                        INNER JOIN mes_level4_iface.dbo.master_part b
                            ON a.bom_part_nbr = b.bom_part_nbr
                        INNER JOIN mes_main.dbo.config_products d
                            ON a.product_code = d.product_code
                        left JOIN mes_main.dbo.df_processes c  ON a.process_code = c.process_code
                        left join mes_main.dbo.config_bom f on f.product_code = a.product_code
                    WHERE a.workorder = @WorkOrder
                                                  and ISNULL(f.serial_requirement, 0) <> 0
                ORDER BY a.part_type, a.is_primary, a.product_code";
            // Results are untyped objects ordered by part type, primary flag, then product code.
            return Db.SqlQueryable<Object>(sql).AddParameters(new { WorkOrder = workOrder }).ToList();
        }
    }
}

/*
 * Serves part attribute definitions held in mes_level4_iface.dbo.df_part_attr and the attribute
 * values stored per part in mes_main. CELL parts keep their values per lot in
 * config_mat_cell_attr, and other parts use config_mat_attr. A definition is identified by the
 * pair part_type and attr_code, which both the single lookup and the edit use. Value queries start
 * from the definitions and left-join the values, so each defined attribute yields a row even when
 * the part has none. Filtered and paged queries bind every user value as a named parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SqlSugar;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;
using Apewer;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class DfPartAttrRepository : Repository<df_part_attr>, IDfPartAttrRepository
    {
        public DfPartAttrRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        { }
        public List<df_part_attr> GetTreeAll()
        {

            // Grouping by both columns returns each type/description pair once.
            var strsql = @"select part_type,descriptions from  [mes_level4_iface].[dbo].[df_part_attr] GROUP BY part_type,descriptions ";
            return Db.SqlQueryable<df_part_attr>(strsql).ToList();
        }

        public List<df_part_attr> GetPartList(DfPartAttrGet request)
        {

            // The fixed 1=1 lets each optional condition append with a leading "and".
            var strsql = @"select * from  [mes_level4_iface].[dbo].[df_part_attr] where  1=1 ";
            var parameters = new List<SugarParameter>();
            if(!string.IsNullOrEmpty(request.ActiveFlag))
            {
                strsql += " and [active_flag]=@ActiveFlag ";
                parameters.Add(new SugarParameter("@ActiveFlag", request.ActiveFlag));
            }
            // For part types "CELL" and "GLASS", the loop makes @PartType0 and @PartType1 and
            // appends "part_type in (@PartType0,@PartType1)".
            if (request.PartType.Count() > 0)
            {
                var names = new List<string>();
                var index = 0;
                foreach (var partType in request.PartType)
                {
                    names.Add("@PartType" + index);
                    // A null entry is bound as an empty string.
                    parameters.Add(new SugarParameter("@PartType" + index, partType ?? ""));
                    index++;
                }
                strsql += "  and part_type in (" + string.Join(",", names) + ") ";
            }
            if (!string.IsNullOrEmpty(request.Search))
            {
                strsql += "  and (part_type LIKE @Search or descriptions LIKE @Search)";
                // Contains match on type or description; "EVA" is sent as "%EVA%".
                parameters.Add(new SugarParameter("@Search", "%" + request.Search + "%"));
            }
            // Only the parameters for the appended clauses are bound.
            return Db.SqlQueryable<df_part_attr>(strsql).AddParameters(parameters).ToList();
        }


        public List<df_part_attr> GetPartList()
        {

            // DISTINCT returns the same pairs as GetTreeAll.
            var strsql = @"select DISTINCT part_type,descriptions from  [mes_level4_iface].[dbo].[df_part_attr]";
            return Db.SqlQueryable<df_part_attr>(strsql).ToList();
        }
        public List<config_mat_attr> GetConfig_Mat_Attrs()
        {

            var strsql = @"select * from  [mes_main].[dbo].[config_mat_attr]";
            return Db.SqlQueryable<config_mat_attr>(strsql).ToList();
        }

        public df_part_attr GetPartAttr(PartGetRequest request)
        {
            var strsql = @"select * from  [mes_level4_iface].[dbo].[df_part_attr] where   part_type=@PartType and attr_code=@AttrCode ";
            // Null when no definition has this part_type and attr_code.
            var attr = Db.SqlQueryable<df_part_attr>(strsql).AddParameters(new
            {
                PartType = request.part_type,
                AttrCode = request.attr_code
            }).ToList().FirstOrDefault();
            return attr;

        }

        public bool AddPartAttr(df_part_attr request)
        {
            return Db.Insertable(request).ExecuteCommand() > 0;

        }

        public bool EditPartAttr(df_part_attr request)
        {
            // Changes only attr_name and active_flag of the row found by part_type and attr_code,
            // leaving other columns untouched; false when no row has that key pair.
            var updated = Db.Updateable<df_part_attr>().SetColumns(x => new df_part_attr()
            {
                attr_name = request.attr_name,active_flag = request.active_flag
            }).Where(x => x.part_type == request.part_type && x.attr_code == request.attr_code)
            .ExecuteCommand() > 0;
            return updated;

        }

        public List<object> GetIssueAttr(GetIssueAttrModel model, ref int total)
        {
            // Active definitions of the part type, each with the part's stored value and value
            // code when config_mat_attr has a row, else NULL. ISNULL supplies part_nbr from the
            // request for unmatched rows.
            var strsql = @"
SELECT
    (
        SELECT orig_batch_nbr
        FROM mes_main.dbo.pack_material_lot
        WHERE lot_nbr = ''
    ) lot_nbr,
    ISNULL(b.part_nbr, @PartNbr) part_nbr,
    a.attr_code,
    a.part_type,
    a.attr_name,
    b.attr_value,
    b.attr_valuecode
FROM mes_level4_iface.[dbo].[df_part_attr] a
    LEFT JOIN mes_main.dbo.config_mat_attr b
        ON a.part_type = b.part_type
           AND a.attr_code = b.attr_code
           AND b.part_nbr = @PartNbr
WHERE a.part_type = @PartType AND a.active_flag = 1";
            // ToPageList returns the requested page and sets total to the count of all rows.
            var result = Db.SqlQueryable<dynamic>(strsql)
                .AddParameters(new
                {
                    PartNbr = model.PartNbr,
                    PartType= model.PartType
                })
                .ToPageList(model.Page, model.PageSize, ref total);
            return result;
        }

        public List<object> GetChildAttr(GetChildAttrModel model, ref int total)
        {
            var sql = "";
            // CELL values are read per lot from config_mat_cell_attr, joined on attribute code,
            // part and lot only, with inactive definitions included. Every other type reads
            // config_mat_attr and keeps only active definitions.
            if (model.PartType == "CELL")
            {
                sql = @"
                    SELECT top 99999 @LotNbr lot_nbr,
                           @OrigBatchNbr orig_batch_nbr,
                           ISNULL(b.part_nbr, @PartNbr) part_nbr,
                           a.attr_code,
                           a.part_type,
                           a.attr_name,
                           b.attr_value,
                           b.attr_valuecode
                    FROM mes_level4_iface.[dbo].[df_part_attr] a
                        LEFT JOIN mes_main.dbo.config_mat_cell_attr b
                            ON a.attr_code = b.attr_code
                               AND b.part_nbr = @PartNbr
                               AND b.lot_nbr = @LotNbr
                    WHERE a.part_type = @PartType  order by  a.attr_code";
            }
            else
            {
                sql = @"
                    SELECT  top 99999 @LotNbr lot_nbr,
	                       @OrigBatchNbr orig_batch_nbr,
	                       ISNULL(b.part_nbr, @PartNbr) part_nbr,
                           a.attr_code,
                           a.part_type,
                           a.attr_name,
                           b.attr_value,
                           b.attr_valuecode
                    FROM mes_level4_iface.[dbo].[df_part_attr] a
                        LEFT JOIN mes_main.dbo.config_mat_attr b
                            ON a.part_type = b.part_type
                               AND a.attr_code = b.attr_code
                               AND b.part_nbr = @PartNbr
                    WHERE a.part_type = @PartType AND a.active_flag = 1  order by  a.attr_code";
            }
            // Lot and batch numbers are echoed as columns in both branches, so the same four
            // parameters serve either text; rows come ordered by attr_code.
            var result = Db.SqlQueryable<dynamic>(sql)
                .AddParameters(new
                {
                    LotNbr = model.LotNbr,
                    OrigBatchNbr = model.OrigBatchNbr,
                    PartNbr = model.PartNbr,
                    PartType = model.PartType,
                })
                .ToPageList(model.Page, model.PageSize, ref total);
            return result;
        }

        public List<object> GetAttrForSave(string partNbr, string partType)
        {
            // Unlike the issue query, no active_flag filter is applied, so inactive definitions
            // are included, and the result is not paged.
            string sql = @"
                SELECT ISNULL(b.part_nbr, @PartNbr) part_nbr,
                       a.attr_code,
                       a.part_type,
                       a.attr_name,
                       b.attr_value,
                       b.attr_valuecode
                FROM mes_level4_iface.[dbo].[df_part_attr] a
                    LEFT JOIN mes_main.dbo.config_mat_attr b
                        ON a.part_type = b.part_type
                           AND a.attr_code = b.attr_code
                           AND b.part_nbr = @PartNbr
                WHERE a.part_type = @PartType";
            var result = Db.SqlQueryable<dynamic>(sql)
                .AddParameters(new
                {
                    PartNbr = partNbr,
                    PartType = partType,
                })
                .ToList();
            return result;
        }
    }
}

/*
 * Reads and edits the segment setup of coding rules stored in rule_CodeSectionConfig. GetRuleList2
 * and GetRuleList run raw SQL that returns one dynamic row per segment of a rule, in
 * CodeSection_Seq order, joined to its df_source entry and its WoAttributeOption. GetRuleList also
 * joins the value already recorded for one work order and attribute type. The typed reads fetch
 * segment entities by id or by rule code. The writes update one segment's remark, delete every
 * segment of a rule, or insert a single segment, so rebuilding a rule takes one delete followed by
 * one insert per segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// Db, which every method below uses, is inherited from the base Repository built on the given
    /// unit of work.
    /// </summary>
    public class CodeSectionRepository : Repository<rule_CodeSectionConfig>,ICodeSectionRepository
    {
        public CodeSectionRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 流水号详情
        /// </summary>
        /// <param name="codeRule"></param>
        /// <returns></returns>
        public List<object> GetRuleList2(string codeRule)
        {
            // Returns one row per segment of the rule, capped at 1000 by TOP. Both joins are LEFT,
            // so a segment with no df_source or WoAttributeOption match still appears, and ISNULL
            // turns the gaps into '' or 0. The df_source row is chosen by the segment's remark, as
            // source_value, together with its code, as source_group_name, so changing remark
            // through UpdateRule changes which source text comes back. AttributeName and
            // AttributeDataName both carry c.Name.
            string str = @"
SELECT top 1000 a.*,
       ISNULL(b.source_desc, '') source_desc,
       ISNULL(b.source_id, 0) source_id,
       ISNULL(b.source_value, '') source_value,
	   ISNULL(c.Name, '') AttributeName,
	   ISNULL(c.Code, '') AttributeCode,
	  -- ISNULL(d.Code, '') AttributeDataCode,
	   ISNULL(c.Name, '') AttributeDataName
       -- ISNULL(b.count,0) as container_complete
FROM mes_main.dbo.rule_CodeSectionConfig a
    LEFT JOIN mes_main.dbo.df_source b
        ON a.remark = b.source_value
           AND a.CodeSection_Code = b.source_group_name
	LEFT JOIN mes_main.dbo.WoAttributeOption c
		ON c.Code = a.CodeSection_Code
	--LEFT JOIN mes_main.dbo.WoAttributeData d
		--ON d.AttributeId = c.Id
WHERE a.CodingRule_Code = @CodingRule_Code
  ORDER BY a.CodeSection_Seq";

            // The rule code is bound to @CodingRule_Code. Rows come back as dynamic objects whose
            // members are the column names and aliases selected above.
            return Db.SqlQueryable<dynamic>(str).AddParameters(new { CodingRule_Code = codeRule }).ToList();
        }
        /// <summary>
        /// 流水号详情ByWorker
        /// </summary>
        /// <param name="codeRule"></param>
        /// <returns></returns>
        public List<object> GetRuleList(string codeRule,string workOrder,string type)
        {
            // Returns the same segment rows as GetRuleList2, plus a LEFT JOIN to
            // rule_Create_NewWorkorder limited to one work order and one attribute type.
            // sourceDesc and sourceValue default to '', but sourceId and container_complete are
            // not wrapped in ISNULL, so they are NULL for a segment with no entry for that work
            // order.
            string str = @"
SELECT top 1000 a.*,
       ISNULL(b.source_desc, '') source_desc,
       ISNULL(b.source_id, 0) source_id,
       ISNULL(b.source_value, '') source_value,
	   ISNULL(c.Name, '') AttributeName,
	   ISNULL(c.Code, '') AttributeCode,
	  -- ISNULL(d.Code, '') AttributeDataCode,
	   ISNULL(c.Name, '') AttributeDataName,
	   ISNULL(e.Source_Desc, '') sourceDesc,
	   ISNULL(e.Source_Code, '') sourceValue,
       e.id sourceId,
       e.container_complete
FROM mes_main.dbo.rule_CodeSectionConfig a
    LEFT JOIN mes_main.dbo.df_source b
        ON a.remark = b.source_value
           AND a.CodeSection_Code = b.source_group_name
	LEFT JOIN mes_main.dbo.WoAttributeOption c
		ON c.Code = a.CodeSection_Code
	--LEFT JOIN mes_main.dbo.WoAttributeData d
		--ON d.AttributeId = c.Id
	LEFT JOIN mes_main.dbo.rule_Create_NewWorkorder e
	    ON e.SourceGroup_Code = a.CodeSection_Code AND e.workorder = @workorder AND e.Attribute = @Attribute --and a.id = e.setkey
WHERE a.CodingRule_Code = @CodingRule_Code
  ORDER BY a.CodeSection_Seq";

            // The anonymous object's property names must match the @workorder, @Attribute and
            // @CodingRule_Code placeholders, or the values are not bound.
            return Db.SqlQueryable<dynamic>(str).
                AddParameters(new { 
                CodingRule_Code = codeRule,
                workorder = workOrder,
                Attribute = type
                }).ToList();
        }
        /// <summary>
        /// 单据属性
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public List<object> GetRuleWorkerOrder(string code)
        {
            // Returns the option with this Code once for each of its WoAttributeData entries, with
            // the entry's Code as remark. An option with no data still gives one row whose remark
            // and descriptions are NULL, and an unknown code gives no rows.
            string str = @"  select a.Id, a.Name,a.Code,c.Code as remark,c.Description descriptions,a.sqlstring,a.Message
                    FROM [mes_main].[dbo].[WoAttributeOption] a
                    left join mes_main.dbo.WoAttributeData c 
                    on c.AttributeId = a.Id where a.Code =@Code";
            return Db.SqlQueryable<dynamic>(str).
                AddParameters(new
                {
                    Code = code,
                }).ToList();
        }
        /// <summary>
        /// 编辑集合
        /// </summary>
        /// <param name="id"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public bool UpdateRule(int id, string remark)
        {
            string str = @"UPDATE mes_main.dbo.rule_CodeSectionConfig SET remark = @remark WHERE id = @id";

            // Returns true only when a row with this id was changed, so an unknown id gives false.
            return Db.Ado.ExecuteCommand(str, new { remark = remark, id = id }) > 0;
        }
        /// <summary>
        /// 唯一检查
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<rule_CodeSectionConfig> GetCodeSectionUnique(int id)
        {
            // An empty list means no segment has this id, and a non-empty list means it exists.
            return Db.Queryable<rule_CodeSectionConfig>().Where(it => it.id == id).ToList();
        }
        /// <summary>
        /// 根据编码规则Code获取流水号配置项
        /// </summary>
        /// <param name="codeRule"></param>
        /// <returns></returns>
        public List<rule_CodeSectionConfig> GetCodeSectionByCodeRule(string codeRule)
        {
            // This query has no ORDER BY, so the segments are not sorted by CodeSection_Seq the
            // way the SQL reads are.
            return Db.Queryable<rule_CodeSectionConfig>().Where(it => it.CodingRule_Code == codeRule).ToList();
        }

        /// <summary>
        /// 删除Section
        /// </summary>
        /// <param name="codeRule"></param>
        /// <returns></returns>
        public bool DeleteSection(string codeRule)
        {
            string str = "DELETE FROM mes_main.dbo.rule_CodeSectionConfig WHERE CodingRule_Code = @CodingRule_Code";

            // Returns false also when the rule simply had no segments to remove.
            return Db.Ado.ExecuteCommand(str, new { CodingRule_Code = codeRule }) > 0;
        }
        /// <summary>
        /// 添加Section
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddSection(rule_CodeSectionConfig model)
        {
            // Returns true when the insert affected at least one row.
            return Db.Insertable<rule_CodeSectionConfig>(model).ExecuteCommand() > 0;
        }
    }
}

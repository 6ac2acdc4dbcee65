/*
 * Reads and edits the segment setup of coding rules in rule_CodeSectionConfig. GetRuleList2 and
 * GetRuleList run raw SQL that returns one row per segment in CodeSection_Seq order, joined to its
 * df_source entry and its WoAttributeOption. GetRuleList also joins the value recorded for a given
 * work order and attribute type. GetRuleWorkerOrder lists one attribute option with its data
 * entries. Typed queries fetch segments by id or by rule code, and the writes update one remark,
 * delete every segment of a rule, or insert one segment. The write statements bind null strings as
 * empty strings.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    /// <summary>
    /// 编码规则配置
    /// </summary>
    public class CodeSectionRepository: Repository<rule_CodeSectionConfig>,ICodeSectionRepository
    {
        /// <summary>
        /// 编码规则配置
        /// </summary>
        /// <param name="unitOfWork"></param>
        public CodeSectionRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 查询编码下的所有规则
        /// </summary>
        /// <param name="codeRule">编码</param>
        /// <returns></returns>
        public List<object> GetRuleList2(string codeRule)
        {
            // Returns one row per segment of the rule, at most 1000. The LEFT JOINs keep segments
            // that have no df_source or WoAttributeOption match, and ISNULL turns the gaps into ''
            // or 0. The df_source entry is matched on both remark = source_value and
            // CodeSection_Code = source_group_name, so the remark set by UpdateRule decides which
            // source description is shown. AttributeName and AttributeDataName both carry c.Name.
            var sql = @"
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

            // Rows are materialised as object, and the rule code is bound to @CodingRule_Code.
            return Db.SqlQueryable<object>(sql).AddParameters(new { CodingRule_Code = codeRule }).ToList();
        }

        /// <summary>
        /// 查询创建工单的编码规则
        /// </summary>
        /// <param name="codeRule">编码</param>
        /// <param name="workOrder">workOrder</param>
        /// <param name="type">工单,wafer_lot,die_qty,die_size</param>
        /// <returns></returns>
        public List<object> GetRuleList(string codeRule, string workOrder, string type)
        {
            // Extends the GetRuleList2 query with a LEFT JOIN to rule_Create_NewWorkorder,
            // filtered by work order and attribute type. sourceDesc and sourceValue default to ''.
            // sourceId and container_complete have no ISNULL, so they stay NULL for a segment with
            // nothing recorded for that work order and type.
            var sql = @"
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

            // The three property names match the @CodingRule_Code, @workorder and @Attribute
            // placeholders. Renaming either side breaks the binding.
            return Db.SqlQueryable<object>(sql).AddParameters(new { CodingRule_Code = codeRule, workorder= workOrder, Attribute = type }).ToList();
        }

        /// <summary>
        /// 查询Attribute
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public List<object> GetRuleWorkerOrder(string code)
        {
           // Returns one row per WoAttributeData entry of the option with this Code, with the
           // entry's Code exposed as remark. An option with no entries yields one row with NULL
           // remark and descriptions, and an unknown code yields nothing.
           var sql = @"  select a.Id, a.Name,a.Code,c.Code as remark,c.Description descriptions,a.sqlstring,a.Message
                    FROM [mes_main].[dbo].[WoAttributeOption] a
                    left join mes_main.dbo.WoAttributeData c 
                    on c.AttributeId = a.Id where a.Code =@Code";
            // The code is bound to @Code, and the rows come back as objects.
            return Db.SqlQueryable<object>(sql).AddParameters(new { Code = code }).ToList();

        }

        /// <summary>
        /// 更新编码格式规则
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public bool UpdateRule(int id, string remark)
        {
            var sql = "UPDATE mes_main.dbo.rule_CodeSectionConfig SET remark = @remark WHERE id = @id";
            // A null remark is stored as an empty string, so this method never writes NULL into
            // remark. It returns true only if a row with this id changed.
            return Db.Ado.ExecuteCommand(sql, new { remark = remark ?? string.Empty, id })>0;
        }

        /// <summary>
        /// 根据ID查询编码
        /// </summary>
        /// <param name="id">id</param>
        /// <returns></returns>
        public List<rule_CodeSectionConfig> GetCodeSectionUnique(int id)
        {
            // An empty result means the id is unused, and one row means it exists.
            return Db.Queryable<rule_CodeSectionConfig>().Where(it => it.id == id).ToList();
        }

        /// <summary>
        /// 根据编码查询编码格式
        /// </summary>
        /// <param name="codeRule">编码</param>
        /// <returns></returns>
        public List<rule_CodeSectionConfig> GetCodeSectionByCodeRule(string codeRule)
        {
            // This query has no ordering, so the segments are not sorted by CodeSection_Seq here.
            return Db.Queryable<rule_CodeSectionConfig>().Where(it => it.CodingRule_Code == codeRule).ToList();
        }

        /// <summary>
        /// 根据编码删除编码格式
        /// </summary>
        /// <param name="codeRule">编码</param>
        /// <returns></returns>
        public bool DeleteSection(string codeRule)
        {
            var sql = "DELETE FROM mes_main.dbo.rule_CodeSectionConfig WHERE CodingRule_Code = @codeRule";
            // A null rule code is bound as '', so only segments whose CodingRule_Code is the empty
            // string would be removed. The method returns false when nothing matched.
            return Db.Ado.ExecuteCommand(sql, new { codeRule = codeRule ?? string.Empty }) > 0;
        }

        /// <summary>
        /// 添加编码格式
        /// </summary>
        /// <param name="model">定义model</param>
        /// <returns></returns>
        public bool AddSection(rule_CodeSectionConfig model)
        {
            // Insertable infers the entity type from model. The method returns true when at least
            // one row was inserted.
            return Db.Insertable(model).ExecuteCommand() > 0;
        }
    }
}

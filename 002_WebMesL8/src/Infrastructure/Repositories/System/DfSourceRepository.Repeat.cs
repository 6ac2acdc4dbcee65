/*
 * Reads and maintains df_source entries. Each entry is a description and value pair inside a named
 * group, with an active flag. The file also lists picture-uploading processes from df_processes.
 * Simple lookups use SqlSugar's fluent Queryable, where WhereIF adds a condition only when its
 * first argument is true. Joined, column-aliased and row-capped reads are raw SQL against
 * mes_main.dbo. Each method runs its own statements on the Db handle, so calls share no state and
 * need no set order. AddSource inserts without a duplicate check of its own, and CheckOptionExist
 * is a separate query.
 */
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class DfSourceRepository : Repository<df_source>, IDfSourceRepository
    {
        public DfSourceRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 获取下拉框匹配
        /// </summary>
        /// <returns></returns>
        public List<df_source> GetDfSourceOption()
        {
            // Only rows with active_flag 1 come back, from every group and with no ordering
            // applied, so inactive entries never appear here.
            return Db.Queryable<df_source>()
                .Where(it => it.active_flag == 1)
                .ToList();
        }
        /// <summary>
        /// 删除下拉框匹配信息
        /// </summary>
        /// <param name="ids"></param>
        public bool DelOption(int[] ids)
        {
            // Deletes by primary key for each id in the array. The result is true when at least
            // one row was removed, so ids that no longer exist only lower the count.
            return Db.Deleteable<df_source>().In(ids).ExecuteCommand() > 0;
        }
        /// <summary>
        /// 新增下拉框匹配信息
        /// </summary>
        /// <param name="model"></param>
        public int AddSource(df_source model)
        {
            // Returns the number of inserted rows, normally 1. Nothing here rejects an entry that
            // repeats an existing description or value.
            return Db.Insertable(model).ExecuteCommand();
        }
        /// <summary>
        /// 获取工单映射表根据条件
        /// </summary>
        public List<df_source> GetOptionIdUnique(string sgd, string sv, string groupname)
        {
            // The first pass matches group name and description as substrings (LIKE), skipping
            // each condition whose argument is empty, and orders by group name. WITH(NOLOCK) reads
            // without shared locks, so rows from uncommitted transactions can show up.
            var res = Db.Queryable<df_source>()
               .WhereIF(!string.IsNullOrEmpty(groupname), it => it.source_group_name.Contains(groupname))
               .WhereIF(!string.IsNullOrEmpty(sgd), it => it.source_desc.Contains(sgd))
               .With("WITH(NOLOCK) ")
               .OrderBy(it => it.source_group_name)
               .ToList();
            // sv is only used when the description pass found nothing. With groupname "G", sgd
            // "red" and sv "R1", rows whose description contains "red" win and "R1" is ignored. If
            // sgd and groupname are both empty, the first pass matches every row, so the fallback
            // runs only on an empty table.
            if (res.Count == 0)
            {
                return Db.Queryable<df_source>()
                .WhereIF(!string.IsNullOrEmpty(groupname), it => it.source_group_name.Contains(groupname))
                .WhereIF(!string.IsNullOrEmpty(sv), it => it.source_value.Contains(sv))
                .With("WITH(NOLOCK) ")
                .OrderBy(it => it.source_group_name)
                .ToList();
            }
            return res;

        }
        /// <summary>
        /// 判断配置是否已存在
        /// </summary>
        /// <param name="sourceDesc"></param>
        /// <param name="sourceValue"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public bool CheckOptionExist(string sourceDesc, string sourceValue, string groupName)
        {
            // True when the group already holds an entry with the same description or the same
            // value, so a clash on either field counts. In group "G", an existing ("Red","1")
            // blocks ("Red","2") and also ("Blue","1"). Matching is exact, unlike the Contains
            // filters above.
            return Db.Queryable<df_source>()
                .With("WITH(NOLOCK) ")
                .Any(t => t.source_group_name == groupName && (t.source_desc == sourceDesc || t.source_value == sourceValue));
        }
        /// <summary>
        /// 根据组名,描述,键值获取下拉框匹配信息
        /// </summary>
        /// <param name="sourceDesc"></param>
        /// <param name="sourceValue"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public df_source GetOptionByValueAndDesc(string sourceDesc, string sourceValue, string groupName)
        {
            // All three fields must match exactly. Single returns null when no row matches and
            // throws when more than one row does.
            return Db.Queryable<df_source>()
                .Where(t => t.source_group_name == groupName && t.source_desc == sourceDesc && t.source_value == sourceValue)
                .With("WITH(NOLOCK) ")
                .Single();
        }
        /// <summary>
        /// 下拉框查询
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<df_source> GetSourceList(GetSourceModel model)
        {
            // active_flag must equal model.Flag, so the caller chooses active or inactive rows.
            // GroupName is an exact match when given. SourceDesc is searched as a substring of
            // either description or value. Results run from the highest source_id down.
            return Db.Queryable<df_source>()
                .Where(it => it.active_flag == model.Flag)
                .WhereIF(!string.IsNullOrEmpty(model.GroupName), it => it.source_group_name == model.GroupName)
                .WhereIF(!string.IsNullOrEmpty(model.SourceDesc), it => it.source_desc.Contains(model.SourceDesc) || it.source_value.Contains(model.SourceDesc))
                .With("WITH(NOLOCK) ")
                .OrderBy(it => it.source_id, SqlSugar.OrderByType.Desc)
                .ToList();
        }
        /// <summary>
        /// 下拉框查询[SQL优化]
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<object> GetSourceListBySql(GetSourceModel model)
        {
            // The left join adds source_group_type, so an entry whose group has no df_source_group
            // row still returns, with a null type. TOP (2000) keeps the first 2000 rows after
            // ordering by group name.
            var sql = @"SELECT TOP (2000) a.*,b.source_group_type  FROM mes_main.dbo.df_source  a
                                                                    left join mes_main.dbo.df_source_group b on b.source_group_name = a.source_group_name
                                                                    WHERE a.active_flag = @Flag";
            // Optional clauses are appended as text while values stay bound parameters. Here
            // GroupName and SourceDesc both match exactly, and SourceDesc may equal either the
            // description or the value.
            if (!string.IsNullOrEmpty(model.GroupName))
            {
                sql += " AND a.source_group_name = @GroupName";
            }
            if (!string.IsNullOrEmpty(model.SourceDesc))
            {
                sql += " AND (a.source_desc = @SourceDesc OR a.source_value = @SourceDesc)";
            }
            sql += " ORDER BY a.source_group_name";
            // All three values are bound even when their clause was not appended. Rows come back
            // as untyped objects so the extra source_group_type column has a place.
            return Db.SqlQueryable<object>(sql).AddParameters(new { model.Flag, model.GroupName, model.SourceDesc}).ToList();
        }
        /// <summary>
        /// 业务规则新增实体类 SourceVal查询返回1，不存在返回0
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int GetSourceListBySourceVal(df_source model)
        {
            // Returns 1 when at least one row has this source_value and 0 otherwise. When
            // source_value is empty, no WHERE is added, so the answer is 1 as soon as the table
            // holds any row. TOP (2000) only bounds how many rows are fetched to reach that count.
            var sql = @"SELECT TOP (2000) * FROM mes_main.dbo.df_source";
            if (!string.IsNullOrEmpty(model.source_value))
            {
                sql = sql + " WHERE source_value = @source_value";
            }
            if (Db.SqlQueryable<df_source>(sql).AddParameters(new { model.source_value }).ToList().Count > 0)
            {
                return 1;//存在
            }
            else
            {
                return 0;//不存在
            }
        }
        /// <summary>
        /// 根据id集合获取键值
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        public List<string> GetDataByIdList(List<int> idList)
        {
            // DISTINCT collapses ids that share a value, so the returned list can be shorter than
            // idList, and unknown ids add nothing. The Select projects source_value out of the
            // query.
            var sql = @"SELECT DISTINCT(source_value) FROM mes_main.dbo.df_source WHERE source_id IN (@SourceId)";

            return Db.SqlQueryable<df_source>(sql).AddParameters(new { SourceId = idList }).Select(x => x.source_value).ToList();
        }
        /// <summary>
        /// 按制令匹配中删除条目
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool DelOption(string name)
        {
            // Removes every row with this exact value in any group, not just one entry. Returns
            // true when at least one row went.
            var sql = "DELETE mes_main.dbo.df_source WHERE source_value = @name";
            return Db.Ado.ExecuteCommand(sql, new { name }) > 0;
        }

        /// <summary>
        /// 获取所有分组
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public List<df_source> GetSourceOption(string groupName)
        {
            // Exact group name and active rows only, unordered.
            return Db.Queryable<df_source>().Where(it => it.source_group_name == groupName&&it.active_flag==1)
                .ToList();
        }

        /// <summary>
        /// Only groups whose source_group_type is 'wo' are read, and active_flag is not checked.
        /// Because of the left join, a 'wo' group with no entries still yields one row whose
        /// df_source columns are all null.
        /// </summary>
        public List<df_source> GetSourceOption()
        {
            var sql = @"select b.* from df_source_group a 
left join df_source b on a.source_group_name = b.source_group_name
where a.source_group_type = 'wo'";
            return Db.SqlQueryable<df_source>(sql).ToList();
        }
        /// <summary>
        /// 按制令匹配分页查询
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<df_source> GetSourcePageList(GetSourcePageModel model,ref int total)
        {
            // Uses the same active-only, exact-group rule as GetSourceOption, plus an optional
            // substring search on description or value. ToPageList returns one page of PageSize
            // rows and writes the full match count into total. For example, 45 matches at PageSize
            // 20 give total 45 spread over three pages.
            return Db.Queryable<df_source>().Where(it => it.source_group_name == model.GroupName && it.active_flag == 1)
                 .WhereIF(!string.IsNullOrEmpty(model.SearchData), it => it.source_desc.Contains(model.SearchData) || it.source_value.Contains(model.SearchData))
                 .ToPageList(model.Page, model.PageSize, ref total);
        }

        /// <summary>
        /// 根据id查条目
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<df_source> GetSourceById(int id)
        {
            // Returns a list rather than one object, which is empty when the id is unknown.
            return Db.Queryable<df_source>().Where(it => it.source_id == id)
                .ToList();
        }
        /// <summary>
        /// 按制令匹配更新有效性
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool UpdateSourceFlag(UpdateSourceModel model)
        {
            // Sets active_flag on one entry and returns false when no row has that id.
            var sql = $"UPDATE df_source SET active_flag = {model.Flag} WHERE source_id = {model.Id}";
            return Db.Ado.ExecuteCommand(sql) > 0;
        }
        /// <summary>
        /// 获取工id集合
        /// </summary>
        /// <param name="groupName"></param>
        /// <returns></returns>
        public List<object> GetDfSourceListByGroupName(string groupName)
        {
            // Columns are aliased to PascalCase names, which become the member names of the
            // returned objects. WHERE 1 = 1 lets the optional clause begin with "and". An empty
            // groupName returns the whole table, active and inactive.
            string sql = @"
SELECT source_id AS SourceID,
       source_group_name AS SourceGroupName,
       source_group_desc AS SourceGroupDesc,
       source_desc AS SourceDesc,
       source_value AS SourceValue,
       snd_group AS SndGroup,
       active_flag AS ActiveFlag
FROM mes_main.dbo.df_source
WHERE 1 = 1";
            if (!string.IsNullOrEmpty(groupName))
            {
                sql += " and source_group_name=@source_group_name";
            }
            return Db.SqlQueryable<object>(sql).AddParameters(new { source_group_name = groupName }).ToList();
        }

        /// <summary>
        /// 获取电芯色差分选判定色差匹配
        /// </summary>
        /// <returns></returns>
        public List<df_source> GetColorForSeparator()
        {
            // Returns the MOD_COLOR rows plus one fixed row whose description and value are both
            // 其它 with active flag '1', joined by UNION ALL, so the list is never empty. Only three
            // columns are selected, so other df_source properties such as source_id keep their
            // defaults.
            var strSql = @"SELECT 
                       source_desc,source_value,active_flag
                       FROM mes_main.dbo.df_source
                       where source_group_name='MOD_COLOR'
                       union all 
                       select '其它','其它','1'
                       ";
            return Db.SqlQueryable<df_source>(strSql).ToList();
        }

        /// <summary>
        /// 获取电芯色差分选判定色差匹配
        /// </summary>
        /// <returns></returns>
        public List<df_source> GetColorForCell()
        {
            // Same shape as GetColorForSeparator, but for group CELL_COLOR, again with the fixed
            // 其它 row appended.
            var strSql = @"SELECT 
                       source_desc,source_value,active_flag
                       FROM mes_main.dbo.df_source
                       where source_group_name='CELL_COLOR'
                       union all 
                       select '其它','其它','1'
                       ";
            return Db.SqlQueryable<df_source>(strSql).ToList();
        }

        /// <summary>
        /// 获取允许设置的工序
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<SetELSiteModel> ListGetElSiteList(GetELSiteModel model)
        {
            // Reads df_processes rather than df_source. It keeps processes with is_pic_uploader 1
            // and the requested active flag, mapping process_code to SourceValue and descriptions
            // to SourceDesc.
            return Db.Queryable<df_processes>()
                .Where(j => j.active_flag == model.Flag && j.is_pic_uploader == 1)
                .Select(x => new SetELSiteModel()
                {
                    SourceValue = x.process_code,
                    SourceDesc = x.descriptions
                }).ToList();
        }
    }
}

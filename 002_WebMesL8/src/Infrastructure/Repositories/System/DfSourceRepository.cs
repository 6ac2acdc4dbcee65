/*
 * Queries and edits df_source entries, which are description and value pairs grouped by
 * source_group_name with an active flag. It also offers one df_source_group lookup and a list of
 * picture-uploading processes. Simple filters go through SqlSugar's fluent Queryable, where
 * WhereIF applies a condition only when its first argument is true. Joins, column aliases and row
 * caps are raw SQL against mes_main.dbo, with optional clauses appended as text. Each method runs
 * independent statements on the Db handle, so calls share no state and need no order.
 */
using Apewer;
using Apewer.Internals;
using Apewer.Source;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class DfSourceRepository : Repository<df_source>, IDfSourceRepository
    {
        public DfSourceRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        public List<df_source> GetDfSourceOption()
        {
            // Returns active rows from every group, unordered.
            return Db.Queryable<df_source>().Where(it => it.active_flag == 1).ToList();
        }
            /// <summary>
            /// True when at least one primary key in ids matched a row; ids that match nothing only
            /// lower the count.
            /// </summary>
            public bool DelOption(int[] ids)
        {
            return Db.Deleteable<df_source>().In(ids).ExecuteCommand() > 0;
        }
        public int AddSource(df_source model)
        {
            // Returns the inserted row count. Duplicate checks are not made here; CheckOptionExist
            // is a separate call.
            return Db.Insertable(model).ExecuteCommand();
        }
        public List<df_source> GetOptionIdUnique(string sourceDesc,string sourceValue,string groupname)
        {
            // Filters group and description as substrings (LIKE), skipping each filter whose
            // argument is empty. WITH(NOLOCK) reads without shared locks and can return
            // uncommitted rows.
            var data= Db.Queryable<df_source>()
                .WhereIF(!string.IsNullOrEmpty(groupname),it=>it.source_group_name.Contains(groupname))
                .WhereIF(!string.IsNullOrEmpty(sourceDesc), it => it.source_desc.Contains(sourceDesc))
                .With("WITH(NOLOCK) ")
                .OrderBy(it=>it.source_group_name)
                .ToList();
            // Example: with groupname "G", sourceDesc "red" and sourceValue "R1", any description
            // match is returned and "R1" is never looked at. If groupname and sourceDesc are both
            // empty, the first query matches everything, so the fallback only runs on an empty
            // table.
            if (data.Count == 0)
            {
                // In this fallback the value filter applies when sourceValue is non-empty.
                return Db.Queryable<df_source>()
               .WhereIF(!string.IsNullOrEmpty(groupname), it => it.source_group_name.Contains(groupname))
               .WhereIF(!string.IsNullOrEmpty(sourceValue), it => it.source_value.Contains(sourceValue))
               .With("WITH(NOLOCK) ")
               .OrderBy(it => it.source_group_name)
               .ToList();
            }
            return data;
        }
        public bool CheckOptionExist(string sourceDesc, string sourceValue,string groupName)
        {
            // Exact match. Returns true if the group already has the same description or the same
            // value, so ("Red","2") is refused when ("Red","1") exists, and so is ("Blue","1").
            return Db.Queryable<df_source>().With("WITH(NOLOCK) ").Any(t=>t.source_group_name == groupName && (t.source_desc == sourceDesc || t.source_value == sourceValue));
        }
        public df_source GetOptionByValueAndDesc(string sourceDesc, string sourceValue, string groupName)
        {
            // Single returns null when no row has all three fields and throws when more than one
            // does.
            return Db.Queryable<df_source>().Where(t => t.source_group_name == groupName && t.source_desc == sourceDesc && t.source_value == sourceValue).With("WITH(NOLOCK) ").Single();
        }
        public df_source_group GetOptionGroupByName(string sourceGroupName)
        {
            // The same Single rule applies to the group record: null for an unknown name, and an
            // exception if the name appears twice.
            return Db.Queryable<df_source_group>().Where(t => t.source_group_name == sourceGroupName).With("WITH(NOLOCK) ").Single();
        }
        public List<df_source> GetSourceList(GetSourceModel model)
        {
            // sql collects only the optional AND clauses, and string.Format then places model.Flag
            // and these clauses into the full statement.
            string sql = string.Empty;
            if (!string.IsNullOrEmpty(model.GroupName))
            {
                sql = sql + " and b.source_group_name = @GroupName";
            }
            if (!string.IsNullOrEmpty(model.SourceDesc))
            {
                sql = sql + " and (a.source_desc = @SourceDesc or a.source_value = @SourceDesc)";
            }
            // Group name and description come from df_source_group through a left join, so an
            // entry without a group row returns null for them. When GroupName is given, such
            // entries drop out because the filter is on b. SourceDesc must equal the description
            // or the value exactly. There is no ORDER BY and no row cap.
            string sqlstr = string.Format(@"select a.source_id,b.source_group_name,b.source_group_desc,a.source_desc,a.source_value,a.snd_group,a.active_flag from mes_main.dbo.df_source a left join mes_main.dbo.df_source_group b on a.source_group_name = b.source_group_name where a.active_flag={0} {1}", model.Flag, sql);
            return Db.SqlQueryable<df_source>(sqlstr).AddParameters(new { GroupName = model.GroupName, SourceDesc = model.SourceDesc }).ToList();
        }
        public List<object> GetSourceListBySql(GetSourceModel model)
        {
            // The left join adds source_group_type, and TOP (2000) keeps the first 2000 rows after
            // ordering by group name. Both optional filters are exact.
            string sql = @"SELECT TOP (2000) a.*,b.source_group_type  FROM mes_main.dbo.df_source  a
                                                                    left join mes_main.dbo.df_source_group b on b.source_group_name = a.source_group_name
                                                                    WHERE a.active_flag = @Flag";
            if (!string.IsNullOrEmpty(model.GroupName))
            {
                sql += " AND a.source_group_name = @GroupName";
            }
            if (!string.IsNullOrEmpty(model.SourceDesc))
            {
                sql += " AND (a.source_desc = @SourceDesc OR a.source_value = @SourceDesc)";
            }
            sql += " ORDER BY a.source_group_name";
            // Flag, GroupName and SourceDesc are bound every time, even when a clause was not
            // appended. Results are untyped objects so they can carry source_group_type.
            return Db.SqlQueryable<object>(sql).AddParameters(new { Flag = model.Flag, GroupName = model.GroupName, SourceDesc = model.SourceDesc }).ToList();
        }
        public int GetSourceListBySourceVal(df_source model)
        {
            // With an empty source_value no WHERE is added, so the method returns 1 whenever the
            // table holds any row. TOP (2000) only limits the fetch.
            string sql = "SELECT TOP (2000) * FROM mes_main.dbo.df_source";
            if(!string.IsNullOrEmpty(model.source_value))
            {
                sql = sql + " WHERE source_value = @source_value";
            }
            var rows = Db.SqlQueryable<df_source>(sql).AddParameters(new { model.source_value }).ToList();
            // ToList returns a list even when it is empty, so the row count decides the result.
            if(rows.Count > 0)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
        public List<string> GetDataByIdList(List<int> idList)
        {
            // Returns distinct values for the given ids, so ids sharing a value collapse and the
            // result can be shorter than idList.
            string sql = "SELECT DISTINCT(source_value) FROM mes_main.dbo.df_source WHERE source_id IN (@SourceId)";
            return Db.SqlQueryable<df_source>(sql).AddParameters(new { SourceId = idList }).Select(x=>x.source_value).ToList();
        }
        public bool DelOption(string name)
        {
            string sql = "DELETE mes_main.dbo.df_source WHERE source_value = @name";
            // Deletes every row with this value across all groups and returns true if any row was
            // removed.
            return Db.Ado.ExecuteCommand(sql, new { name = name })>0;
        }
        public List<df_source> GetSourceOption(string groupName)
        {
            // Exact group name and active entries only.
            return Db.Queryable<df_source>()
                .Where(it => it.source_group_name == groupName && it.active_flag == 1)
                .ToList();
        }

        public List<df_source> GetSourceOption()
        {
            // Reads only groups typed 'wo' and keeps inactive entries. The left join turns a 'wo'
            // group with no entries into one row of nulls.
            string sqlstr = @"select b.* from df_source_group a 
left join df_source b on a.source_group_name = b.source_group_name
where a.source_group_type = 'wo'";
            return Db.SqlQueryable<df_source>(sqlstr).ToList();
        }

        public List<df_source> GetSourcePageList(GetSourcePageModel model, ref int total)
        {
            // Returns one page of active entries in one exact group, with an optional substring
            // search on description or value. total receives the whole match count, for example 45
            // for three pages at PageSize 20.
            return Db.Queryable<df_source>()
                .Where(it => it.source_group_name == model.GroupName && it.active_flag == 1)
                .WhereIF(!string.IsNullOrEmpty(model.SearchData),it => it.source_desc.Contains(model.SearchData) || it.source_value.Contains(model.SearchData))
                .ToPageList(model.Page, model.PageSize, ref total);
        }

        public List<df_source> GetSourceById(int id)
        {
            // Empty list when the id is unknown.
            return Db.Queryable<df_source>()
                .Where(it => it.source_id == id)
                .ToList();
        }
        public bool UpdateSourceFlag(UpdateSourceModel model)
        {
            // Returns false when no row has model.Id.
            string sql = string.Format("UPDATE df_source SET active_flag = {0} WHERE source_id = {1}", model.Flag, model.Id);
            return Db.Ado.ExecuteCommand(sql)>0;
        }
        public List<object> GetDfSourceListByGroupName(string groupName)
        {
            // The aliases give the returned objects PascalCase member names. WHERE 1 = 1 lets the
            // optional clause start with "and", and an empty groupName returns every row.
            string sqlstr = @"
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
                sqlstr += " and source_group_name=@source_group_name";
            }
            return Db.SqlQueryable<object>(sqlstr).AddParameters(new { source_group_name=groupName}).ToList();
        }
        public List<df_source> GetColorForSeparator()
        {
            // Returns MOD_COLOR rows whether active or inactive. Only three columns are read, so
            // source_id and the group fields keep their defaults.
            string sql = @"SELECT 
                       source_desc,source_value,active_flag
                       FROM mes_main.dbo.df_source
                       where source_group_name='MOD_COLOR'
                       ";  
           return Db.SqlQueryable<df_source>(sql).ToList();           
        }
        public List<df_source> GetColorForCell()
        {
            // Same as GetColorForSeparator, but for group CELL_COLOR.
            string sql = @"SELECT 
                       source_desc,source_value,active_flag
                       FROM mes_main.dbo.df_source
                       where source_group_name='CELL_COLOR'
                       ";
            return Db.SqlQueryable<df_source>(sql).ToList();
        }

        /// <summary>
        /// 查询EL图像相关站点列表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<SetELSiteModel> ListGetElSiteList(GetELSiteModel model)
        {
			// The inner query collects each distinct process code that a config_workstation row
			// uses and whose df_processes record has is_pic_uploader = 1. The WHERE on p drops
			// workstation codes with no process row despite the left join. The outer join then
			// fetches full process rows for those codes, sorted by description, so a process
			// shared by several workstations appears once.
			string sql = @"
select p.* 
from (
    select distinct w.process_code
    from config_workstation w
    left join df_processes p on w.process_code = p.process_code
    where p.is_pic_uploader = 1
) x
left join df_processes p on x.process_code = p.process_code
order by p.descriptions
";
			// Each df_processes row becomes a SetELSiteModel carrying its code, description and
			// lang_id.
			return CollectionUtility.Map(Db.Ado.SqlQuery<df_processes>(sql), x => new SetELSiteModel {
				SourceValue = x.process_code,
				SourceDesc = x.descriptions,
				LangId = x.lang_id
			}).ToList();
        }

	}
}

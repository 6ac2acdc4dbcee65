/*
 * Maintains part types in mes_level4_iface.dbo.df_part_type: an active list, lookups by code or
 * list of codes, insert, edit, delete, unit-of-measure checks and clearing, and option lists for
 * selectors. Most methods build one SQL text and run it through the inherited Db, binding values
 * from anonymous objects; list arguments are bound as whole parameters for IN. CheckUom and
 * UpdateUom share part_type_uom: one lists the types using a unit, the other blanks that unit
 * wherever it appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class PartTypeRepository : Repository<df_part_type>, IPartTypeRepository
    {
        public PartTypeRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// 物料类型
        /// </summary>
        /// <returns></returns>
        public List<df_part_type> GetAll()
        {
            // Active types only, capped at 2000; a null Sort counts as 20000, so Sort 5, null and
            // 2 come back as 2, 5, null.
            string sql =
                @"SELECT TOP(2000)* FROM mes_level4_iface.dbo.df_part_type WHERE active_flag = 1 ORDER BY ISNULL(Sort, 20000)";
            return Db.SqlQueryable<df_part_type>(sql).ToList();
        }

        /// <summary>
        /// 获取单条物料类型
        /// </summary>
        /// <param name="partType"></param>
        /// <returns></returns>
        public df_part_type GetSingleData(string partType)
        {
            string sql = @"SELECT * FROM mes_level4_iface.dbo.df_part_type WHERE part_type = @PartType";
            // Returns the first matching row, or null when no type has that code.
            return Db.Ado.SqlQuery<df_part_type>(sql, new { PartType = partType }).FirstOrDefault();
        }

        /// <summary>
        /// 根据物料类型查询
        /// </summary>
        /// <param name="partTypeList"></param>
        /// <returns></returns>
        public List<df_part_type> GetDataList(List<string> partTypeList)
        {
            // The list is bound as one PartTypeList parameter inside IN; repeated codes do not
            // repeat rows.
            string sql = @"SELECT * FROM mes_level4_iface.dbo.df_part_type WHERE part_type IN (@PartTypeList)";
            var list = Db.Ado
                .SqlQuery<df_part_type>(sql, new { PartTypeList = partTypeList })
                .ToList();
            return list;
        }

        /// <summary>
        /// 插入物料类型
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddData(df_part_type model)
        {
            // Returns the affected row count of the insert.
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// 编辑物料类型
        /// </summary>
        /// <param name="partType"></param>
        /// <param name="desc"></param>
        /// <param name="uno"></param>
        /// <returns></returns>
        public bool UpdateData(string partType, string desc, string uno)
        {
            // Updates description and unit of the type whose code matches; the code is not
            // changed.
            string sql = "UPDATE mes_level4_iface.dbo.df_part_type SET descriptions  = @Desc, part_type_uom = @Uno WHERE part_type = @PartType";
            return Db.Ado.ExecuteCommand(sql, new { Desc = desc, Uno = uno, PartType = partType }) > 0;
        }

        /// <summary>
        /// 删除物料类型
        /// </summary>
        /// <param name="partType"></param>
        /// <returns></returns>
        public bool DelData(string partType)
        {
            string sql = "DELETE FROM mes_level4_iface.dbo.df_part_type WHERE part_type = @PartType";
            // Hard delete; true when the code existed.
            return Db.Ado.ExecuteCommand(sql, new { PartType = partType }) > 0;
        }

        /// <summary>
        /// 检查长度单位是否可用
        /// </summary>
        /// <param name="uom"></param>
        /// <returns></returns>
        public List<df_part_type> CheckUom(string uom)
        {
            // Lists every type using the unit; empty when none does.
            string sql = "SELECT * FROM mes_level4_iface.dbo.df_part_type WHERE part_type_uom = @Uom";
            return Db.SqlQueryable<df_part_type>(sql)
                .AddParameters(new
                {
                    Uom = uom
                })
                .ToList();
        }

        /// <summary>
        /// 更新物料类型单位
        /// </summary>
        /// <param name="uom"></param>
        /// <returns></returns>
        public bool UpdateUom(string uom)
        {
            // Clears the unit to an empty string on every type that used it.
            string sql = "UPDATE mes_level4_iface.dbo.df_part_type SET part_type_uom = '' WHERE part_type_uom = @Uom";
            // True when at least one type was changed.
            return Db.Ado.ExecuteCommand(sql, new { Uom = uom }) > 0;
        }

        /// <summary>
        /// Builds a selector list for one manager type, replacing a parent with its active children
        /// where it has any.
        /// </summary>
        public List<df_part_type> GetDfPartTypeOption(string managerType)
        {
            // a is each active type under the given managerType, b each active type whose
            // managerType is a's code; column by column, ISNULL prefers b. Example: for "X", A
            // under X with child B and C under X with none return B and C; a parent with two
            // children gives two rows. The table has no database prefix, so it resolves in the
            // current database.
            string sql = @"select   ISNULL(b.part_type, a.part_type) part_type,ISNULL( b.descriptions,a.descriptions) descriptions,ISNULL(b.part_type_uom,a.part_type_uom) part_type_uom,ISNULL(b.managerType,a.managerType) managerType,ISNULL(b.Sort,a.Sort) Sort,ISNULL(b.active_flag,a.active_flag) active_flag
 from df_part_type a
left
 join df_part_type b on a.part_type = b.managerType and b.active_flag = 1
where a.managerType = @ManagerType and a.active_flag = 1 ";
            // Binds ManagerType before ToList runs the query.
            return Db.SqlQueryable<df_part_type>(sql)
                .AddParameters(new
                {
                    ManagerType = managerType
                })
                .ToList();
        }

        /// <summary>
        /// Options for issuing material, leaving out MODULE and BOMID types.
        /// </summary>
        public List<df_part_type> GetOptionForIssue()
        {
            // Only code, description and unit are selected, so the remaining properties of the
            // returned objects stay at their defaults.
            string sql = @"
                SELECT part_type,
                       descriptions,
                       part_type_uom
                FROM mes_level4_iface.dbo.df_part_type
                WHERE active_flag = 1
	                  AND part_type NOT IN ('MODULE', 'BOMID')";
            return Db.SqlQueryable<df_part_type>(sql).ToList();
        }
    }
}

/*
 * Maintains part types in df_part_type: active list, lookup by code or code list, insert, edit,
 * delete, unit-of-measure checks and clearing, and two option lists for selectors. Most methods
 * run one SQL text through the inherited Db with values bound from an anonymous object. CheckUom
 * and UpdateUom work on the same part_type_uom column: the first lists the types that use a unit,
 * the second blanks that unit on all of them. GetDfPartTypeOption reads the table without a
 * database prefix, while the other queries name mes_level4_iface.dbo explicitly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.ViewModel;
namespace WebMes_L8.Infrastructure.Repositories.Material
{
    public class PartTypeRepository : Repository<df_part_type>, IPartTypeRepository
    {
        public PartTypeRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {

        }

        /// <summary>
        /// 获取所有零件种类
        /// </summary>
        /// <returns></returns>
        public List<df_part_type> GetAll()
        {
            // Active types only, at most 2000; ISNULL(Sort, 20000) ranks a missing Sort as 20000,
            // e.g. Sort values 3, null and 8 come back as 3, 8, null.
            var sql = "SELECT TOP(2000)* FROM mes_level4_iface.dbo.df_part_type WHERE active_flag = 1 ORDER BY ISNULL(Sort, 20000)";
            return Db.SqlQueryable<df_part_type>(sql).ToList();
        }

        /// <summary>
        /// 根据零件种类编码，获取零件种类
        /// </summary>
        /// <param name="partType">零件种类</param>
        /// <returns></returns>
        public df_part_type GetSingleData(string partType)
        {
            var sql = "SELECT * FROM mes_level4_iface.dbo.df_part_type WHERE part_type = @PartType";
            // FirstOrDefault yields the first matching row, or null when the code is unknown.
            return Db.Ado.SqlQuery<df_part_type>(sql, new { PartType = partType }).FirstOrDefault();
        }

        /// <summary>
        /// 根据零件种类获取零件种类列表
        /// </summary>
        /// <returns></returns>
        public List<df_part_type> GetDataList(List<string> partTypeList)
        {
            // Each code has its quotes doubled and is joined with "','", e.g. ["GLASS", "EVA"]
            // becomes GLASS','EVA, and the outer quotes come from the text below; a null list
            // throws ArgumentNullException from Select.
            var partTypeListStr = String.Join("','", partTypeList.Select(p => p?.Replace("'", "''")));
            var sql = "SELECT * FROM mes_level4_iface.dbo.df_part_type WHERE part_type IN ('" + partTypeListStr + "')";
            // No parameters are passed because the values are already in the text.
            return Db.Ado.SqlQuery<df_part_type>(sql).ToList();
        }

        /// <summary>
        /// 保存零件种类
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int AddData(df_part_type model)
        {
            // Returns the number of rows inserted.
            return Db.Insertable(model).ExecuteCommand();
        }

        /// <summary>
        /// 编辑零件种类
        /// </summary>
        /// <param name="partType">零件种类</param>
        /// <param name="desc">零件种类描述</param>
        /// <param name="uno">单位</param>
        /// <returns></returns>
        public bool UpdateData(string partType, string desc, string uno)
        {
            // Changes only description and unit; the type code itself is the match key and stays
            // as it is.
            var sql = "UPDATE mes_level4_iface.dbo.df_part_type SET descriptions  = @Desc, part_type_uom = @Uno WHERE part_type = @PartType";
            return Db.Ado.ExecuteCommand(sql, new { Desc = desc, Uno = uno, PartType = partType }) > 0;
        }

        /// <summary>
        /// 删除零件种类
        /// </summary>
        /// <param name="partType">零件种类</param>
        /// <returns></returns>
        public bool DelData(string partType)
        {
            // Removes the row outright; true when a row with that code existed.
            var sql = "DELETE FROM mes_level4_iface.dbo.df_part_type WHERE part_type = @PartType";
            return Db.Ado.ExecuteCommand(sql, new { PartType = partType }) > 0;
        }

        /// <summary>
        /// 检查单位是否在使用
        /// </summary>
        /// <param name="uom"></param>
        /// <returns></returns>
        public List<df_part_type> CheckUom(string uom)
        {
            // An empty result means no type uses the unit.
            var sql = @"SELECT * FROM mes_level4_iface.dbo.df_part_type WHERE part_type_uom = @Uom";
            return Db.SqlQueryable<df_part_type>(sql).AddParameters(new { Uom = uom }).ToList();
        }

        /// <summary>
        /// 去除零件种类的单位属性
        /// </summary>
        /// <param name="uom"></param>
        /// <returns></returns>
        public bool UpdateUom(string uom)
        {
            // Sets the unit to an empty string on every type that used it; true when any row
            // changed.
            var sql = "UPDATE mes_level4_iface.dbo.df_part_type SET part_type_uom = '' WHERE part_type_uom = @Uom";
            return Db.Ado.ExecuteCommand(sql, new { Uom = uom }) > 0;
        }

        /// <summary>
        /// 根据零件类型获取选项
        /// </summary>
        /// <returns></returns>
        public List<df_part_type> GetDfPartTypeOption(string managerType)
        {
            // Self-join: a holds active types whose managerType matches the argument, b their
            // active children whose managerType is a's code. Each column takes b's value when a
            // child exists, else a's, e.g. for "X", type A under X with child B and type C under X
            // with none give rows B and C. A parent with two children yields two rows, and a null
            // column in a child falls back to the parent's value.
            var sql = "select " +
                " ISNULL(b.part_type, a.part_type) part_type," +
                "ISNULL( b.descriptions,a.descriptions) descriptions," +
                "ISNULL(b.part_type_uom,a.part_type_uom) part_type_uom," +
                "ISNULL(b.managerType,a.managerType) managerType," +
                "ISNULL(b.Sort,a.Sort) Sort," +
                " ISNULL(b.active_flag,a.active_flag) active_flag\n" +
                " from df_part_type a\n" +
                "left\n" +
                " join df_part_type b on a.part_type = b.managerType and b.active_flag = 1\n" +
                "where a.managerType = @ManagerType and a.active_flag = 1 ";

            // Binds the manager type before ToList executes the query.
            return Db.SqlQueryable<df_part_type>(sql).AddParameters(new { ManagerType = managerType }).ToList();
        }

        /// <summary>
        /// 获取发料选项
        /// </summary>
        /// <returns></returns>
        public List<df_part_type> GetOptionForIssue()
        {
            //排除组件和BOMID
            var sql = @"
                SELECT part_type,
                       descriptions
                FROM mes_level4_iface.dbo.df_part_type
                WHERE active_flag = 1
	                  AND part_type NOT IN ('MODULE', 'BOMID')";

            // Only part_type and descriptions are selected, so the other properties of the
            // returned objects keep their default values.
            return Db.SqlQueryable<df_part_type>(sql).ToList();
        }
    }
}

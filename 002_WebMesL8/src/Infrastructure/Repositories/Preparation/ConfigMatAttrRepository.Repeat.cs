/*
 * Maintains material attribute settings in config_mat_attr. It inserts a setting, updates the
 * setting identified by part number and attribute code, and lists all settings for one part
 * number.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class ConfigMatAttrRepository : Repository<config_mat_attr>, IConfigMatAttrRepository
    {
        public ConfigMatAttrRepository(IUnitOfWork unitOfWork) : base(unitOfWork) { }

        /// <summary>
        /// config_mat_attr 数据表新增一行数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Insert(config_mat_attr data)
        {
            // True when at least one row was inserted.
            return Db.Insertable(data).ExecuteCommand() > 0;
        }

        /// <summary>
        /// config_mat_attr 数据表更新一行数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool update(config_mat_attr data)
        {
            // Rows are matched on part_nbr together with attr_code rather than on the entity key,
            // and their columns are written from data. When no row has that pair, nothing is
            // inserted and false is returned. When several rows share the pair, all of them are
            // updated.
            return Db.Updateable(data).WhereColumns(it => new { it.part_nbr, it.attr_code }).ExecuteCommand() > 0;
        }

        /// <summary>
        /// 获取物料工艺属性
        /// </summary>
        /// <param name="bom_part_nbr"></param>
        /// <returns></returns>
        public List<config_mat_attr> GetIssueAttr(string bom_part_nbr)
        {
            // Returns every column of each row for the part, and an unknown part gives an empty
            // list. The embedded line breaks and spaces are only layout inside the SQL text.
            var sql = "SELECT *\r\n            FROM mes_main.dbo.config_mat_attr\r\n            WHERE part_nbr = @part_nbr";
            return Db.SqlQueryable<config_mat_attr>(sql).AddParameters(new { part_nbr = bom_part_nbr }).ToList();
        }
    }
}

/*
 * Stores cell attribute values in config_mat_cell_attr. It also lists the distinct non-empty
 * values recorded for a set of attribute codes.
 */
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class ConfigMatCellAttrRepository : Repository<config_mat_cell_attr>, IConfigMatCellAttrRepository
    {
        public ConfigMatCellAttrRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// config_mat_cell_attr 数据表新增一行数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Insert(config_mat_cell_attr data)
        {
            // True when at least one row was inserted.
            return Db.Insertable(data).ExecuteCommand() > 0;
        }

        /// <summary>
        /// 根据属性编码获取 config_mat_cell_attr 中的属性值
        /// </summary>
        /// <param name="attrCode">属性</param>
        /// <returns></returns>
        public List<config_mat_cell_attr> GetByAttrCode(string[] attrCode)
        {
            // Grouping by value and code returns each distinct pair once, so two rows with code C
            // and value 5 give a single result. Rows with a null or empty value are skipped. Only
            // attr_value and attr_code are selected, so the other properties of the returned
            // entities are not filled from the table.
            string sql = @"select attr_value, attr_code from config_mat_cell_attr where attr_code in (@attr_code)
                and ISNULL(attr_value, '') <> '' group by attr_value, attr_code";
            // The whole array is passed as the one named attr_code parameter used by the IN list.
            return Db.Ado.SqlQuery<config_mat_cell_attr>(sql, new { attr_code = attrCode }).ToList();
        }
    }
}

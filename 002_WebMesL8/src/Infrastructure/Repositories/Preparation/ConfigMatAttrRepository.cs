using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Repositories.Preparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class ConfigMatAttrRepository : Repository<config_mat_attr>, IConfigMatAttrRepository
    {
        public ConfigMatAttrRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }



        public bool Insert(config_mat_attr data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }

        /// <summary>
        /// Matches the row to update by part number and attribute code rather than by primary key,
        /// so every row sharing that pair is overwritten.
        /// </summary>
        public bool update(config_mat_attr data)
        {
            return Db.Updateable(data).WhereColumns(it => new { it.part_nbr, it.attr_code }).ExecuteCommand() > 0;
        }

        /// <summary>
        /// Returns every attribute row recorded for one BOM part number, or an empty list when the
        /// part has none.
        /// </summary>
        public List<config_mat_attr> GetIssueAttr(string bom_part_nbr)
        {
            string query = @"SELECT *
            FROM mes_main.dbo.config_mat_attr
            WHERE part_nbr = @part_nbr";

            return Db.SqlQueryable<config_mat_attr>(query).AddParameters(new { part_nbr = bom_part_nbr }).ToList();
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Repositories.Preparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Preparation
{
    public class ConfigMatCellAttrRepository : Repository<config_mat_cell_attr>, IConfigMatCellAttrRepository
    {
        public ConfigMatCellAttrRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }



        public bool Insert(config_mat_cell_attr data)
        {
            return Db.Insertable(data).ExecuteCommand() > 0;
        }

        /// <summary>
        /// Returns each distinct value/code pair for the given attribute codes, leaving out null
        /// and empty values. The GROUP BY collapses duplicates, so rows from different parts that
        /// share a value come back once.
        /// </summary>
        public List<config_mat_cell_attr> GetByAttrCode(string[] attrCode)
        {
            string sql = @"select attr_value, attr_code from config_mat_cell_attr where attr_code in (@attr_code)
                and ISNULL(attr_value, '') <> '' group by attr_value, attr_code";
            return Db.Ado.SqlQuery<config_mat_cell_attr>(sql, new
            {
                attr_code = attrCode
            }).ToList();
        }

        public bool UpdateSingle(long aiid, int fifoNbr)
        {
            return Db.Ado.ExecuteCommand("update mes_main.dbo.config_mat_cell_attr set fifo_nbr = @fifo_nbr where ebin_id = @aiid", new { fifo_nbr = fifoNbr, aiid }) > 0;
        }
    }
}

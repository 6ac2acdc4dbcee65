/*
 * Adds an insert, a read by an array of attribute codes, and a single-row update keyed by a long
 * aiid.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IPreparation
{
    public interface IConfigMatCellAttrRepository : IRepository<config_mat_cell_attr>
    {
        bool Insert(config_mat_cell_attr data);

        List<config_mat_cell_attr> GetByAttrCode(string[] attrCode);

        /// <summary>
        /// 写入料箱物料的先进先出余量
        /// </summary>
        bool UpdateSingle(long aiid, int fifoNbr);
    }
}

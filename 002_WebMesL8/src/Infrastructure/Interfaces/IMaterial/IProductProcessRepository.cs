/*
 * Extends IRepository<config_product_process> with reads, an insert and deletes on rows keyed by
 * product code, area code and int process type id, plus a read and an update by type id alone.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface IProductProcessRepository : IRepository<config_product_process>
    {
        List<dynamic> GetProductProcessList(string productCode);

        int InsertProductProcess(config_product_process model);

        List<config_product_process> GetProductProcessByProductAndArea(string productCode, string areaCode, int processTypeId);

        bool DeleteProductProcessByProductAndArea(string productCode, string areaCode, int processTypeId);

        List<config_product_process> GetProductProcessByProcessType(int typeId);

        bool UpdateProcessType(int typeId);

        List<config_product_process> GetProductProcessByProduct(string productCode);

        /// <summary>
        /// Takes only the product code, unlike DeleteProductProcessByProductAndArea, which also
        /// narrows by area and type.
        /// </summary>
        bool DeleteProductProcessAll(string productCode);
    }
}

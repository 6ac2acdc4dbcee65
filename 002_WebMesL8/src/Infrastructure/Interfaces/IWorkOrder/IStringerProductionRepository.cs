/*
 * Repository contract for StringerProduction records: the latest entries as untyped objects, an
 * add that returns an int, and SoftDeleteById by id.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.MesMain;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface IStringerProductionRepository: IRepository<StringerProduction>
    {
        /// <summary>
        /// 最新记录
        /// </summary>
        /// <returns></returns>
        List<object> GetLatestList();

        int Add(StringerProduction model);

        bool SoftDeleteById(int id);
    }
}

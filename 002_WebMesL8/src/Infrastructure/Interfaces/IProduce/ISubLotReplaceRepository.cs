using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    /// <summary>
    /// 元素材受控变更
    /// </summary>
    public interface ISubLotReplaceRepository : IRepository<pack_material_lot>
    {
        /// <summary>
        /// 根据物料批次查询原材料批次
        /// </summary>
        /// <param name="lotNbrs">物料批次</param>
        /// <param name="newOrigBatchNbr">目标原材料批次</param>
        /// <returns></returns>
        List<SubLotReplaceItem> GetSubLotList(List<string> lotNbrs, string newOrigBatchNbr);

        /// <summary>
        /// 根据物料批次修改原材料批次
        /// </summary>
        /// <param name="lotNbrs"></param>
        /// <param name="newOrigBatchNbr"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        int UpdateOrigBatchByLotNbrs(List<string> lotNbrs, string newOrigBatchNbr, string userName);
    }
}

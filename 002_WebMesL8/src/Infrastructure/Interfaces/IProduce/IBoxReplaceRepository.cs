using Apewer.Source;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IProduce
{
    /// <summary>
    /// 批号更换（电芯已下线）
    /// </summary>
    public interface IBoxReplaceRepository : IRepository<trace_componnet_lot>
    {
        /// <summary>
        /// 根据序列号和目标批次获取数据
        /// </summary>
        /// <param name="serialNbrs">序列号</param>
        /// <param name="newLotNbr">目标批次</param>
        List<BoxReplaceCellLot> GetCellLotList(List<string> serialNbrs, string newLotNbr);
        /// <summary>
        /// 根据序列号修改批次
        /// </summary>
        /// <param name="serialNbrs"></param>
        /// <param name="newLotNbr"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        int UpdateCellLotBySerials(List<string> serialNbrs, string newLotNbr, string userName);
    }
}

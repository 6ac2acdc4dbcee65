using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService
{
    /// <summary>
    /// Pallet lookup, status change and ERP stock-in for the warehouse side.
    /// </summary>
    public interface IWmsService
    {
        /// <summary>
        /// 模组托盘信息
        /// </summary>
        /// <param name="pallet_nbr"></param>
        /// <returns></returns>
        pack_pallets[] GetPallet(string[] pallet_nbr);


        /// <summary>
        /// 更改包装托盘状态
        /// </summary>
        /// <returns></returns>
        string ChangePalletStauts(string userName, string pallet_nbr);

        /// <summary>
        /// 获取推送失败日志
        /// </summary>
        /// <returns></returns>
        List<ERPUnapprovalLog> GetUnapprovalLog();

        /// <summary>
        /// 入库
        /// </summary>
        /// <param name="pallet_nbr"></param>
        /// <returns></returns>
        pack_pallets[] CallErpStockIn(string userName, string pallet_nbr, string erpStock, string erpLocation, string erpSalesman, string type, string lotno);
    }
}

/*
 * Declares pallet packing and grading. It covers packing a pallet, querying unclosed pallets,
 * looking up a pallet's serials, order data and label data, stacking two pallets, and grading
 * serials into a pallet.
 */
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.Pack
{
    public interface INormalPackService
    {
        #region 正常包装
        /// <summary>
        /// 正常包装
        /// </summary>
        /// <param name="model">
        /// 包装信息
        /// </param>
        string DoPackPallet(PackPalletModel model,string user,out PackReturnModel data);
        List<pack_pallets> GetUnClosePalletList();
        List<pack_pallets> GetUnClosePalletListById(string v_wksId);
        List<assembly_status> GetSerialByPallet(string pallet);
        List<object> GetWorkOrderInfo(string pallet);
        List<object> GetMarkeLabelByWorkOrder(string serialNbr);
        List<object> GetPalletInfoByNo(string pallet);
        /// <summary>
        /// Takes the two pallet numbers plus user, area, class and res strings. StackPalletIsMix
        /// takes the same pallet pair and returns a bool.
        /// </summary>
        string SaveStackPallet(string pallet1, string pallet2, string username, string areacode, string classname, string res);
        ExecuteApplyStorageIn StackApplyIn();
        bool StackPalletIsMix(string pallet1, string pallet2);
        #endregion
        #region 为组件定档

        /// <summary>
        /// 为组件定档
        /// </summary>
        pack_pallets DoGradingPack(string[] serialNbr,string WksId,string palletNbr);
        #endregion
    }
}

using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.IService.IManufacture
{
    /// <summary>
    /// Moves pallets or serial numbers from one work order to another.
    /// </summary>
    public interface IPalletTransToWoService
    {
        /// <summary>
        /// Lists work orders for the area. The rows come back through data.
        /// </summary>
        string GetSelectedWo(string areaCode, out List<Object> data);

        /// <summary>
        /// Looks up pallet details for the transfer request. The details come back through data.
        /// </summary>
        string GetPalletDetail(PalletTransToWoModel model,out PalletDetailModel data);

        /// <summary>
        /// SMT辇车优化后-托盘转单
        /// </summary>
        /// <param name="model"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        string ConfirmTrans(ConfirmTransToModel model, string username);

        /// <summary>
        /// 通过序列号进行转单
        /// </summary>
        /// <param name="model"></param>
        /// <param name="serialsList"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        string SerialTransWo(SerialTransWoModel model, List<Object> serialsList, string username);

        /// <summary>
        /// 通过工单对工单直接转换
        /// </summary>
        /// <param name="model"></param>
        /// <param name="serialsList"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        string WoTransWo(WoTransWoModel model, List<Object> serialsList, string username);

        /// <summary>
        /// Takes the same model and serial list as WoTransWo, but is a separate transfer path.
        /// </summary>
        string TransMoonTransWo(WoTransWoModel model, List<Object> serialsList, string username);
    }
}

using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IEL
{
    /// <summary>
    /// Pack rule setup per workstation and replacement of cells already placed on pallets.
    /// </summary>
    public interface IPackService
    {
        /// <summary>
        /// 设置包装信息
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        bool SetPackInfo(config_pack_rule list);
        /// <summary>
        /// Returns the pack rules set for this workstation id.
        /// </summary>
        List<config_pack_rule> GetPackInfo(string WksId);
        /// <summary>
        /// 通过编码获取包装信息
        /// </summary>
        /// <param name="VserialOriginal"></param>
        /// <returns></returns>
        object GetPackInfoByCode(string VserialOriginal);
        /// <summary>
        /// 获取指定栈板上的所有小片信息
        /// </summary>
        /// <param name="PalletNbr"></param>
        /// <returns></returns>
        List<object> GetAssemblyStatusByPalletNbr(string PalletNbr);
        /// <summary>
        /// 检查序列号
        /// </summary>
        /// <param name="original_serial_nbr"></param>
        void CheckReplaceable(string original_serial_nbr);
        /// <summary>
        /// 检查更换后的序列号
        /// </summary>
        /// <param name="new_serial_nbr"></param>
        void CheckCanPack(string new_serial_nbr);
        /// <summary>
        /// 更新盒子信息
        /// </summary>
        /// <param name="v_serial_new"></param>
        /// <param name="packModel"></param>
        string UpdateAssemblyPackInfo(string v_serial_new,int packModel);
        /// <summary>
        /// 更新基准批次
        /// </summary>
        /// <param name="v_serial_new"></param>
        string UpdateAssemblyBasisLot(string v_serial_new);
        /// <summary>
        /// 替换栈板内的模块
        /// </summary>
        /// <param name="request"></param>
        void ReplaceModuleInPallet(PackRuleGetRequest request);
        /// <summary>
        /// 查询电池片替换历史
        /// </summary>
        /// <param name="org_serial"></param>
        /// <returns></returns>
        List<pallets_module_replace> PalletsModuleReplace(string org_serial);
    }
}

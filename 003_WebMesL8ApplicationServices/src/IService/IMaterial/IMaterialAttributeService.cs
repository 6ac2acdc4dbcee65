using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IMaterial
{
    /// <summary>
    /// 物料属性服务
    /// </summary>
    public interface IMaterialAttributeService
    {

        /// <summary>
        /// 获取物料类型树形数据
        /// </summary>
        /// <returns></returns>
        List<df_part_type> GetMaterialTree();

        /// <summary>
        /// 获取物料列表
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        List<df_part_attr> GetMaterialList(DfPartAttrGet request);

        /// <summary>
        /// 添加物料属性
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        bool AddMaterialList(df_part_attr request);

        /// <summary>
        /// 下载物料属性模板
        /// </summary>
        /// <returns></returns>
        byte[] DownloadMaterialAttr();

        /// <summary>
        /// 供应商获取
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        List<master_supplier> MasterSupplierGet(MasterSupplierRequest request);
        /// <summary>
        /// 供应商是否存在
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        List<master_supplier> MasterSupplierIs(string code);

        /// <summary>
        /// 新增编辑供应商
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        bool AddOrEditMasterSupplier(master_supplier request);

        /// <summary>
        /// 客户获取
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        List<customers> CustomerGet(GetCustomerRequest request);

        /// <summary>
        /// 新增编辑客户
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        bool AddOrEditCustomer(customers request);

        /// <summary>
        /// 载入批次
        /// </summary>
        /// <param name="wo"></param>
        /// <returns></returns>
        List<LotModel> LoadDicingList(string wo);

        /// <summary>
        /// 执行批次划片
        /// </summary>
        /// <param name="lotNbr"></param>
        /// <param name="value"></param>
        void DoDicing(string lotNbr, string field, long value);
        /// <summary>
        /// Same as DoDicing but without the field argument.
        /// </summary>
        void DoDicingNew(string lotNbr, long value);

        /// <summary>
        /// 获取批次信息
        /// </summary>
        /// <param name="wo"></param>
        /// <param name="wks"></param>
        /// <returns></returns>
        List<LotListModel> GetLotList(string wo, string wks);
        /// <summary>
        /// Unbinds the lot from the workstation.
        /// </summary>
        void UnBindLot(string wks, string lot);
        /// <summary>
        /// Binds the lot to the workstation under the work order.
        /// </summary>
        void BindLot(string wks, string wo, string lot);
    }
}

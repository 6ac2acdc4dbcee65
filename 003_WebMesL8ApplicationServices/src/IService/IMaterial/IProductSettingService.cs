using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Application.Services.IService.IMaterial
{
    /// <summary>
    /// 产品设置服务
    /// </summary>
    public interface IProductSettingService
    {
        /// <summary>
        /// 产品/获取产品列表
        /// </summary>
        /// <returns></returns>
        List<object> GetProductList(int type);

        /// <summary>
        /// 产品/新增产品
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddProduct(ProductModel model);

        /// <summary>
        /// 产品/产品复制
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string CopyProduct(ProductModel model);

        /// <summary>
        /// 产品/编辑产品
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string EditProduct(ProductModel model);

        /// <summary>
        /// 产品/删除产品
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteProduct(ProductLotModel model);

        /// <summary>
        /// Signs the products in the lot model. It takes the same model as DeleteProduct.
        /// </summary>
        public string SignProduct(ProductLotModel model);

        /// <summary>
        /// 产品/获取产品BOM列表
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        List<object> GetEBomList(string productCode);

        /// <summary>
        /// 产品/新增BOM
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddEBom(EBomModel model);

        /// <summary>
        /// 产品/批量添加BOM
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddLotEBom(AddEBomLotModel model);
        /// <summary>
        /// 产品/删除BOM
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteEBom(EBomLotModel model);

        /// <summary>
        /// 产品/获取加工分组
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        List<object> GetProcessGroup(string productCode);

        /// <summary>
        /// 产品/新增加工分组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddProcessGroup(ProcessGroupModel model);
        /// <summary>
        /// 产品/删除加工分组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteProcessGroup(ProcessGroupLotModel model);

        /// <summary>
        /// 产品/获取顺序列表
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        List<object> GetProcess(int groupId);

        /// <summary>
        /// 更新产品条码规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateProductSerialCodeRule(ProductCodeRoleModel model);
        /// <summary>
        /// 更新托盘条码规则
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateProductPalletCodeRule(ProductCodeRoleModel model);

    }
}

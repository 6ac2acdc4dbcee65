/*
 * Extends IRepository<config_products> with product reads, an insert and an update, per-field
 * updates for option, serial code rule, pallet code rule and family code, and checks by code rule,
 * family and option.
 */
#region using

using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

#endregion using

namespace WebMes_L8.Infrastructure.Interfaces.IMaterial
{
    public interface ICfgProductRepository : IRepository<config_products>
    {
        List<config_products> GetProductList(string productCode);

        List<New_WorkOrder_info> GetWorkOrderList(string productCode);

        int Insert(config_products model);

        /// <summary>
        /// Takes ProductModel, the same type that IProductAuthorizedStateRepository.UpdateProduct
        /// takes, so one model can be passed to both.
        /// </summary>
        int UpdateProduct(ProductModel model);

        bool DeleteProduct(string productCode);

        List<config_products> GetOptionProduct(int optionId);

        bool UpdateProductOption(int optionId);

        bool UpdateProductSerialCodeRule(string productCode, string serialCodeRule);

        bool UpdateProductPalletCodeRule(string productCode, string palletCodeRule);

        List<dynamic> GetProductOption();

        /// <summary>
        /// total is passed by reference, so its value after the call is set by the method alongside
        /// the returned rows.
        /// </summary>
        List<dynamic> GetProductPageList(GetProductPageModel model, ref int total);

        List<config_products> GetProductByFamilyCode(string familyCode);

        bool UpdateProductFamilyCode(string familyCode);

        List<config_products> CheckCodeRule(string codeRule);

        List<config_products> CheckOption(DeleteSourceModel model);

        /// <summary>
        /// 按产品编码取产品：product_code、family_code 与零件类型 part_type（产品的工艺类型值）
        /// </summary>
        dynamic QueryByCodeFamilyCode(string productCode);
    }
}

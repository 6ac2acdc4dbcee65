/*
 * Exposes product master-data endpoints for products, their BOM materials, process groups,
 * processes, and the serial-number and pallet-code generation rules. Each action hands its model
 * or id straight to the product-setting service and only shapes the response. Add, copy, edit,
 * add-BOM, add-process-group and rule-update calls treat a non-empty returned string as an error
 * message. On success they echo a key built from the request model. Delete, activate/deactivate
 * and lot-BOM saves always answer with Success wrapping whatever string the service returns, so
 * clients must read that data themselves.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IMaterial;

using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Controllers.Material
{
  [ApiController]
  public class ProductSettingController : BaseController
  {
    #region 构造函数注入

    /// <summary>
    /// 构造函数注入
    /// </summary>
    private readonly ILogger<ProductSettingController> _logger;
    private readonly IProductSettingService _productSettingService;
    public ProductSettingController(
       IProductSettingService productSettingService
        , ILogger<ProductSettingController> logger
    )
    {
      _productSettingService = productSettingService;
      _logger = logger;
    }

    #endregion

    #region 读取产品信息
    /// <summary>
    /// 读取产品信息
    /// </summary>
    /// <param name="type">0:产品信息1:载具信息1:2:对位标记3:原点信息</param>
    /// <returns></returns>
    [HttpGet, Route("api/product/getProductList")]
    public IActionResult GetProductList(int type)
    {
      // The type codes follow the doc comment above, and the list is passed to the h constructor
      // before Success, unlike the other list reads, which return their lists directly.
      List<object> result = _productSettingService.GetProductList(type);
      return Success(new h<List<object>>(result));
    }
    #endregion

    #region 添加产品
    /// <summary>
    /// 添加产品
    /// </summary>
    /// <param name="model">产品信息</param>
    /// <returns></returns>
    [HttpPost, Route("api/product/addProduct")]
    public IActionResult AddProduct(ProductModel model)
    {
      string result = _productSettingService.AddProduct(model);
      // A null or empty service result means the product was added, and the response data is the
      // ProductCode from the request.
      if (!string.IsNullOrEmpty(result)) return Failure(result);
      return Success(model.ProductCode);
    }
    #endregion

    #region 复制产品
    /// <summary>
    /// 复制产品
    /// </summary>
    /// <param name="model">产品信息</param>
    /// <returns></returns>
    [HttpPost, Route("api/product/copyProduct")]
    public IActionResult CopyProduct(ProductModel model)
    {
      // As with add, the echoed ProductCode is the one the client sent in the model, not one
      // produced by the copy.
      string result = _productSettingService.CopyProduct(model);
      if (!string.IsNullOrEmpty(result)) return Failure(result);
      return Success(model.ProductCode);
    }
    #endregion

    #region 修改产品
    /// <summary>
    /// 修改产品
    /// </summary>
    /// <param name="model">产品信息</param>
    /// <returns></returns>
    [HttpPost, Route("api/product/editProduct")]
    public IActionResult EditProduct(ProductModel model)
    {
      // A non-empty result fails the request; otherwise the edited product's code from the request
      // is returned.
      string result = _productSettingService.EditProduct(model);
      if (!string.IsNullOrEmpty(result)) return Failure(result);
      return Success(model.ProductCode);
    }
    #endregion

    #region 删除产品
    /// <summary>
    /// 删除产品
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost, Route("api/product/deleteProduct")]
    public IActionResult DeleteProduct(ProductLotModel model)
    {
      string result = _productSettingService.DeleteProduct(model);
      // A non-empty string here is not turned into a failure; it reaches the client as success
      // data.
      return Success(result);
    }
    #endregion

    #region 激活/禁用产品
    /// <summary>
    /// 激活/禁用产品
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost, Route("api/product/signProduct")]
    public IActionResult SignProduct(ProductLotModel model)
    {
      string result = _productSettingService.SignProduct(model);
      // As with delete, any service message is sent as success data rather than as a failure.
      return Success(result);
    }
    #endregion

    #region 读取BOM物料信息
    /// <summary>
    /// 读取BOM物料信息
    /// </summary>
    /// <param name="mode">productCode</param>
    /// <returns></returns> 
    [HttpPost, Route("api/product/getEBomList")]
    public IActionResult GetEBomList(responseMode mode)
    {
      // Only productCode is taken from the posted model.
      List<object> result = _productSettingService.GetEBomList(mode.productCode);
      return Success(result);
    }
    #endregion

    #region 添加BOM物料信息
    /// <summary>
    /// 添加BOM物料信息
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost, Route("api/product/addBom")]
    public IActionResult AddBom(EBomModel model)
    {
      string result = _productSettingService.AddEBom(model);
      if (!string.IsNullOrEmpty(result)) return Failure(result);
      // The BOM part number from the request serves as the success key.
      return Success(model.BomPartNbr);
    }
    #endregion

    #region 保存EBom订单信息
    /// <summary>
    /// 保存EBom订单信息
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost, Route("api/product/addLotBom")]
    public IActionResult AddLotBom(AddEBomLotModel model)
    {
      string result = _productSettingService.AddLotEBom(model);
      // Whatever the service returns, including an error text, is delivered inside Success.
      return Success(result);
    }
    #endregion

    #region 删除BOM物料信息
    /// <summary>
    /// 删除BOM物料信息
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost, Route("api/product/deleteBom")]
    public IActionResult DeleteBom(EBomLotModel model)
    {
      string result = _productSettingService.DeleteEBom(model);
      // The service string is passed through unchanged as success data.
      return Success(result);
    }
    #endregion

    #region 读取制程组信息
    /// <summary>
    /// 读取制程组信息
    /// </summary>
    /// <param name="mode"></param>
    /// <returns></returns> 
    [HttpPost, Route("api/product/getProcessGroup")]
    public IActionResult GetProcessGroup(responseMode mode)
    {
      List<object> result = _productSettingService.GetProcessGroup(mode.productCode);
      return Success(result);
    }
    #endregion

    #region 添加制程组
    /// <summary>
    /// 添加制程组
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost, Route("api/product/addProcessGroup")]
    public IActionResult AddProcessGroup(ProcessGroupModel model)
    {
      string result = _productSettingService.AddProcessGroup(model);
      if (!string.IsNullOrEmpty(result)) return Failure(result);
      // The success data is a pipe-joined key, for example product P1, area A2 and type 3 give
      // "P1|A2|3".
      return Success(model.ProductCode + "|" + model.AreaCode + "|" + model.ProcessTypeId);
    }
    #endregion

    #region 删除制程组
    /// <summary>
    /// 删除制程组
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost, Route("api/product/deleteProcessGroup")]
    public IActionResult DeleteProcessGroup(ProcessGroupLotModel model)
    {
      string result = _productSettingService.DeleteProcessGroup(model);
      // No failure branch exists here; the service string is returned as success data.
      return Success(result);
    }
    #endregion

    #region 读取制程信息
    /// <summary>
    /// 读取制程信息
    /// </summary>
    /// <param name="groupId"></param>
    /// <returns></returns>
    [HttpGet, Route("api/product/getProcess")]
    public IActionResult GetProcess(int groupId)
    {
      // groupId binds from the query string, and a missing value binds as 0.
      List<object> result = _productSettingService.GetProcess(groupId);
      return Success(result);
    }
    #endregion

    #region 更新序列号生成规则
    /// <summary>
    /// 更新序列号生成规则
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost, Route("api/product/updateSerialCodeRule")]
    public IActionResult UpdateSerialCodeRule(ProductCodeRoleModel model)
    {
      string result = _productSettingService.UpdateProductSerialCodeRule(model);
      if (!string.IsNullOrEmpty(result)) return Failure(result);
      // On success the response data is an empty string.
      return Success("");
    }
    #endregion

    #region 更新托盘码生成规则
    /// <summary>
    /// 更新托盘码生成规则
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    [HttpPost, Route("api/product/updatePalletCodeRule")]
    public IActionResult UpdatePalletCodeRule(ProductCodeRoleModel model)
    {
      string result = _productSettingService.UpdateProductPalletCodeRule(model);
      if (!string.IsNullOrEmpty(result)) return Failure(result);
      // Same convention as the serial rule: an error message fails the request, and success
      // carries empty data.
      return Success("");
    }
    #endregion
  }
}

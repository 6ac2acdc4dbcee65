/*
 * Exposes product-model maintenance endpoints: product models, EBOM entries and lot-specific EBOM
 * settings, process groups, and serial- and pallet-code rules. Each action passes its body or
 * query input to the injected product-setting service. Several service calls return a string where
 * null or empty means success and any other text is an error message for the caller. On success,
 * those actions echo an identifying value from the request model. Most actions log caught
 * exceptions and fall through to a localized Failure message; AddProduct, DeleteBom,
 * GetProcessGroup and UpdateSerialCodeRule have no try/catch, so their exceptions reach the
 * ASP.NET Core pipeline.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Model;

namespace WebMes_L8.Controllers.Material
{
    [ApiController]
    public class ProductSettingController : BaseController
    {
        private readonly ILogger<ProductSettingController> _logger;
        private readonly IProductSettingService _productSettingService;
        /// <summary>
        /// The service does all persistence; the logger records exceptions caught in the actions
        /// below.
        /// </summary>
        public ProductSettingController(
            IProductSettingService productSettingService,
            ILogger<ProductSettingController> logger)
        {
            _productSettingService = productSettingService;
            _logger = logger;

        }

        /// <summary>
        /// 获取型号列表
        /// </summary>
        /// <param name="type">0 物料， 1 成品， 2半成品</param>
        /// <returns></returns>

        [Route("api/product/getProductList")]
        [HttpGet]
        public IActionResult GetProductList(int type)
        {
            try
            {
                // type is a query parameter; per the doc comment, 0 is material, 1 is finished
                // product and 2 is semi-finished. A missing value binds as 0.
                var data = _productSettingService.GetProductList(type);
                // Wraps the list in an anonymous object, so the payload carries it under a
                // property named data instead of as a bare array.
                return Success(new { data });
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }

            return Failure(Lang.KH2(130628L, "获取数据失败"));
        }


        // =================================================================================
        // ===========================产品型号===============================================
        // =================================================================================
        /// <summary>
        /// 新增产品型号
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/addProduct")]
        public IActionResult AddProduct(ProductModel model)
        {
            // The returned string is an error message: empty or null means the product was added.
            // No try/catch here, so exceptions are not logged by this action.
            var result = _productSettingService.AddProduct(model);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            // Echoes the request's ProductCode, not a value read back from storage.
            return Success(model.ProductCode);
        }

        /// <summary>
        /// 复制产品型号
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/copyProduct")]
        public IActionResult CopyProduct(ProductModel model)
        {
            try
            {
                // Uses the same string-result rule as AddProduct, but a thrown exception is logged
                // and mapped to the copy-failure message.
                var result = _productSettingService.CopyProduct(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success(model.ProductCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            return Failure(Lang.KH2(50639L, "复制异常"));
        }

        /// <summary>
        /// 修改产品型号
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/editProduct")]
        public IActionResult EditProduct(ProductModel model)
        {
            try
            {
                // A non-empty result is an error message passed straight to the caller; success
                // echoes the ProductCode sent in.
                var result = _productSettingService.EditProduct(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success(model.ProductCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            return Failure(Lang.KH2(50640L, "修改异常"));
        }

        /// <summary>
        /// 删除产品型号
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/deleteProduct")]
        public IActionResult DeleteProduct(ProductLotModel model)
        {
            try
            {
                // The service's return value is passed to Success without checks, so any failure
                // the service reports without throwing still arrives as a success response.
                var result = _productSettingService.DeleteProduct(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            return Failure(Lang.KH2(130754L, "删除异常"));
        }

        /// <summary>
        /// 审核或启用
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/signProduct")]
        public IActionResult SignProduct(ProductLotModel model)
        {
            try
            {
                // Covers both approval and enabling in one call; ProductLotModel carries whatever
                // tells the service which change to apply.
                var result = _productSettingService.SignProduct(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message);
            }
            return Failure(Lang.KH2(130699L, "修改状态异常"));
        }

        // =================================================================================
        // ===========================EBom设置===============================================
        // =================================================================================
        /// <summary>
        /// 获取EBomList
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/getEBomList")]
        public IActionResult GetEBomList(responseMode mode)
        {
            try
            {
                // Only productCode is read from the bound responseMode body; the model's other
                // properties are ignored.
                var data = _productSettingService.GetEBomList(mode.productCode);
                return Success(data);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return Failure(Lang.KH2(130666L, "执行异常"));
        }

        /// <summary>
        /// 增加Bom
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/addBom")]
        public IActionResult AddBom(EBomModel model)
        {
            try
            {
                // Non-empty result means failure; on success the BomPartNbr from the request is
                // echoed back.
                var result = _productSettingService.AddEBom(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success(model.BomPartNbr);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return Failure(Lang.KH2(130735L, "操作异常"));
        }
        /// <summary>
        /// 增加批次特殊配置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/addLotBom")]
        public IActionResult AddLotBom(AddEBomLotModel model)
        {
            try
            {
                // Unlike AddBom, the service result here is returned as the success payload
                // without checking for an error string.
                var result = _productSettingService.AddLotEBom(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return Failure(Lang.KH2(130735L, "操作异常"));
        }
        /// <summary>
        /// 删除bom
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/deleteBom")]
        public IActionResult DeleteBom(EBomLotModel model)
        {

            // No try/catch, so an exception from the service is neither logged nor turned into a
            // Failure here.
            var result = _productSettingService.DeleteEBom(model);
            return Success(result);
        }

        // =================================================================================
        // ===========================工艺组设置===============================================
        // =================================================================================
        /// <summary>
        /// 获取工艺组
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/getProcessGroup")]
        public IActionResult GetProcessGroup(responseMode mode)
        {

            // Like GetEBomList, only productCode is used. There is no exception handling in this
            // action.
            var data = _productSettingService.GetProcessGroup(mode.productCode);
            return Success(data);
        }

        /// <summary>
        /// 添加工艺组
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/addProcessGroup")]
        public IActionResult AddProcessGroup(ProcessGroupModel model)
        {
            try
            {
                // Non-empty result is an error message returned as is.
                var result = _productSettingService.AddProcessGroup(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                // The success payload joins the group's key fields with '|': ProductCode "P100",
                // AreaCode "A1" and ProcessTypeId 3 give "P100|A1|3".
                return Success(string.Format("{0}|{1}|{2}", model.ProductCode, model.AreaCode, model.ProcessTypeId));
            }
            catch (Exception e)
            {

                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return Failure(Lang.KH2(130603L, "操作异常"));
        }
        /// <summary>
        /// 删除工艺组
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/deleteProcessGroup")]
        public IActionResult DeleteProcessGroup(ProcessGroupLotModel model)
        {
            try
            {
                // The result is returned as success without inspection; only an exception produces
                // the Failure below.
                var result = _productSettingService.DeleteProcessGroup(model);
                return Success(result);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return Failure(Lang.KH2(130735L, "操作异常"));
        }
        /// <summary>
        /// 获取工艺组
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/product/getProcess")]
        public IActionResult GetProcess(int groupId)
        {
            try
            {
                // groupId binds from the query string; a missing value becomes 0, which goes to
                // the service.
                var data = _productSettingService.GetProcess(groupId);
                return Success(data);
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }
            return Failure(Lang.KH2(130735L, "操作异常"));
        }

        // =================================================================================
        // ===========================规则设置===============================================
        // =================================================================================
        /// <summary>
        /// 修改序列号规则
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/updateSerialCodeRule")]
        public IActionResult UpdateSerialCodeRule(ProductCodeRoleModel model)
        {
            // Uses the string-result rule with no try/catch; on success it returns an empty
            // string, not the saved rule.
            var result = _productSettingService.UpdateProductSerialCodeRule(model);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            return Success("");
        }
        /// <summary>
        /// 修改栈板号规则
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/product/updatePalletCodeRule")]
        public IActionResult UpdatePalletCodeRule(ProductCodeRoleModel model)
        {
            try
            {
                // Same contract as the serial-code rule, but exceptions are caught, logged and
                // mapped to the generic operation-failure message.
                var result = _productSettingService.UpdateProductPalletCodeRule(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success("");
            }
            catch (Exception e)
            {
                _logger.LogError(e, $"{e.Message}--{e.StackTrace}");
            }

            return Failure(Lang.KH2(130735L, "操作异常"));
        }
    }

}

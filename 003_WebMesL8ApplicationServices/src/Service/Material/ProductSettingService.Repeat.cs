/*
 * Manages product configuration: it creates, copies, edits, deletes and signs products, and
 * maintains each product's EBom rows and process-group rows through injected repositories. Write
 * methods report their outcome as a string, where an empty string means success and any other text
 * is a message for the user. Batch methods collect one message per failed item and join them with
 * commas. Creating, copying, editing, deleting and signing products run inside a unit-of-work
 * transaction that is rolled back on every early return. EBom, process-group and code-rule updates
 * call the repositories directly, without a transaction. Adding, copying, editing and deleting a
 * product also write a config_products_log row, and read methods log a repository exception and
 * return an empty list.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Core.Biz;
using WebMes_L8.Core.DistributedLock;
using WebMes_L8.Core.Job;
using WebMes_L8.Core.MultiLanguage;
using WebMes_L8.Core.Utils;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.MESCore;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IMesCore;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.Repositories.MyBatis;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Material
{
    /// <summary>
    ///  产品配置查询service
    /// </summary>
    public class ProductSettingService : IProductSettingService
    {
        /// <summary>
        /// Every method shares these injected repositories; the transactional methods call
        /// BeginTran, RollBackTran and CommitTran on _unitOfWork around their repository calls.
        /// </summary>
        private readonly ILogger<ProductSettingService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IProductAuthorizedStateRepository _productAuthorizedStateRepository;
        private readonly ICfgProductRepository _cfgProductRepository;
        private readonly IMasterPartRepository _masterPartRepository;
        private readonly ICfgProductLogRepository _cfgProductLogRepository;
        private readonly ICfgBomRepository _cfgBomRepository;
        private readonly ICfgBomMfgRepository _cfgBomMfgRepository;
        private readonly IProductProcessRepository _productProcessRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly ICfgProcessRepository _cfgProcessRepository;
        private readonly IPartTypeRepository _partTypeRepository;
        private readonly ISerialBaseinfoModelRepository _serialBaseinfoModelRepository;
        public ProductSettingService(ILogger<ProductSettingService> logger, IUnitOfWork unitOfWork, IProductAuthorizedStateRepository productAuthorizedStateRepository, ICfgProductRepository cfgProductRepository, IMasterPartRepository masterPartRepository, IPartTypeRepository partTypeRepository, ICfgProductLogRepository cfgProductLogRepository, ICfgBomRepository cfgBomRepository, ICfgBomMfgRepository cfgBomMfgRepository, IProductProcessRepository productProcessRepository, IWorkOrderRepository workOrderRepository, ICfgProcessRepository cfgProcessRepository, ISerialBaseinfoModelRepository serialBaseinfoModelRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _productAuthorizedStateRepository = productAuthorizedStateRepository;
            _cfgProductRepository = cfgProductRepository;
            _partTypeRepository = partTypeRepository;
            _masterPartRepository = masterPartRepository;
            _cfgProductLogRepository = cfgProductLogRepository;
            _cfgBomRepository = cfgBomRepository;
            _cfgBomMfgRepository = cfgBomMfgRepository;
            _productProcessRepository = productProcessRepository;
            _workOrderRepository = workOrderRepository;
            _cfgProcessRepository = cfgProcessRepository;
            _serialBaseinfoModelRepository = serialBaseinfoModelRepository;
        }

        /// <summary>
        /// 获取产品列表
        /// </summary>
        /// <param name="type">是否签核 0-未签核 1-所有 2-已签核</param>
        /// <returns></returns>
        public List<object> GetProductList(int type)
        {
            // Starts as an empty list so the caller gets an empty result, not null, when the
            // repository throws; the exception is logged and not rethrown.
            var ret = new List<object>();
            try
            {
                ret = _productAuthorizedStateRepository.GetProductList(type);
            }
            catch (Exception e)
            {
                _logger.LogError(e, Lang.KH2(130338, "【列表】【{0}】--【{1}】",new string[]{e.Message,e.StackTrace}));
            }
            return ret;
        }

        /// <summary>
        /// 新增产品
        /// </summary>
        /// <param name="model">数据实体类</param>
        /// <returns></returns>
        public string AddProduct(ProductModel model)
        {
            string ret = "";
            // Every text field must be non-empty and every type id positive. FeatureCode is not
            // checked here, unlike in CopyProduct. Validation runs before BeginTran, so a rejected
            // request never opens a transaction.
            if (string.IsNullOrEmpty(model.ProductCode) || string.IsNullOrEmpty(model.Edition) || string.IsNullOrEmpty(model.ProductDesc) || string.IsNullOrEmpty(model.FamilyCode) || string.IsNullOrEmpty(model.OperateTime) || string.IsNullOrEmpty(model.Operator) || model.BusBarType <= 0 || model.CryType <= 0 || model.ModSpec <= 0 || model.CellQty <= 0 || model.ProcessType <= 0)
            {
                return Lang.KH2(131037, "参数异常");
            }
            try
            {
                // All writes below form one transaction: if any insert affects no rows, everything
                // already written in this call is rolled back and the matching message is
                // returned.
                _unitOfWork.BeginTran();
                var productList = _cfgProductRepository.GetProductList(model.ProductCode);
                // An existing config_products row for the code rejects the request before anything
                // is written; the rollback only closes the empty transaction.
                if (productList.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131038, "产品已存在");
                }
                // The master part row is inserted as a MODULE part only when none exists for this
                // code. DeleteProduct does not remove master_part rows, so re-adding a deleted
                // product reuses the earlier row.
                var masterList = _masterPartRepository.GetPartListByPartNumProduct(model.ProductCode);
                if (!masterList.Any())
                {
                    var masterModel = new master_part()
                    {
                        bom_part_nbr = model.ProductCode,
                        part_type = "MODULE",
                        descriptions = model.ProductDesc,
                        active_flag = 1,
                        CreateTime = DateTime.Now
                    };
                    // Throughout this class, an insert result of zero or less counts as a failed
                    // write.
                    if (_masterPartRepository.Insert(masterModel) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131039, "产品类型信息插入异常");
                    }
                }
                // New products start with Authorized_state false, the state that lets
                // DeleteProduct remove them and SignProduct sign them later; family_desc is filled
                // with the family code itself.
                var productState = new New_ProductAuthorizedState()
                {
                    product_code = model.ProductCode,
                    family_code = model.FamilyCode,
                    Authorized_state = false,
                    CreatData = DateTime.Now,
                    product_desc = model.ProductDesc,
                    family_desc = model.FamilyCode
                };
                if (_productAuthorizedStateRepository.Insert(productState) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131040, "产品状态插入异常");
                }
                // Fields the request does not carry get placeholders: mod_weight and fg_code
                // become N/A, cell colour becomes 0 and N/A, and process_group_id stays 0 until
                // the product is maintained.
                var product = new config_products()
                {
                    product_code = model.ProductCode,
                    busbar_type_desc = model.BusBarDesc,
                    busbar_type_id = model.BusBarType,
                    busbar_type_value = model.BusBarValue,
                    crys_type_id = model.CryType,
                    crys_type_desc=model.CryTypeDesc,
                    crys_type_value = model.CryTypeValue,
                    mod_spec_id = model.ModSpec,
                    mod_spec_desc=model.ModSpecDesc,
                    mod_spec_value=model.ModSpecValue,
                    cell_qty = model.CellQty,
                    cell_qty_desc=model.CellQtyDesc,
                    cell_qty_value=model.CellQtyValue,
                    process_type = model.ProcessType,
                    process_type_desc=model.ProcessDesc,
                    process_type_value= model.ProcessValue,
                    feature_code=model.FeatureCode,
                    feature_code_desc = model.FeatureDesc,
                    feature_code_value = model.FeatureValue,
                    family_code = model.FamilyCode,
                    mod_weight = "N/A",
                    fg_code = "N/A",
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = model.Operator,
                    cell_color_id = 0,
                    cell_color_desc = "N/A",
                    cell_color_value = "N/A",
                    process_group_id = 0,//产品未维护的时候为0
                };
                if (_cfgProductRepository.Insert(product) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131041, "产品插入异常");
                }
                // The log row repeats the ids just written and records the action text.
                // DeleteProduct does not remove log rows, so this history outlives the product.
                var log = new config_products_log()
                {
                    product_code = model.ProductCode,
                    family_code = model.FamilyCode,
                    process_group_id = 0,//产品未维护的时候为0
                    crys_type_id = model.CryType,
                    busbar_type_id = model.BusBarType,
                    cell_qty = model.CellQty,
                    cell_color_id = 0,
                    mod_spec_id = model.ModSpec,
                    mod_weight = "N/A",
                    fg_code = "N/A",
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = model.Operator,
                    process_type = model.ProcessType,
                    feature_code = model.FeatureCode,
                    PerformActions = "添加"
                };
                if (_cfgProductLogRepository.Insert(log) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131042, "产品日志插入异常");
                }
                // On success ret is still the empty string, this service's success value.
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                // Unlike the other write methods, this one rethrows after logging and rolling
                // back. The new Exception carries only the message, so the original type and stack
                // trace survive only in the log.
                _logger.LogError(e,e.Message+"--"+e.StackTrace); 
                _unitOfWork.RollBackTran();
                throw new Exception(e.Message);
            }
            return ret;
        }

        /// <summary>
        /// 复制添加产品
        /// </summary>
        /// <param name="model">实体类 带目标序列号还有产品章数据</param>
        /// <returns></returns>
        public string CopyProduct(ProductModel model)
        {
            string ret = "";
            // Same checks as AddProduct, plus a source product code and a positive FeatureCode.
            // Example: ChooseProductCode P1 and ProductCode P2 create P2 with P1's weight,
            // fg_code, colour, process group and code rules, plus copies of P1's process and EBom
            // rows.
            if (string.IsNullOrEmpty(model.ProductCode) || string.IsNullOrEmpty(model.Edition) || string.IsNullOrEmpty(model.ProductDesc) ||
                string.IsNullOrEmpty(model.FamilyCode) || string.IsNullOrEmpty(model.OperateTime) || string.IsNullOrEmpty(model.Operator) ||
                string.IsNullOrEmpty(model.ChooseProductCode) || model.BusBarType <= 0 || model.CryType <= 0 || model.ModSpec <= 0 || model.CellQty <= 0 || model.ProcessType <= 0 || model.FeatureCode <= 0)
            {
                return Lang.KH2(131037, "参数异常");
            }
            try
            {
                _unitOfWork.BeginTran();
                var productList = _cfgProductRepository.GetProductList(model.ProductCode);
                if (productList.Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131038, "产品已存在");
                }
                var masterList = _masterPartRepository.GetPartListByPartNum(model.ProductCode);
                if (!masterList.Any())
                {
                    var masterModel = new master_part()
                    {
                        bom_part_nbr = model.ProductCode,
                        part_type = "MODULE",
                        descriptions = model.ProductDesc,
                        active_flag = 1,
                        CreateTime = DateTime.Now
                    };
                    if (_masterPartRepository.Insert(masterModel) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131039, "产品类型信息插入异常");
                    }
                }
                // The status row is written before the source product is read; if the source turns
                // out to be missing, the rollback below removes this row as well.
                var productState = new New_ProductAuthorizedState()
                {
                    product_code = model.ProductCode,
                    family_code = model.FamilyCode,
                    Authorized_state = false,
                    CreatData = DateTime.Now,
                    product_desc = model.ProductDesc,
                    family_desc = model.FamilyCode
                };
                if (_productAuthorizedStateRepository.Insert(productState) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132370, "产品状态插入异常");
                }
                var chooseProduct = _cfgProductRepository.GetProductList(model.ChooseProductCode);
                // The source is read again inside the transaction, so a product deleted since the
                // user picked it yields a message instead of a null reference further down.
                if (!chooseProduct.Any() || chooseProduct.FirstOrDefault() == null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132376, "选中的产品数据已不存在");
                }
                config_products chooseProd = chooseProduct.FirstOrDefault();
                // Classification ids and their desc/value texts come from the request; weight,
                // fg_code, cell colour, process group and both code rules are taken from the
                // source product.
                var product = new config_products()
                {
                    product_code = model.ProductCode,
                    busbar_type_desc = model.BusBarDesc,
                    busbar_type_id = model.BusBarType,
                    busbar_type_value = model.BusBarValue,
                    crys_type_id = model.CryType,
                    crys_type_desc = model.CryTypeDesc,
                    crys_type_value = model.CryTypeValue,
                    mod_spec_id = model.ModSpec,
                    mod_spec_desc = model.ModSpecDesc,
                    mod_spec_value = model.ModSpecValue,
                    cell_qty = model.CellQty,
                    cell_qty_desc = model.CellQtyDesc,
                    cell_qty_value = model.CellQtyValue,
                    process_type = model.ProcessType,
                    process_type_desc = model.ProcessDesc,
                    process_type_value = model.ProcessValue,
                    feature_code = model.FeatureCode,
                    feature_code_desc = model.FeatureDesc,
                    feature_code_value = model.FeatureValue,
                    family_code = model.FamilyCode,
                    mod_weight = chooseProd.mod_weight,
                    fg_code = chooseProd.fg_code,
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = model.Operator,
                    cell_color_id = chooseProd.cell_color_id,
                    cell_color_desc = chooseProd.cell_color_desc,
                    cell_color_value = chooseProd.cell_color_value,
                    process_group_id = chooseProd.process_group_id,
                    SerialCodeRule = chooseProd.SerialCodeRule,
                    PalletCodeRule = chooseProd.PalletCodeRule
                };
                if (_cfgProductRepository.Insert(product) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132371, "产品插入异常");
                }
                var log = new config_products_log()
                {
                    product_code = model.ProductCode,
                    family_code = model.FamilyCode,
                    process_group_id = chooseProd.process_group_id,
                    crys_type_id = model.CryType,
                    busbar_type_id = model.BusBarType,
                    cell_qty = model.CellQty,
                    cell_color_id = chooseProd.cell_color_id,
                    mod_spec_id = model.ModSpec,
                    mod_weight = chooseProd.mod_weight,
                    fg_code = chooseProd.fg_code,
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = model.Operator,
                    process_type = model.ProcessType,
                    feature_code = model.FeatureCode,
                    PerformActions = "复制添加"
                };
                if (_cfgProductLogRepository.Insert(log) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132372, "产品日志插入异常");
                }
                //先复制流程组
                var productProcess = _productProcessRepository.GetProductProcessByProduct(model.ChooseProductCode);
                // Each source process row is duplicated under the new code with the same area,
                // group, status and process type. One failed insert rolls back the whole copy,
                // product rows included.
                foreach (var item in productProcess)
                {
                    var processItem = new config_product_process()
                    {
                        product_code = model.ProductCode,
                        area_code = item.area_code,
                        process_group_id = item.process_group_id,
                        status_flag = item.status_flag,
                        ProcessTypeId = item.ProcessTypeId,
                        ProcessTypeName = item.ProcessTypeName
                    };
                    if (_productProcessRepository.InsertProductProcess(processItem) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132373, "流程复制失败");
                    }
                }
                //再复制Ebom
                var ebomList = _cfgBomRepository.GetBomListByProduct(model.ChooseProductCode);
                // EBom rows are copied field by field, keeping bom_id, the primary part and
                // gluetype. A source with no process or EBom rows simply yields a product without
                // them.
                foreach (var item in ebomList)
                {
                    var ebom = new config_bom()
                    {
                        product_code = model.ProductCode,
                        bom_part_nbr = item.bom_part_nbr,
                        bom_id = item.bom_id,
                        is_primary = item.is_primary,
                        primary_part = item.primary_part,
                        process_code = item.process_code,
                        serial_requirement = item.serial_requirement,
                        uom = item.uom,
                        part_type = item.part_type,
                        part_type_desc = item.part_type_desc,
                        lost_ratio = item.lost_ratio,
                        gluetype = item.gluetype
                    };
                    if (_cfgBomRepository.InsertBom(ebom) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132374, "EBom复制失败");
                    }
                }
                // Commit happens only after the product, status, log, process and EBom copies have
                // all succeeded.
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                // Here an exception becomes a returned message after logging and rollback, so
                // nothing is thrown to the caller.
                ret = Lang.KH2(130666, "执行异常");
                _unitOfWork.RollBackTran();
            }
            return ret;
        }

        /// <summary>
        /// 修改产品
        /// </summary>
        /// <param name="model">实体类</param>
        /// <returns></returns>
        public string EditProduct(ProductModel model)
        {
            string ret = "";
            // ChooseProductCode is required as well; it names the stored product being edited.
            if (string.IsNullOrEmpty(model.ProductCode) || string.IsNullOrEmpty(model.Edition) || string.IsNullOrEmpty(model.ProductDesc) ||
                string.IsNullOrEmpty(model.FamilyCode) || string.IsNullOrEmpty(model.OperateTime) || string.IsNullOrEmpty(model.Operator) ||
                string.IsNullOrEmpty(model.ChooseProductCode) || model.BusBarType <= 0 || model.CryType <= 0 || model.ModSpec <= 0 || model.CellQty <= 0 || model.ProcessType <= 0)
            {
                return Lang.KH2(132352, "参数异常");
            }
            // A missing FeatureCode is accepted only when Config.Profile equals one of the two
            // named profiles. For any other profile the edit is refused with a fixed text before a
            // transaction starts.
            if (model.FeatureCode <= 0)

            {
                if (Config.Profile != "大理正信" && Config.Profile != "宿迁正信")

                {
                    return "请选择产品特征";
                }
                
            }
            // The product code cannot be changed: the request must carry the same code it
            // selected.
            if (model.ChooseProductCode != model.ProductCode)
            {
                return Lang.KH2(132375, "产品名称不可修改");
            }
            try
            {
                _unitOfWork.BeginTran();
                // The stored row is loaded because the request lacks process group, cell colour,
                // weight and fg_code, and the log entry below takes those values from it.
                var chooseProduct = _cfgProductRepository.GetProductList(model.ChooseProductCode);
                if (!chooseProduct.Any() || chooseProduct.FirstOrDefault() == null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132376, "选中的产品数据已不存在");
                }
                config_products chooseProd = chooseProduct.FirstOrDefault();
                // Both the product row and its status row must exist. Both are then updated from
                // the same request, and if either update affects no rows, the other is rolled
                // back.
                var productState = _productAuthorizedStateRepository.GetProductState(model.ProductCode);
                if (productState == null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132377, "选中的产品数据状态已不存在");
                }
                if (_cfgProductRepository.UpdateProduct(model) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132379, "产品表更新失败");
                }
                if (_productAuthorizedStateRepository.UpdateProduct(model) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132379, "产品表更新失败");
                }
                var log = new config_products_log()
                {
                    product_code = model.ProductCode,
                    family_code = model.FamilyCode,
                    process_group_id = chooseProd.process_group_id,
                    crys_type_id = model.CryType,
                    busbar_type_id = model.BusBarType,
                    cell_qty = model.CellQty,
                    cell_color_id = chooseProd.cell_color_id,
                    mod_spec_id = model.ModSpec,
                    mod_weight = chooseProd.mod_weight,
                    fg_code = chooseProd.fg_code,
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = model.Operator,
                    process_type = model.ProcessType,
                    feature_code = model.FeatureCode,
                    PerformActions = "修改"
                };
                if (_cfgProductLogRepository.Insert(log) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132372, "产品日志插入异常");
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                ret = Lang.KH2(130666, "执行异常");
                _unitOfWork.RollBackTran();
            }
            return ret;
        }

        /// <summary>
        /// 批量删除产品
        /// </summary>
        /// <param name="model">数据实体类</param>
        /// <returns></returns>
        public string DeleteProduct(ProductLotModel model)
        {
            // Each selected code runs in its own transaction, so products already deleted stay
            // deleted even when a later one fails.
            var partNumList = model.ProductCode.ToList();
            if (!partNumList.Any())
            {
                return Lang.KH2(131500, "没有选则产品");
            }
            List<string> retMessage = new List<string>();
            foreach (var partNum in partNumList)
            {
                try
                {
                    _unitOfWork.BeginTran();
                    // A product referenced by any work order is never deleted; the message names
                    // the first work order returned.
                    var workList=_cfgProductRepository.GetWorkOrderList(partNum);
                    if (workList.Count!=0)
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130512,"【产品：【{0}】】已绑定工单：【{1}】，无法删除该产品",partNum,workList[0].workorder));
                        // Only this product is skipped; products later in the list are still
                        // processed and reported.
                        continue;
                    }

                    var productList = _cfgProductRepository.GetProductList(partNum);
                    // The stored row is required because the log entry below is built from its
                    // fields rather than from the request.
                    if (!productList.Any() || productList.FirstOrDefault() == null)
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130359, "【产品：【{0}】】选中的产品数据已不存在",partNum));
                        continue;
                    }
                    config_products products = productList.FirstOrDefault();
                    var prodModel = _productAuthorizedStateRepository.GetProductState(partNum);
                    if (prodModel == null)
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130360, "【产品：【{0}】】选中的产品数据状态已不存在",partNum));
                        continue;
                    }
                    // Signed products are protected; only products whose Authorized_state is false
                    // get past this point.
                    if (prodModel.Authorized_state)
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130353, "【产品：【{0}】】已签核的产品无法删除",partNum));
                        continue;
                    }
                    // The log is written from the stored row before anything is removed, so it
                    // records the product's last state. It is rolled back together with the
                    // deletions if a later step fails.
                    var log = new config_products_log()
                    {
                        product_code = partNum,
                        family_code = products.family_code,
                        process_group_id = products.process_group_id,
                        crys_type_id = products.crys_type_id,
                        busbar_type_id = products.busbar_type_id,
                        cell_qty = products.cell_qty,
                        cell_color_id = products.cell_color_id,
                        mod_spec_id = products.mod_spec_id,
                        mod_weight = products.mod_weight,
                        fg_code = products.fg_code,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        last_update_user = model.Operator,
                        process_type = products.process_type,
                        feature_code = products.feature_code,
                        PerformActions = "删除"
                    };
                    if (_cfgProductLogRepository.Insert(log) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130347, "【产品：【{0}】】产品日志插入异常",partNum));
                        continue;
                    }
                    //删除产品
                    if (!_cfgProductRepository.DeleteProduct(partNum))
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130350, "【产品：【{0}】】删除产品异常",partNum));
                        continue;
                    }
                    //删除EBom
                    if (_cfgBomRepository.GetBomListByProduct(partNum).Count>0 && !_cfgBomRepository.DeleteAllBom(partNum))
                    {
                        // Reached only when EBom rows exist and DeleteAllBom reports failure. A
                        // product with no EBom rows skips the delete call, so an empty BOM never
                        // counts as an error.
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130349, "【产品：【{0}】】删除EBOM异常",partNum));
                        continue;
                    }
                    //删除流程组
                    if (_productProcessRepository.GetProductProcessByProduct(partNum).Count>0 && !_productProcessRepository.DeleteProductProcessAll(partNum))
                    {
                        // Handled the same way as the EBom step: the delete result counts only
                        // when process rows were found for the product.
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130352, "【产品：【{0}】】删除流程组异常",partNum));
                        continue;
                    }
                    //删除产品状态表
                    if (!_productAuthorizedStateRepository.DeleteProductState(partNum))
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130351, "【产品：【{0}】】删除产品状态异常",partNum));
                        continue;
                    }
                    // Commit follows the removal of the product, EBom, process and status rows;
                    // the master_part row inserted by AddProduct is left in place.
                    _unitOfWork.CommitTran();
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    // An exception affects only the current product: it is logged, reported with
                    // the product code and rolled back, and the loop moves on.
                    retMessage.Add(Lang.KH2(130355, "【产品；【{0}】】执行异常",partNum));
                    _unitOfWork.RollBackTran();
                }
            }
            // Empty when every product was deleted; otherwise one message per skipped product,
            // comma-separated in input order.
            return string.Join(",", retMessage);
        }

        /// <summary>
        /// 签核或退签
        /// </summary>
        /// <param name="model">0-退签 1-签核</param>
        /// <returns></returns>
        public string SignProduct(ProductLotModel model)
        {
            // Each product is checked and updated in its own transaction, and model.State is the
            // target state passed to UpdateState.
            var partNumList = model.ProductCode.ToList();
            if (!partNumList.Any())
            {
                return Lang.KH2(131500, "没有选择产品");
            }
            List<string> retMessage = new List<string>();
            foreach (var partNum in partNumList)
            {
                try
                {
                    _unitOfWork.BeginTran();
                    var productList = _cfgProductRepository.GetProductList(partNum);
                    if (!productList.Any() || productList.FirstOrDefault() == null)
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130359, "【产品：【{0}】】选中的产品数据已不存在",partNum));
                        continue;
                    }
                    var prodModel = _productAuthorizedStateRepository.GetProductState(partNum);
                    if (prodModel == null)
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130360, "【产品：【{0}】】选中的产品数据状态已不存在",partNum));
                        continue;
                    }
                    // Signing an already signed product and withdrawing an unsigned one are
                    // reported as no-ops rather than written again.
                    if (prodModel.Authorized_state && model.State == 1)
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130357, "【产品：【{0}】】该产品已签核，无需操作",partNum));
                        continue;
                    }
                    // A signature cannot be withdrawn while any work order uses the product.
                    if (prodModel.Authorized_state && model.State == 0)
                    {
                        var workList = _cfgProductRepository.GetWorkOrderList(partNum);
                        if (workList.Count != 0)
                        {
                            _unitOfWork.RollBackTran();
                            retMessage.Add(Lang.KH2(130513, "【产品：【{0}】】已绑定工单：【{1}】，无法退签该产品", partNum, workList[0].workorder));
                            return string.Join(",", retMessage);
                        }
                    }
                    if (!prodModel.Authorized_state && model.State == 0)
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130358, "【产品：【{0}】】该产品状态是未签核，无需操作",partNum));
                        continue;
                    }
                    // Reached for unsigned products with State 1 and for signed products without
                    // work orders with State 0. Any other State value passes all the checks above
                    // and goes to UpdateState unchanged.
                    if (!_productAuthorizedStateRepository.UpdateState(partNum, model.State))
                    {
                        _unitOfWork.RollBackTran();
                        retMessage.Add(Lang.KH2(130348, "【产品：【{0}】】修改状态失败",partNum));
                        continue;
                    }
                    _unitOfWork.CommitTran();
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    retMessage.Add(Lang.KH2(130355, "【产品；【{0}】】执行异常",partNum));
                    _unitOfWork.RollBackTran();
                }
            }
            return string.Join(",", retMessage);
        }

        /// <summary>
        /// 获取EBom列表
        /// </summary>
        /// <param name="productCode">PartNum</param>
        /// <returns></returns>
        public List<object> GetEBomList(string productCode)
        {
            // Returns an empty list when the repository throws; the error is only logged.
            var ret=new List<object>();
            try
            {
                ret = _cfgBomRepository.GetBomByProduct(productCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return ret;
        }

        /// <summary>
        /// 新增EBom
        /// </summary>
        /// <param name="model">ViewModel实体类</param>
        /// <returns></returns>
        public string AddEBom(EBomModel model)
        {
            string ret = "";
            // Only the first validation error is returned, even when the validator reports
            // several.
            var verify = new EBomModelValidator().Validate(model);
            if (!verify.IsValid)
            {
                return verify.Errors[0].ErrorMessage;
            }
            try
            {
                // Each part number may appear once per product; a repeated pair is refused and
                // nothing is written. Without a transaction, the check and the insert are separate
                // repository calls.
                var bomList = _cfgBomRepository.GetUniqueList(model.ProductCode, model.BomPartNbr);
                if (bomList.Any())
                {
                    return Lang.KH2(132381, "不可以重复插入数据");
                }
                // When IsPrimary is 1 the part is its own primary: IsPrimary 1 with BomPartNbr X
                // stores primary_part X, while IsPrimary 0 stores the PrimaryPart from the
                // request. bom_id and process_code stay empty, and gluetype is not set here,
                // unlike in AddLotEBom.
                var ebomModel = new config_bom()
                {
                    product_code = model.ProductCode,
                    bom_id = "",
                    bom_part_nbr = model.BomPartNbr,
                    is_primary = model.IsPrimary,
                    primary_part = model.IsPrimary == 1 ? model.BomPartNbr : model.PrimaryPart,
                    process_code = "",
                    serial_requirement = model.SerialRequirement,
                    uom = model.Uom,
                    part_type = model.PartType,
                    part_type_desc = model.PartTypeDesc,
                    lost_ratio = model.LostRatio
                };
                if (_cfgBomRepository.InsertBom(ebomModel) <= 0)
                {
                    return Lang.KH2(131502, "插入失败");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                ret = Lang.KH2(130666, "执行异常");
            }
            return ret;
        }

        /// <summary>
        /// 批量新增EBom
        /// </summary>
        /// <param name="model">lot数据实体类</param>
        /// <returns></returns>
        public string AddLotEBom(AddEBomLotModel model)
        {
            // Each row is validated and inserted on its own, so one bad row does not stop the
            // rest, and rows already inserted stay.
            var bomList = model.EBomList.ToList();
            if (!bomList.Any())
            {
                return Lang.KH2(131503, "提交值为空");
            }
            List<string> retMessage = new List<string>();
            foreach (var bom in bomList)
            {
                try
                {
                    var verify = new EBomModelValidator().Validate(bom);
                    if (!verify.IsValid)
                    {
                        // Validator messages are prefixed with the part number so each entry in
                        // the joined result can be traced to its row.
                        retMessage.Add("【EBom：" + bom.BomPartNbr + "】" + verify.Errors[0].ErrorMessage);
                        continue;
                    }
                    // Uom must be filled even after the validator accepts the row; a missing unit
                    // is reported with the part number.
                    if (string.IsNullOrEmpty(bom.Uom))
                    {
                        retMessage.Add(Lang.KH2(130511, "【EBom：【{0}】】未获取到物料类别单位，请到[物料信息]-[物料分类]内不全信息",bom.BomPartNbr,bom.PartTypeDesc));
                        continue;
                    }
                    var ebomList = _cfgBomRepository.GetUniqueList(bom.ProductCode, bom.BomPartNbr);
                    // A part already on the product is skipped with no message, so resubmitting
                    // the same batch reports nothing for rows that are present.
                    if (ebomList.Any())
                    {
                        continue;
                    }
                    // The part must exist in master_part before it can join an EBom; AddEBom makes
                    // no such check.
                    var master=_masterPartRepository.GetPartListByPartNum(bom.BomPartNbr);
                    if (!master.Any())
                    {
                        retMessage.Add(Lang.KH2(130343, "【EBom：【{0}】】原材料不存在",bom.BomPartNbr));
                        continue;
                    }
                    var ebomModel = new config_bom()
                    {
                        product_code = bom.ProductCode,
                        bom_id = "",
                        bom_part_nbr = bom.BomPartNbr,
                        is_primary = bom.IsPrimary,
                        primary_part = bom.IsPrimary == 1 ? bom.BomPartNbr : bom.PrimaryPart,
                        process_code = "",
                        serial_requirement = bom.SerialRequirement,
                        uom = bom.Uom,
                        part_type = bom.PartType,
                        part_type_desc = bom.PartTypeDesc,
                        lost_ratio = bom.LostRatio,
                        gluetype = bom.gluetype
                    };
                    if (_cfgBomRepository.InsertBom(ebomModel) <= 0)
                    {
                        retMessage.Add(Lang.KH2(130345, "【EBOM：【{0}】】插入失败",bom.BomPartNbr));
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    retMessage.Add(Lang.KH2(130344, "【EBom：【{0}】】执行异常",bom.BomPartNbr));
                }
            }
            // Empty when every row was inserted or already present; otherwise the collected
            // messages joined by commas.
            return string.Join(",", retMessage);
        }

        /// <summary>
        /// 删除EBom
        /// </summary>
        /// <param name="model">ViewModel实体</param>
        /// <returns></returns>
        public string DeleteEBom(EBomLotModel model)
        {
            // Each row is checked and deleted on its own, without a transaction. A missing row is
            // reported rather than skipped, in contrast to the silent skip of duplicates in
            // AddLotEBom.
            var bomList = model.EBomLot.ToList();
            if (!bomList.Any())
            {
                return Lang.KH2(132359, "参数错误");
            }
            List<string> retMessage = new List<string>();
            foreach (var bom in bomList)
            {
                try
                {
                    var ebomList = _cfgBomRepository.GetUniqueList(bom.ProductCode, bom.BomPartNbr);
                    if (!ebomList.Any())
                    {
                        retMessage.Add(Lang.KH2(130341, "【EBom：【{0}】】不存在，无法删除",bom.BomPartNbr));
                        continue;
                    }
                    if (!_cfgBomRepository.DeleteBom(bom.ProductCode, bom.BomPartNbr))
                    {
                        retMessage.Add(Lang.KH2(130342, "【EBom：【{0}】】删除失败",bom.BomPartNbr));
                        continue;
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    retMessage.Add(Lang.KH2(130344, "【EBom：【{0}】】执行异常",bom.BomPartNbr));
                }
            }
            return string.Join(",", retMessage);
        }
        
        /// <summary>
        /// 获取流程组
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public List<object> GetProcessGroup(string productCode)
        {
             var ret=new List<object>();
             try
             {
                 ret=_productProcessRepository.GetProductProcessList(productCode);
             }
             catch (Exception e)
             {
                 _logger.LogError(e, e.Message + "--" + e.StackTrace);
             }

             return ret;
        }

        /// <summary>
        /// 新增流程组
        /// </summary>
        /// <param name="model">ViewModel</param>
        /// <returns></returns>
        public string AddProcessGroup(ProcessGroupModel model)
        {
            string ret = "";
            // Product, area and process type name must be given, and both ids must be positive.
            if (string.IsNullOrEmpty(model.ProductCode) || string.IsNullOrEmpty(model.AreaCode) ||
                string.IsNullOrEmpty(model.ProcessTypeName) || model.ProcessGroupId <= 0 || model.ProcessTypeId <= 0)
            {
                return Lang.KH2(130821, "参数错误");
            }
            try
            {
                // Uniqueness is per product, area and process type id, so one product may hold the
                // same process group in two areas or under two process types.
                var processGroup =
                    _productProcessRepository.GetProductProcessByProductAndArea(model.ProductCode, model.AreaCode, model.ProcessTypeId);
                if (processGroup.Any())
                {
                    return Lang.KH2(132384, "流程已存在，无法新增");
                }
                // ProcessGroupId is narrowed to short; the cast keeps only the low 16 bits unless
                // overflow checking is enabled, so values above 32767 are not stored as given. New
                // rows start with status_flag 0.
                var processGroupModel = new config_product_process()
                {
                    product_code = model.ProductCode,
                    area_code = model.AreaCode,
                    process_group_id = (short)model.ProcessGroupId,
                    ProcessTypeId = model.ProcessTypeId,
                    ProcessTypeName = model.ProcessTypeName,
                    status_flag = 0
                };
                if (_productProcessRepository.InsertProductProcess(processGroupModel) <= 0)
                {
                    return Lang.KH2(132362, "新增失败");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                ret = Lang.KH2(130666, "执行异常");
            }
            return ret;
        }

        /// <summary>
        /// 批量刪除流程組
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteProcessGroup(ProcessGroupLotModel model)
        {
            // Each selected row is looked up, checked for use and deleted on its own, without a
            // transaction; failures are collected per process type id.
            var processgrouplist = model.ProductProcess.ToList();
            if (!processgrouplist.Any())
            {
                return Lang.KH2(132385, "请先选择流程");
            }
            List<string> retMessage = new List<string>();
            foreach (var processGroup in processgrouplist)
            {
                try
                {
                    var productProcessList =
                        _productProcessRepository.GetProductProcessByProductAndArea(processGroup.ProductCode, processGroup.AreaCode,
                            processGroup.ProcessTypeId);
                    if (!productProcessList.Any())
                    {
                        retMessage.Add($"【流程类型：{processGroup.ProcessTypeId}】没有此流程");
                            continue;
                    }
                    // The in-use check looks for work orders by product, area and ProcessGroupId,
                    // while the lookup and delete use ProcessTypeId; a row matched by any work
                    // order is kept.
                    if (_workOrderRepository.GetWoListWithProductAndArea(processGroup.ProductCode, processGroup.AreaCode,
                        processGroup.ProcessGroupId).Any())
                    {
                        retMessage.Add($"【流程类型：{processGroup.ProcessTypeId}】流程已被使用");
                        continue;
                    }
                    if (!_productProcessRepository.DeleteProductProcessByProductAndArea(processGroup.ProductCode, processGroup.AreaCode,
                        processGroup.ProcessTypeId))
                    {
                        retMessage.Add($"【流程类型：{processGroup.ProcessTypeId}】删除失败");
                        continue;
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    retMessage.Add(Lang.KH2(130362, "【流程类型：【{0}】】执行异常",processGroup.ProcessTypeId.ToString()));
                }
            }
            return string.Join(",", retMessage);
        }

        /// <summary>
        /// 获取制程
        /// </summary>
        /// <param name="groupId">流程组号</param>
        /// <returns></returns>
        public List<object> GetProcess(int groupId)
        {
            var ret=new List<object>();
            try
            {
                // Returns an empty list when the repository throws; the error is only logged.
                ret=_cfgProcessRepository.GetProcessListWithGroup(groupId);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            
            return ret;
        }

        /// <summary>
        /// 配置条码码
        /// </summary>
        /// <param name="model">ViewModel实体类</param>
        /// <returns></returns>
        public string UpdateProductSerialCodeRule(ProductCodeRoleModel model)
        {
            string ret = "";
            if (string.IsNullOrEmpty(model.ProductCode))
            {
                return Lang.KH2(131509, "请先选择产品");
            }
            // Only checks that the product exists before overwriting its serial code rule; no log
            // row is written, and exceptions from these repository calls are not caught here.
            var productList = _cfgProductRepository.GetProductList(model.ProductCode);
            if (!productList.Any())
            {
                return Lang.KH2(132387, "该产品不存在");
            }
            if (!_cfgProductRepository.UpdateProductSerialCodeRule(model.ProductCode, model.SerialCodeRule))
            {
                return Lang.KH2(132388, "执行失败");
            }
            return ret;
        }
        
        /// <summary>
        ///  配置栈板码
        /// </summary>
        /// <param name="model">ViewModel实体类</param>
        /// <returns></returns>
        public string UpdateProductPalletCodeRule(ProductCodeRoleModel model)
        {
            string ret = "";
            if (string.IsNullOrEmpty(model.ProductCode))
            {
                return Lang.KH2(131509, "请先选择产品");
            }
            try
            {
                // Same flow as the serial code rule, except that repository exceptions are logged
                // and turned into a returned message.
                var productList = _cfgProductRepository.GetProductList(model.ProductCode);
                if (!productList.Any())
                {
                    return Lang.KH2(132387, "该产品不存在");
                }
                if (!_cfgProductRepository.UpdateProductPalletCodeRule(model.ProductCode, model.PalletCodeRule))
                {
                    return Lang.KH2(132388, "执行失败");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                ret = Lang.KH2(130666, "执行异常"); 
            }
            return ret;
        }
    }

   
}

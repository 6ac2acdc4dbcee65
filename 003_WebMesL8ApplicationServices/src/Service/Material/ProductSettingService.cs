/*
 * Maintains product definitions and their dependent data: sign-off state, parts list (BOM) rows,
 * process routes and serial and pallet code rules, all through injected repositories.
 * Product-level writes open a unit-of-work transaction, check that the rows they rely on exist,
 * write their rows plus a log row, and on the first failed step roll back and return a message.
 * Results come back as strings: an empty string means success, anything else is a message, and
 * batch methods return their per-item messages joined by commas. Batch methods handle each item on
 * its own. The exception is a work-order binding during delete or sign-off withdrawal, which ends
 * the whole batch. Read methods log any exception and return an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Model;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Material
{
    /// <summary>
    /// Every write method returns a string where only an empty value means success, so callers must
    /// treat any non-empty result as a failure or a partial-failure report. Read methods return
    /// object lists straight from the repositories.
    /// </summary>
    public class ProductSettingService : IProductSettingService
    {
        private readonly ILogger<ProductSettingService>            _logger;
        /// <summary>
        /// The product-level methods call BeginTran before their first repository call and end
        /// every path with one CommitTran or RollBackTran. Any new early return inside such a block
        /// must roll back first, as every existing one does.
        /// </summary>
        private readonly IUnitOfWork                               _unitOfWork;
        /// <summary>
        /// Holds one sign-off row per product code. AddProduct and CopyProduct create it unsigned,
        /// SignProduct changes it, and DeleteProduct removes it last. Edit, delete and sign-off all
        /// refuse to act on a product that lacks this row.
        /// </summary>
        private readonly IProductAuthorizedStateRepository         _productAuthorizedStateRepository;
        /// <summary>
        /// GetProductList on this repository is the existence test for a product code in every
        /// method. GetWorkOrderList answers whether a product is bound to work orders before delete
        /// or withdrawal.
        /// </summary>
        private readonly ICfgProductRepository                     _cfgProductRepository;
        private readonly IMasterPartRepository                     _masterPartRepository;
        private readonly ICfgProductLogRepository                  _cfgProductLogRepository;
        /// <summary>
        /// BOM rows are addressed by product code and part number. GetUniqueList on that pair is
        /// the duplicate and existence test used by every BOM write.
        /// </summary>
        private readonly ICfgBomRepository                         _cfgBomRepository;
        private readonly ICfgBomMfgRepository                      _cfgBomMfgRepository;
        /// <summary>
        /// Holds a product's process routes per area and process type. CopyProduct, DeleteProduct
        /// and the process-group methods read and write it.
        /// </summary>
        private readonly IProductProcessRepository                 _productProcessRepository;
        /// <summary>
        /// Only asked, before a route is deleted, whether a work order uses a product's process
        /// group in an area.
        /// </summary>
        private readonly IWorkOrderRepository                       _workOrderRepository;
        private readonly ICfgProcessRepository                     _cfgProcessRepository;
        private readonly IPartTypeRepository                       _partTypeRepository;
        private readonly ISerialBaseinfoModelRepository            _serialBaseinfoModelRepository;
        /// <summary>
        /// Only stores the injected services. No repository is called here, so constructing the
        /// service does no database work.
        /// </summary>
        public ProductSettingService(ILogger<ProductSettingService> logger, IUnitOfWork unitOfWork,
            IProductAuthorizedStateRepository productAuthorizedStateRepository,
            ICfgProductRepository cfgProductRepository,
            IMasterPartRepository masterPartRepository,
            IPartTypeRepository partTypeRepository,
            ICfgProductLogRepository cfgProductLogRepository,
            ICfgBomRepository cfgBomRepository,
            ICfgBomMfgRepository cfgBomMfgRepository,
            IProductProcessRepository productProcessRepository,
            IWorkOrderRepository workOrderRepository,
            ICfgProcessRepository cfgProcessRepository,
            ISerialBaseinfoModelRepository serialBaseinfoModelRepository)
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

        #region 产品列表
        public List<object> GetProductList(int type)
        {
            var model = new List<object>();
            try
            {
                model = _productAuthorizedStateRepository.GetProductList(type);
            }
            catch (Exception e)
            {
                // Unlike the other methods, this log entry is built through Lang.KH2 with the
                // message and stack trace as its two arguments.
                _logger.LogError(e, Lang.KH2(130338, "【列表】【{0}】--【{1}】", e.Message, e.StackTrace));
            }
            // On an exception the empty list created above is returned, so callers cannot tell a
            // failed read from a type with no products.
            return model;
        }

        #endregion

        #region 新增产品
        /// <summary>
        /// Creates a new product inside one transaction with four writes: a master part if the code
        /// is not yet known, an unsigned sign-off row, the product row and an add-action log row.
        /// An unexpected exception is logged, rolled back and rethrown as a new Exception that
        /// carries only the message.
        /// </summary>
        public string AddProduct(ProductModel model)
        {
            var message = "";
            // All text fields and the five option ids must be set. FeatureCode is not checked
            // here, so zero or a negative code passes and is stored as given. This check runs
            // before BeginTran, so bad input opens no transaction.
            if (string.IsNullOrEmpty(model.ProductCode) || string.IsNullOrEmpty(model.Edition) ||
                string.IsNullOrEmpty(model.ProductDesc) || string.IsNullOrEmpty(model.FamilyCode) ||
                string.IsNullOrEmpty(model.OperateTime) || string.IsNullOrEmpty(model.Operator)||model.BusBarType<= 0 || model.CryType <= 0 || model.ModSpec <= 0 || model.CellQty <= 0 || model.ProcessType <= 0)
            {
                return Lang.KH2(131037, "参数异常");
            }
            try
            {
                // The duplicate check runs inside the transaction, so the check and the inserts
                // that follow are committed or rolled back as one unit.
                _unitOfWork.BeginTran();
                //【1】判断PN是否存在，已存在 直接返回
                if (_cfgProductRepository.GetProductList(model.ProductCode).Any())
                {
                    // BeginTran has already run at this point, so every early return inside the
                    // try rolls back before returning its message.
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131038, "产品已存在");
                }
                //【2】判断是否料号类型，没录入就创建
                if (!_masterPartRepository.GetPartListByPartNumProduct(model.ProductCode).Any())
                {
                    // A missing master part is created with type MODULE and the product
                    // description, so the product code also exists as a part number. An existing
                    // part row is left untouched even if its description differs.
                    var master = new master_part()
                    {
                        bom_part_nbr = model.ProductCode,
                        part_type = "MODULE",
                        descriptions = model.ProductDesc,
                        active_flag = 1,
                        CreateTime = DateTime.Now
                    };
                    // Insert results of zero or less count as failure and undo everything written
                    // so far in this transaction.
                    if (_masterPartRepository.Insert(master)<=0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131039, "产品类型信息插入异常");
                    }
                }
                //【3】插入产品状态 False
                var productState = new New_ProductAuthorizedState()
                {
                    product_code = model.ProductCode,
                    family_code = model.FamilyCode,
                    Authorized_state = false,
                    CreatData = DateTime.Now,
                    product_desc = model.ProductDesc,
                    family_desc = model.FamilyCode
                };
                // The sign-off row starts as false, so a newly added product must go through
                // SignProduct before it counts as signed. A product can still be deleted until
                // then.
                if (_productAuthorizedStateRepository.Insert(productState) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131040, "产品状态插入异常");
                }
                //【4】插入产品
                var newProduct = new config_products()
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
                    cell_qty = (byte)model.CellQty,
                    cell_qty_desc = model.CellQtyDesc,
                    cell_qty_value = model.CellQtyValue,
                    process_type = (short)model.ProcessType,
                    process_type_desc = model.ProcessDesc,
                    process_type_value = model.ProcessValue,
                    feature_code = (short)model.FeatureCode,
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
                    process_group_id = 0
                };
                // Option ids, descriptions and values come from the form. Weight, finished-goods
                // code and colour are filled with N/A or 0, and process_group_id is 0. The byte
                // and short casts run in the default unchecked context, so a cell count of 300 is
                // stored as 44.
                if (_cfgProductRepository.Insert(newProduct) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131041, "产品插入异常");
                }
                //【5】插入产品日志
                var productLog = new config_products_log()
                {
                    product_code = model.ProductCode,
                    family_code = model.FamilyCode,
                    process_group_id = 0,
                    crys_type_id = model.CryType,
                    busbar_type_id = model.BusBarType,
                    cell_qty = (byte)model.CellQty,
                    cell_color_id = 0,
                    mod_spec_id = model.ModSpec,
                    mod_weight = "N/A",
                    fg_code = "N/A",
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = model.Operator,
                    process_type = (short)model.ProcessType,
                    feature_code = (short)model.FeatureCode,
                    PerformActions = "添加"
                };
                // The log row repeats the ids just written together with the add action label,
                // giving a snapshot of the product at creation. It is inserted before CommitTran
                // so it belongs to the same unit.
                if (_cfgProductLogRepository.Insert(productLog) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131042, "产品日志插入异常");
                }
                // Commit only after all four inserts succeeded. message is still empty here, which
                // is the success result.
                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                // Because of the rethrow, callers of AddProduct see an exception on unexpected
                // errors, whereas CopyProduct and EditProduct return a message string instead.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                _unitOfWork.RollBackTran();
                throw new Exception(e.Message);
            }
            return message;
        }
        #endregion

        #region 复制产品
        /// <summary>
        /// Builds a new product from the form values plus the stored settings of ChooseProductCode.
        /// It then copies that product's process routes and BOM rows to the new code, all in one
        /// transaction. An unexpected exception is logged, rolled back and returned as a message
        /// rather than thrown.
        /// </summary>
        public string CopyProduct(ProductModel model)
        {
            var message = "";
            // Same checks as AddProduct, plus a required source product code and a FeatureCode
            // greater than zero.
            if (string.IsNullOrEmpty(model.ProductCode) || string.IsNullOrEmpty(model.Edition) ||
                string.IsNullOrEmpty(model.ProductDesc) || string.IsNullOrEmpty(model.FamilyCode) ||
                string.IsNullOrEmpty(model.OperateTime) || string.IsNullOrEmpty(model.Operator) || string.IsNullOrEmpty(model.ChooseProductCode)||model.BusBarType<= 0 || model.CryType <= 0 || model.ModSpec <= 0 || model.CellQty <= 0 || model.ProcessType <= 0 || model.FeatureCode<=0)
            {
                return Lang.KH2(131037, "参数异常");
            }

            try
            {
                _unitOfWork.BeginTran();
                //【1】判断PN是否存在，已存在 直接返回
                if (_cfgProductRepository.GetProductList(model.ProductCode).Any())
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131038, "产品已存在");
                }
                //【2】判断是否料号类型，没录入就创建
                if (!_masterPartRepository.GetPartListByPartNum(model.ProductCode).Any())
                {
                    // As in AddProduct, a part row is only created when the lookup finds none for
                    // the new code.
                    var master = new master_part()
                    {
                        bom_part_nbr = model.ProductCode,
                        part_type = "MODULE",
                        descriptions = model.ProductDesc,
                        active_flag = 1,
                        CreateTime = DateTime.Now,
                    };
                    if (_masterPartRepository.Insert(master)<=0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131039, "产品类型信息插入异常");
                    }
                }
                //【3】插入产品状态 False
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
                //【4】查找产品数据，插入产品
                var productlist = _cfgProductRepository.GetProductList(model.ChooseProductCode);
                // The source product is read only after the new product's sign-off row was
                // inserted. If the source has vanished, this rollback also removes that row.
                if (!productlist.Any() || productlist.FirstOrDefault() == null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132376, "选中的产品数据已不存在");
                }

                // product supplies what the form does not carry: weight, finished-goods code,
                // colour, process group and both code rules. The copy therefore starts with its
                // source's serial and pallet code rules.
                var product = productlist.FirstOrDefault();
                var newProduct = new config_products()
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
                    cell_qty = (byte)model.CellQty,
                    cell_qty_desc = model.CellQtyDesc,
                    cell_qty_value = model.CellQtyValue,
                    process_type = (short)model.ProcessType,
                    process_type_desc = model.ProcessDesc,
                    process_type_value = model.ProcessValue,
                    feature_code = (short)model.FeatureCode,
                    feature_code_desc = model.FeatureDesc,
                    feature_code_value = model.FeatureValue,
                    family_code = model.FamilyCode,
                    mod_weight = product.mod_weight,
                    fg_code = product.fg_code,
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = model.Operator,
                    cell_color_id = product.cell_color_id,
                    cell_color_desc = product.cell_color_desc,
                    cell_color_value = product.cell_color_value,
                    process_group_id = product.process_group_id,
                    SerialCodeRule = product.SerialCodeRule,
                    PalletCodeRule = product.PalletCodeRule,
                };
                if (_cfgProductRepository.Insert(newProduct) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132371, "产品插入异常");
                }
                //【5】插入产品日志
                var productLog = new config_products_log()
                {
                    product_code = model.ProductCode,
                    family_code = model.FamilyCode,
                    process_group_id = product.process_group_id,
                    crys_type_id = model.CryType,
                    busbar_type_id = model.BusBarType,
                    cell_qty = (byte)model.CellQty,
                    cell_color_id = product.cell_color_id,
                    mod_spec_id = model.ModSpec,
                    mod_weight = product.mod_weight,
                    fg_code = product.fg_code,
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = model.Operator,
                    process_type = (short)model.ProcessType,
                    feature_code = (short)model.FeatureCode,
                    PerformActions = "复制添加"
                };
                // The log takes process group, colour, weight and finished-goods code from the
                // source and the rest from the form, with the copy-add action label.
                if (_cfgProductLogRepository.Insert(productLog) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132372, "产品日志插入异常");
                }

                //【6】复制产品工艺
                var productProcessList = _productProcessRepository.GetProductProcessByProduct(model.ChooseProductCode);
                // Each source route is copied with its area, group, status and process type. The
                // first failed insert rolls back everything, including the product rows above. A
                // source with no routes simply copies nothing.
                foreach (var process in productProcessList)
                {
                    var productProcess = new config_product_process()
                    {
                        product_code = model.ProductCode,
                        area_code = process.area_code,
                        process_group_id = process.process_group_id,
                        status_flag = process.status_flag,
                        ProcessTypeId = process.ProcessTypeId,
                        ProcessTypeName = process.ProcessTypeName,
                    };
                    if (_productProcessRepository.InsertProductProcess(productProcess)<=0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132373, "流程复制失败");
                    }
                }

                //【7】产品工艺BOM 
                var productEBomList = _cfgBomRepository.GetBomListByProduct(model.ChooseProductCode);
                // BOM rows are copied field by field under the new product code. The source keeps
                // its own rows, and the copy gets the same bom_id, primary part and loss ratio.
                foreach (var bom in productEBomList)
                {
                    var productBom = new config_bom()
                    {
                        product_code = model.ProductCode,
                        bom_part_nbr = bom.bom_part_nbr,
                        bom_id = bom.bom_id,
                        is_primary = bom.is_primary,
                        primary_part = bom.primary_part,
                        process_code = bom.process_code,
                        serial_requirement = bom.serial_requirement,
                        uom = bom.uom,
                        part_type = bom.part_type,
                        part_type_desc = bom.part_type_desc,
                        lost_ratio = bom.lost_ratio,
                        gluetype = bom.gluetype,
                    };
                    if (_cfgBomRepository.InsertBom(productBom)<=0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132374, "EBom复制失败");
                    }
                }

                // Commit only once the product, log, routes and BOM are all in place.
                _unitOfWork.CommitTran();

            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                message = Lang.KH2(130666, "执行异常");
                _unitOfWork.RollBackTran();
            }

            return message;
        }
        #endregion

        #region 编辑产品
        /// <summary>
        /// Updates an existing product and its sign-off row from the form and writes a
        /// modify-action log, all in one transaction.
        /// </summary>
        public string EditProduct(ProductModel model)
        {
            var message = "";
            if (string.IsNullOrEmpty(model.ProductCode) || string.IsNullOrEmpty(model.Edition) ||
                string.IsNullOrEmpty(model.ProductDesc) || string.IsNullOrEmpty(model.FamilyCode) ||
                string.IsNullOrEmpty(model.OperateTime) || string.IsNullOrEmpty(model.Operator) || string.IsNullOrEmpty(model.ChooseProductCode) || model.BusBarType <= 0 || model.CryType <= 0 || model.ModSpec <= 0 || model.CellQty <= 0 || model.ProcessType <= 0)
            {
                return Lang.KH2(132352, "参数异常");
            }

            // FeatureCode must be positive unless Config.Profile is one of the two profiles named
            // here, which accept a product without a feature. This message is returned as literal
            // text, not through Lang.KH2.
            if ((model.FeatureCode <= 0) && (Config.Profile != "大理正信" && Config.Profile != "宿迁正信"))
            {
                return "请选择产品特征";
            }

            // The product code itself cannot change. Editing product A with ProductCode B returns
            // this message before any transaction, so a rename is refused rather than turned into
            // an update of B.
            if (model.ChooseProductCode != model.ProductCode)
            {
                return Lang.KH2(132375, "产品名称不可修改");
            }

            try
            {
                _unitOfWork.BeginTran();
                //【1】判断PN是否存在，不存在 直接返回异常
                var productlist = _cfgProductRepository.GetProductList(model.ChooseProductCode);
                // product is read before the updates so the log below can record stored values the
                // form does not send: process group, colour, weight and finished-goods code.
                if (!productlist.Any() || productlist.FirstOrDefault() == null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132376, "选中的产品数据已不存在");
                }
                var product = productlist.FirstOrDefault();
                //【3】查询产品状态是否存在，不存在则异常
                var state = _productAuthorizedStateRepository.GetProductState(model.ProductCode);
                // A product without a sign-off row is refused, which keeps the two tables in step.
                // The signed flag itself is not checked, so signed products can also be edited
                // here.
                if (state == null)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132377, "选中的产品数据状态已不存在");
                }
                //【4】update产品状态 产品 model
                if (_cfgProductRepository.UpdateProduct(model)<=0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132379, "产品表更新失败");
                }

                // Both updates take the whole model. If either affects no rows, the transaction
                // also undoes the other one.
                if (_productAuthorizedStateRepository.UpdateProduct(model) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132379, "产品表更新失败");
                }

                //【5】插入产品日志 Action 修改
                var productLog = new config_products_log()
                {
                    product_code = model.ProductCode,
                    family_code = model.FamilyCode,
                    process_group_id = product.process_group_id,
                    crys_type_id = model.CryType,
                    busbar_type_id = model.BusBarType,
                    cell_qty = (byte)model.CellQty,
                    cell_color_id = product.cell_color_id,
                    mod_spec_id = model.ModSpec,
                    mod_weight = product.mod_weight,
                    fg_code = product.fg_code,
                    create_date = DateTime.Now,
                    last_update = DateTime.Now,
                    last_update_user = model.Operator,
                    process_type = (short)model.ProcessType,
                    feature_code = (short)model.FeatureCode,
                    PerformActions = "修改"
                };
                if (_cfgProductLogRepository.Insert(productLog) <= 0)
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132372, "产品日志插入异常");
                }

                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                message = Lang.KH2(130666, "执行异常");
                _unitOfWork.RollBackTran();
            }

            return message;
        }
        #endregion

        #region 删除产品
        /// <summary>
        /// Deletes each selected product in its own transaction. A product is refused if it is
        /// bound to a work order, missing, lacks a sign-off row, or is already signed. Otherwise
        /// its last values are logged, then the product, its BOM, its routes and its sign-off row
        /// are removed. Returns per-product messages joined by commas, or an empty string when all
        /// succeeded.
        /// </summary>
        public string DeleteProduct(ProductLotModel model)
        {
            // ToList on a null ProductCode throws ArgumentNullException before any try block, so
            // the caller gets an exception rather than a message.
            var productList = model.ProductCode.ToList();
            if (!productList.Any())
            {
                return Lang.KH2(131500, "没有选则产品");
            }
            var errorList = new List<string>();
            foreach (var d in productList)
            {
                try
                {
                    // Each product gets its own BeginTran and its own commit or rollback, so
                    // products deleted earlier in the loop stay deleted even if a later one fails.
                    _unitOfWork.BeginTran();

                    var workOrder = _cfgProductRepository.GetWorkOrderList(d);
                    //【1】查询是否已被工单绑定
                    if (workOrder.Count != 0)
                    {
                        // Only this product is skipped; products later in the list are still
                        // processed and reported.
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130512, "【产品：【{0}】】已绑定工单：【{1}】，无法删除该产品", d, workOrder[0].workorder));
                        continue;
                    }
                    //【2】判断选中产品是否已存在，不存在 直接返回
                    var productlist = _cfgProductRepository.GetProductList(d);
                    if (!productlist.Any() || productlist.FirstOrDefault() == null)
                    {
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130359, "【产品：【{0}】】选中的产品数据已不存在", d));
                        continue;
                    }
                    // product is kept so the delete log can record its stored values.
                    var product = productlist.FirstOrDefault();
                    //【3】查询产品状态是否存在，不存在则异常
                    var state = _productAuthorizedStateRepository.GetProductState(d);
                    if (state == null)
                    {
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130360, "【产品：【{0}】】选中的产品数据状态已不存在", d));
                        continue;
                    }
                    //【4】查询产品状态为签核 则不允许删除
                    if (state.Authorized_state)
                    {
                        // Only unsigned products can be deleted. Sign-off must be withdrawn first,
                        // and withdrawal is itself refused while a work order is bound.
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130353, "【产品：【{0}】】已签核的产品无法删除", d));
                        continue;
                    }
                    //【5】插入产品日志
                    var productLog = new config_products_log()
                    {
                        product_code = d,
                        family_code = product.family_code,
                        process_group_id = product.process_group_id,
                        crys_type_id = product.crys_type_id,
                        busbar_type_id = product.busbar_type_id,
                        cell_qty = product.cell_qty,
                        cell_color_id = product.cell_color_id,
                        mod_spec_id = product.mod_spec_id,
                        mod_weight = product.mod_weight,
                        fg_code = product.fg_code,
                        create_date = DateTime.Now,
                        last_update = DateTime.Now,
                        last_update_user = model.Operator,
                        process_type = product.process_type,
                        feature_code = product.feature_code,
                        PerformActions = "删除"
                    };
                    // The log is written before any delete so it can copy the product's values
                    // while the row still exists. The rollback on a later failure also removes
                    // this log row.
                    if (_cfgProductLogRepository.Insert(productLog) <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130347, "【产品：【{0}】】产品日志插入异常", d));
                        continue;
                    }
                    //【6】删除产品
                    if (!_cfgProductRepository.DeleteProduct(d))
                    {
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130350, "【产品：【{0}】】删除产品异常", d));
                        continue;
                    }
                    //【7】删除产品工艺BOM
                    if (_cfgBomRepository.GetBomListByProduct(d).Count > 0)
                    {
                        // DeleteAllBom is only called when the product has BOM rows, so a product
                        // without a BOM never reaches this failure branch.
                        if (!_cfgBomRepository.DeleteAllBom(d))
                        {
                            _unitOfWork.RollBackTran();
                            errorList.Add(Lang.KH2(130349, "【产品：【{0}】】删除EBOM异常", d));
                            continue;
                        }
                    }
                    //【8】删除产品流程组信息
                    if (_productProcessRepository.GetProductProcessByProduct(d).Count > 0)
                    {
                        // Routes get the same guard as the BOM: a product with no route rows skips
                        // DeleteProductProcessAll.
                        if (!_productProcessRepository.DeleteProductProcessAll(d))
                        {
                            _unitOfWork.RollBackTran();
                            errorList.Add(Lang.KH2(130352, "【产品：【{0}】】删除流程组异常", d));
                            continue;
                        }
                    }
                    //【9】删除产品状态
                    if (!_productAuthorizedStateRepository.DeleteProductState(d))
                    {
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130351, "【产品：【{0}】】删除产品状态异常", d));
                        continue;
                    }
                    // The sign-off row is removed last, after the product, BOM and routes, and the
                    // commit happens only when every step succeeded.
                    _unitOfWork.CommitTran();
                }
                catch (Exception e)
                {
                    // An exception rolls back only the current product. The loop then moves on to
                    // the next product.
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    errorList.Add(Lang.KH2(130355, "【产品；【{0}】】执行异常", d));
                    _unitOfWork.RollBackTran();
                }
            }
            return string.Join(",", errorList);
        }
        #endregion

        #region 产品签核/退签
        /// <summary>
        /// 产品签核/退签
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SignProduct(ProductLotModel model)
        {
            // State 1 signs and 0 withdraws sign-off. Any other State value matches none of the
            // guards below and reaches UpdateState unchanged; for example, 2 on an unsigned
            // product is passed straight through.
            var productList = model.ProductCode.ToList();
            if (!productList.Any())
            {
                return Lang.KH2(131500, "没有选择产品");
            }
            var errorList = new List<string>();
            foreach (var d in productList)
            {
                try
                {
                    // Each product is checked and changed in its own transaction, so earlier
                    // products keep their new state when a later one fails.
                    _unitOfWork.BeginTran();
                    //【1】判断该产品PN是否存在，不存在直接返回
                    var productlist = _cfgProductRepository.GetProductList(d);
                    if (!productlist.Any() || productlist.FirstOrDefault() == null)
                    {
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130359, "【产品：【{0}】】选中的产品数据已不存在", d));
                        continue;
                    }
                    //【2】查询产品状态是否存在
                    var state = _productAuthorizedStateRepository.GetProductState(d);
                    if (state == null)
                    {
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130360, "【产品：【{0}】】选中的产品数据状态已不存在", d));
                        continue;
                    }
                    //【3】如何状态为TRUE 且想要更新的状态为1，直接返回“该产品已签核，无需操作”
                    if (state.Authorized_state && model.State == 1)
                    {
                        // Signing an already signed product is reported and skipped without
                        // touching the row.
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130357, "【产品：【{0}】】该产品已签核，无需操作", d));
                        continue;
                    }

                    //【4】如何状态为TRUE 且想要更新的状态为0（退签），判断产品是否已经绑定工单，绑定则异常

                    if (state.Authorized_state && model.State == 0)
                    {
                        // Work orders are only checked when a signed product is being withdrawn. A
                        // bound product ends the whole batch as in DeleteProduct: later products
                        // are not processed and earlier changes stay committed.
                        var workOrder = _cfgProductRepository.GetWorkOrderList(d);
                        if (workOrder.Count != 0)
                        {
                            _unitOfWork.RollBackTran();
                            errorList.Add(Lang.KH2(130513, "【产品：【{0}】】已绑定工单：【{1}】，无法退签该产品", d, workOrder[0].workorder));
                            return string.Join(",", errorList);
                        }
                    }


                    //【5】如何状态为FALSE 且想要更新的状态为0，直接返回错误“该产品尚未签核，无法退签”
                    if (!state.Authorized_state && model.State == 0)
                    {
                        // Withdrawing an unsigned product is only reported. Together with the
                        // guards above, the only cases that reach UpdateState are signed with 0
                        // and no work orders, unsigned with 1, and any other State value.
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130358, "【产品：【{0}】】该产品状态是未签核，无需操作", d));
                        continue;
                    }
                    //【6】修改状态
                    if (!_productAuthorizedStateRepository.UpdateState(d, model.State))
                    {
                        _unitOfWork.RollBackTran();
                        errorList.Add(Lang.KH2(130348, "【产品：【{0}】】修改状态失败", d));
                        continue;
                    }

                    _unitOfWork.CommitTran();
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    errorList.Add(Lang.KH2(130355, "【产品；【{0}】】执行异常", d));
                    _unitOfWork.RollBackTran();
                }
            }
            return string.Join(",", errorList);
        }
        #endregion

        #region Bom
        /// <summary>
        /// Exceptions are logged and an empty list is returned, so a failed read looks the same as
        /// a product without BOM rows.
        /// </summary>
        public List<object> GetEBomList(string productCode)
        {
            var model = new List<object>();
            try
            {
                model = _cfgBomRepository.GetBomByProduct(productCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return model;
        }
        /// <summary>
        /// Adds one BOM row with no transaction. The validator's first error wins, a row with the
        /// same product and part number is refused, and insert failure or an exception comes back
        /// as a message. bom_id and process_code are stored as empty strings.
        /// </summary>
        public string AddEBom(EBomModel model)
        {
            var message = "";
            //【0】表单验证
            var validator = new EBomModelValidator();
            var result = validator.Validate(model);
            if (!result.IsValid)
            {
                // Only the first validation error is returned, so fixing it may reveal the next
                // one on the following call.
                return result.Errors[0].ErrorMessage;
            }
            try
            {
                //【1】检验是否已经存在同一个料号
                if (_cfgBomRepository.GetUniqueList(model.ProductCode, model.BomPartNbr).Any())
                {
                    // Uniqueness is on the pair of product code and part number, so a part can
                    // appear under many products but only once per product.
                    return Lang.KH2(132381, "不可以重复插入数据");
                }
                //【2】插入数据
                var bom = new config_bom()
                {
                    product_code = model.ProductCode,
                    bom_id = "",
                    bom_part_nbr = model.BomPartNbr,
                    is_primary = (byte)model.IsPrimary,
                    primary_part = model.IsPrimary == 1 ? model.BomPartNbr : model.PrimaryPart,
                    process_code = "",
                    serial_requirement = model.SerialRequirement,
                    uom = model.Uom,
                    part_type = model.PartType,
                    part_type_desc = model.PartTypeDesc,
                    lost_ratio = model.LostRatio,
                };
                // primary_part is the part itself when IsPrimary is 1, and PrimaryPart otherwise.
                // For example, part X with IsPrimary 0 and PrimaryPart Y is stored with
                // primary_part Y.
                if (_cfgBomRepository.InsertBom(bom)<=0)
                {
                    return Lang.KH2(131502, "插入失败");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                message = Lang.KH2(130666, "执行异常");
            }
            return message;
        }
        /// <summary>
        /// Adds many BOM rows, each checked and inserted on its own with no transaction, so rows
        /// that pass are kept even when others fail. Returns the per-row messages joined by commas,
        /// or an empty string when every row was added or skipped.
        /// </summary>
        public string AddLotEBom(AddEBomLotModel model)
        {
            var bomList = model.EBomList.ToList();
            if (!bomList.Any())
            {
                return Lang.KH2(131503, "提交值为空");
            }

            var errorList = new List<string>();
            foreach (var b in bomList)
            {
                try
                {
                    //【0】表单验证
                    var validator = new EBomModelValidator();
                    var result = validator.Validate(b);
                    if (!result.IsValid)
                    {
                        errorList.Add("【EBom：" + b.BomPartNbr + "】" + result.Errors[0].ErrorMessage);
                        continue;
                    }

                    // Uom is checked after the validator, so a row that passes validation without
                    // a unit is still rejected. The message asks the user to complete the unit in
                    // the part category settings.
                    if (string.IsNullOrEmpty(b.Uom))
                    {
                        errorList.Add(Lang.KH2(130511, "【EBom：【{0}】】未获取到物料类别单位，请到[物料信息]-[物料分类]内不全信息", b.BomPartNbr, b.PartTypeDesc));
                        continue;
                    }
                    //【1】检验是否已经存在同一个料号
                    if (_cfgBomRepository.GetUniqueList(b.ProductCode, b.BomPartNbr).Any())
                    {
                        // An existing product-part pair is skipped silently with no message, so
                        // resubmitting the same list is not reported as an error.
                        continue;
                    }

                    //【2】插入前先检验存在此pn
                    if (!_masterPartRepository.GetPartListByPartNum(b.BomPartNbr).Any())
                    {
                        // The part must already exist as a master part. Unlike AddProduct, nothing
                        // is created here, and the row is reported as missing raw material.
                        errorList.Add(Lang.KH2(130343, "【EBom：【{0}】】原材料不存在", b.BomPartNbr));
                        continue;
                    }

                    //【3】插入数据
                    var bom = new config_bom()
                    {
                        product_code = b.ProductCode,
                        bom_id = "",
                        bom_part_nbr = b.BomPartNbr,
                        is_primary = (byte)b.IsPrimary,
                        primary_part = b.IsPrimary == 1 ? b.BomPartNbr : b.PrimaryPart,
                        process_code = "",
                        serial_requirement = b.SerialRequirement,
                        uom = b.Uom,
                        part_type = b.PartType,
                        part_type_desc = b.PartTypeDesc,
                        lost_ratio = b.LostRatio,
                        gluetype = b.gluetype,
                    };
                    // Unlike AddEBom, this batch path also stores gluetype from the submitted row.
                    if (_cfgBomRepository.InsertBom(bom) <= 0)
                    {
                        errorList.Add(Lang.KH2(130345, "【EBOM：【{0}】】插入失败", b.BomPartNbr));
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    errorList.Add(Lang.KH2(130344, "【EBom：【{0}】】执行异常", b.BomPartNbr));
                }
            }
            return string.Join(",", errorList);
        }
        /// <summary>
        /// Removes BOM rows by product and part number, each on its own with no transaction. A pair
        /// that is not found, or a failed delete, adds a message and the loop continues.
        /// </summary>
        public string DeleteEBom(EBomLotModel model)
        {
            var bomLotList = model.EBomLot.ToList();
            if (!bomLotList.Any())
            {
                return Lang.KH2(132359, "参数错误");
            }

            var errorList = new List<string>();
            foreach (var b in bomLotList)
            {
                try
                {
                    //【1】检验是否已经存在同一个料号
                    if (!_cfgBomRepository.GetUniqueList(b.ProductCode, b.BomPartNbr).Any())
                    {
                        errorList.Add(Lang.KH2(130341, "【EBom：【{0}】】不存在，无法删除", b.BomPartNbr));
                        continue;
                    }
                    //【2】删除数据
                    if (!_cfgBomRepository.DeleteBom(b.ProductCode, b.BomPartNbr))
                    {
                        errorList.Add(Lang.KH2(130342, "【EBom：【{0}】】删除失败", b.BomPartNbr));
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    errorList.Add(Lang.KH2(130344, "【EBom：【{0}】】执行异常", b.BomPartNbr));
                }
            }
            return string.Join(",", errorList);
        }
        #endregion

        #region 工序组Group
        /// <summary>
        /// Returns the product's routes. Exceptions are logged and turned into an empty list.
        /// </summary>
        public List<object> GetProcessGroup(string productCode)
        {
            var model = new List<object>();
            try
            {
                model = _productProcessRepository.GetProductProcessList(productCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return model;
        }

        /// <summary>
        /// Adds one process route for a product and area. Product, area and type name must be set
        /// and both ids must be positive. A route with the same product, area and process type id
        /// is refused, new routes start with status_flag 0, and ProcessGroupId is cast to short.
        /// </summary>
        public string AddProcessGroup(ProcessGroupModel model)
        {
            var message = "";
            if (string.IsNullOrEmpty(model.ProductCode) || string.IsNullOrEmpty(model.AreaCode) ||string.IsNullOrEmpty(model.ProcessTypeName)  || model.ProcessGroupId <= 0 || model.ProcessTypeId<=0)
            {
                return Lang.KH2(130821, "参数错误");
            }
            try
            {
                // The duplicate check and the insert are separate calls with no transaction around
                // them.
                if (_productProcessRepository.GetProductProcessByProductAndArea(model.ProductCode, model.AreaCode, model.ProcessTypeId).Any())
                {
                    return Lang.KH2(132384, "流程已存在，无法新增");
                }
                var group = new config_product_process()
                {
                    product_code = model.ProductCode,
                    area_code = model.AreaCode,
                    process_group_id = (short)model.ProcessGroupId,
                    ProcessTypeId = model.ProcessTypeId,
                    ProcessTypeName = model.ProcessTypeName,
                    status_flag = 0,
                };
                if (_productProcessRepository.InsertProductProcess(group)<=0)
                {
                    return Lang.KH2(132362, "新增失败");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                message = Lang.KH2(130666, "执行异常");
            }
            return message;
        }
        /// <summary>
        /// Deletes routes one by one with no transaction. Existence and deletion use product, area
        /// and process type id, while the work-order check uses product, area and process group id.
        /// A route is therefore kept whenever a work order uses its group in that area.
        /// </summary>
        public string DeleteProcessGroup(ProcessGroupLotModel model)
        {
            var productList = model.ProductProcess.ToList();
            if (!productList.Any())
            {
                return Lang.KH2(132385, "请先选择流程");
            }

            var errorList = new List<string>();
            foreach (var t in productList)
            {
                try
                {
                    //【1】查询是否存在此工艺
                    if (!_productProcessRepository.GetProductProcessByProductAndArea(t.ProductCode, t.AreaCode,t.ProcessTypeId).Any())
                    {

                        // These three messages are built as literal text with the process type id
                        // rather than through Lang.KH2.
                        errorList.Add($"【流程类型：{t.ProcessTypeId}】没有此流程");
                        continue;
                    }
                    //【2】查询是否已经被绑定
                    if (_workOrderRepository.GetWoListWithProductAndArea(t.ProductCode, t.AreaCode, t.ProcessGroupId).Any())
                    {
                        errorList.Add($"【流程类型：{t.ProcessTypeId}】流程已被使用");
                        continue;
                    }
                    //【3】删除流程
                    if (!_productProcessRepository.DeleteProductProcessByProductAndArea(t.ProductCode, t.AreaCode, t.ProcessTypeId))
                    {
                        errorList.Add($"【流程类型：{t.ProcessTypeId}】删除失败");
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message + "--" + e.StackTrace);
                    errorList.Add(Lang.KH2(130362, "【流程类型：【{0}】】执行异常", t.ProcessTypeId.ToString()));
                }
            }
            return string.Join(",", errorList);
        }
        #endregion

        #region 工序/流程
        /// <summary>
        /// Lists the processes of one group. Exceptions are logged and yield an empty list.
        /// </summary>
        public List<object> GetProcess(int groupId)
        {
            var model = new List<object>();
            try
            {
                model = _cfgProcessRepository.GetProcessListWithGroup(groupId);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return model;
        }
        #endregion

        #region 产品编码规则
        /// <summary>
        /// Checks that the product exists, then writes the serial code rule. There is no try block,
        /// so repository exceptions reach the caller, unlike the pallet version below. Only
        /// ProductCode is checked, so an empty rule is passed through.
        /// </summary>
        public string UpdateProductSerialCodeRule(ProductCodeRoleModel model)
        {
            var message = "";
            if (string.IsNullOrEmpty(model.ProductCode))
            {
                return Lang.KH2(131509, "请先选择产品");
            }
            //【1】验证产品存在性
            if (!_cfgProductRepository.GetProductList(model.ProductCode).Any())
            {
                return Lang.KH2(132387, "该产品不存在");
            }
            //【2】更新产品编码规则
            if (!_cfgProductRepository.UpdateProductSerialCodeRule(model.ProductCode, model.SerialCodeRule))
            {
                return Lang.KH2(132388, "执行失败");
            }
            return message;
        }

        /// <summary>
        /// Same steps for the pallet code rule, but exceptions are logged and returned as a
        /// message. CopyProduct copies both rule values at copy time, so a change here does not
        /// reach products already copied.
        /// </summary>
        public string UpdateProductPalletCodeRule(ProductCodeRoleModel model)
        {
            var message = "";
            if (string.IsNullOrEmpty(model.ProductCode))
            {
                return Lang.KH2(131509, "请先选择产品");
            }
            try
            {
                //【1】验证产品存在性
                if (!_cfgProductRepository.GetProductList(model.ProductCode).Any())
                {
                    return Lang.KH2(132387, "该产品不存在");
                }
                //【2】更新产品编码规则
                if (!_cfgProductRepository.UpdateProductPalletCodeRule(model.ProductCode, model.PalletCodeRule))
                {
                    return Lang.KH2(132388, "执行失败");
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                message = Lang.KH2(130666, "执行异常");
            }
            return message;
        }
        #endregion
    }
}

/*
 * Keeps standard bills of materials: BOM ids, stored as master part rows of type "BOMID", and the
 * material lines under each id. Every write method reports its outcome as a string. An empty
 * string means success, and otherwise it holds localized messages from Lang.KH2, joined with
 * commas in the batch methods. The read methods log any exception and return an empty list. Single
 * adds rely on one repository write, while bulk import and detail deletion open a unit-of-work
 * transaction per row. That way a failing row is rolled back without undoing rows that were
 * already committed.
 */
using FluentValidation;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Material
{
    /// <summary>
    /// 标准bom
    /// </summary>
    public class StandardBomService : IStandardBomService
    {
        private readonly ILogger<StandardBomService> _logger;
        /// <summary>
        /// The unit of work is only used by ImportBomIdDetail and DeleteBomIdDetail, which begin,
        /// commit or roll back one transaction per item.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;
        private readonly IMasterPartRepository _masterPartRepository;
        private readonly ICfgBomIdRepository _cfgBomIdRepository;
        private readonly ICfgBomRepository _cfgBomRepository;

        public StandardBomService(ILogger<StandardBomService> logger,
            IUnitOfWork unitOfWork,
            IMasterPartRepository masterPartRepository,
            ICfgBomIdRepository cfgBomIdRepository,
            ICfgBomRepository cfgBomRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _masterPartRepository = masterPartRepository;
            _cfgBomIdRepository = cfgBomIdRepository;
            _cfgBomRepository = cfgBomRepository;
        }

        /// <summary>
        /// 获取bom列表
        /// </summary>
        /// <returns></returns>
        public List<master_part> GetBomIdList()
        {
            // Starts as an empty list so callers get an empty result, not null, when the
            // repository call throws.
            List<master_part> result = new List<master_part>();
            try
            {
                result = _masterPartRepository.GetPartList("BOMID");
                // Only active BOM ids (active_flag 1) are returned; inactive rows still count in
                // the duplicate check of AddBomId because that check uses the unfiltered list.
                result = result.FindAll(x => x.active_flag == 1);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 新增bomId
        /// </summary>
        /// <returns></returns>
        public string AddBomId(AddBomIdModel model)
        {
            // An empty string is the success value; every failure path returns a message instead.
            string result = "";
            AddBomIdModelValidator validator = new AddBomIdModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                // Only the first validation error is reported, even when several rules fail.
                return validationResult.Errors[0].ErrorMessage;
            }
            try
            {
                // The duplicate check loads every BOMID part and compares bom_part_nbr with
                // ordinal string equality, so ids differing only in case are treated as distinct.
                var bomPartList = _masterPartRepository.GetPartList("BOMID").Find(x => x.bom_part_nbr == model.BomPartNbr);
                if (bomPartList != null)
                {
                    return WebMes_L8.Domain.Lang.KH2(131515, "bom已存在，无法新增");
                }
                // New BOM ids are always created active, stamped with local server time.
                master_part masterPart = new master_part()
                {
                    bom_part_nbr = model.BomPartNbr,
                    part_type = "BOMID",
                    descriptions = model.Description,
                    active_flag = 1,
                    CreateTime = DateTime.Now,
                };
                var line = _masterPartRepository.Insert(masterPart);
                // A non-positive affected-row count is treated as a failed insert.
                if (line <= 0)
                {
                    return WebMes_L8.Domain.Lang.KH2(131507, "新增失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                // Exceptions are logged and turned into a generic message rather than rethrown, so
                // the caller always receives a string.
                result = WebMes_L8.Domain.Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// 删除bomId
        /// </summary>
        /// <returns></returns>
        public string DeleteBomId(DeleteBomIdModel model)
        {
            // Deletes each selected BOM id independently; a failure on one id is recorded and the
            // loop moves on to the next.
            List<string> bomIdList = model.BomPartNbr.ToList();
            if (!bomIdList.Any())
            {
                return WebMes_L8.Domain.Lang.KH2(131516, "请至少选择一个bomId");
            }
            // Collects one message per failed id; if all ids succeed the joined result is an empty
            // string.
            List<string> response = new List<string>();
            foreach (var bomId in bomIdList)
            {
                try
                {
                    // The full BOMID list is reloaded for every id so that each check sees the
                    // current state.
                    var bomPartList = _masterPartRepository.GetPartList("BOMID").Find(x => x.bom_part_nbr == bomId);
                    if (bomPartList == null)
                    {
                        response.Add(WebMes_L8.Domain.Lang.KH2(130366, "【{0}】bom不存在，无法删除", bomId));
                        continue;
                    }
                    // An id that still has material lines in config_bom_id is refused, so detail
                    // lines must be deleted before their BOM id.
                    var detailList = _cfgBomIdRepository.GetBomIdList(bomId);
                    if (detailList.Any())
                    {
                        response.Add(WebMes_L8.Domain.Lang.KH2(130367, "【{0}】已被使用，无法删除", bomId));
                        continue;
                    }
                    // This delete runs without a unit-of-work transaction, unlike the detail
                    // delete and import paths.
                    var result = _masterPartRepository.DeleteBOMIDData(bomId);
                    if (!result)
                    {
                        response.Add(WebMes_L8.Domain.Lang.KH2(131747, "删除失败", bomId));
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    response.Add(WebMes_L8.Domain.Lang.KH2(130666, "执行异常", bomId));
                }
            }
            return string.Join(",", response);
        }

        /// <summary>
        /// 获取bomId详情
        /// </summary>
        /// <returns></returns>
        public List<object> GetBomIdDetailList(string bomId)
        {
            // An empty list is returned both when the id has no lines and when the query fails, so
            // callers cannot tell the two apart.
            List<object> result = new List<object>();
            try
            {
                result = _cfgBomIdRepository.GetBomIdDetailList(bomId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// 新增bomId详情
        /// </summary>
        /// <returns></returns>
        public string AddBomIdDetail(AddBomIdDetailModel model)
        {
            string result = "";
            AddBomIdDetailModelValidator validator = new AddBomIdDetailModelValidator();
            var validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            try
            {
                // A material line is identified by the triple of BOM id, BOM part number and
                // primary part; the same triple cannot be added twice.
                var ifHave = _cfgBomIdRepository.GetBomIdList(model.BomId, model.BomPartNbr, model.PrimaryPart);
                if (ifHave.Any())
                {
                    return WebMes_L8.Domain.Lang.KH2(130368, "已存在，无法新增");
                }
                // Glue type and supplier are not written on this path; only ImportBomIdDetail sets
                // gluetype and supplier.
                config_bom_id bomIdSave = new config_bom_id()
                {
                    bom_id = model.BomId,
                    bom_part_nbr = model.BomPartNbr,
                    is_primary = Convert.ToByte(model.IsPrimary),
                    primary_part = model.PrimaryPart,
                    serial_requirement = model.SerialRequirement,
                    uom = model.Uom,
                    part_type = model.PartType,
                    part_type_desc = model.PartTypeDesc,
                    lost_ratio = model.LostRatio,
                };
                var line = _cfgBomIdRepository.InsertBomIdDetail(bomIdSave);
                if (line <= 0)
                {
                    return WebMes_L8.Domain.Lang.KH2(132362, "新增失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = WebMes_L8.Domain.Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// 导入添加材料
        /// </summary>
        /// <returns></returns>
        public string ImportBomIdDetail(ImportBomIdDetailModel model)
        {
            // Imports rows one by one; each row is validated, checked and inserted in its own
            // transaction, and failures are collected rather than stopping the import.
            List<AddBomIdDetailModel> addBomIdDetailModels = model.BomIdDetail.ToList();
            if (!addBomIdDetailModels.Any())
            {
                return WebMes_L8.Domain.Lang.KH2(132392, "暂无数据");
            }
            List<string> response = new List<string>();
            foreach (var param in addBomIdDetailModels)
            {
                try
                {
                    // The transaction is opened before validation, so every early exit below must
                    // roll it back before continuing to the next row.
                    _unitOfWork.BeginTran();
                    AddBomIdDetailModelValidator validator = new AddBomIdDetailModelValidator();
                    var validationResult = validator.Validate(param);
                    if (!validationResult.IsValid)
                    {
                        // Validation messages are prefixed with the row's BomId so the user can
                        // tell which row failed.
                        response.Add("【BomId：" + param.BomId + "】" + validationResult.Errors[0].ErrorMessage);
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    // Rejects a row whose key triple already exists, the same rule AddBomIdDetail
                    // applies.
                    var ifHave = _cfgBomIdRepository.GetBomIdList(param.BomId, param.BomPartNbr, param.PrimaryPart);
                    if (ifHave.Any())
                    {
                        response.Add(WebMes_L8.Domain.Lang.KH2(130519, "【Bomld：【{0}】】已存在，无法新增", param.BomId));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    // The supplier code must match at least one record returned by CheckSupplier;
                    // the result is cast to List<object>, and an empty list means the code is
                    // unknown.
                    var supplierList = (List<object>)_cfgBomIdRepository.CheckSupplier(param.Supplier);
                    if (!supplierList.Any())
                    {
                        response.Add(WebMes_L8.Domain.Lang.KH2(130523, "【SupplierCode：【{0}】】供应商代码不存在，无法新增，请在备料模块-原材料供应商配置中维护", param.Supplier));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    // Both the BOM part number and the primary part must exist in master part
                    // data; if either lookup is empty the row is rejected with one shared message.
                    var bomPartList = _masterPartRepository.GetDataList(param.BomPartNbr);
                    var primaryPartList = _masterPartRepository.GetDataList(param.PrimaryPart);
                    if (!bomPartList.Any() || !primaryPartList.Any())
                    {
                        response.Add(WebMes_L8.Domain.Lang.KH2(130521, "【BomId：{0}】材料不存在", param.BomId));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    config_bom_id bomIdSave = new config_bom_id()
                    {
                        bom_id = param.BomId,
                        bom_part_nbr = param.BomPartNbr,
                        is_primary = Convert.ToByte(param.IsPrimary),
                        primary_part = param.PrimaryPart,
                        serial_requirement = param.SerialRequirement,
                        uom = param.Uom,
                        part_type = param.PartType,
                        part_type_desc = param.PartTypeDesc,
                        lost_ratio = param.LostRatio,
                        gluetype = param.GlueType,
                        supplier = param.Supplier
                    };
                    var line = _cfgBomIdRepository.InsertBomIdDetail(bomIdSave);
                    if (line <= 0)
                    {
                        response.Add(WebMes_L8.Domain.Lang.KH2(130605, "新增失败", param.BomId));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    else
                    {
                        // The commit happens only after a positive row count, so a row is
                        // persisted only when every check above has passed.
                        _unitOfWork.CommitTran();

                    }
                }
                catch (Exception ex)
                {
                    // The whole row is serialized into the log entry so the failing import data
                    // can be found from the log.
                    _logger.LogError(ex, "【" + Newtonsoft.Json.JsonConvert.SerializeObject(param) + "】" + ex.Message + "--" + ex.StackTrace);
                    response.Add(WebMes_L8.Domain.Lang.KH2(130666, "执行异常", param.BomId));
                    _unitOfWork.RollBackTran();
                }
            }
            // For example, with three rows where the second has an unknown supplier and the third
            // throws, the result is the supplier message and the exception message joined by a
            // comma; if all rows succeed it is an empty string.
            return string.Join(",", response);
        }

        /// <summary>
        /// 删除bomId详情
        /// </summary>
        /// <returns></returns>
        public string DeleteBomIdDetail(DeleteBomIdDetailModel model)
        {
            // Every item is deleted under the single BomId from the request, keyed by that id plus
            // the item's BOM part and primary part.
            List<DeleteBomIdDetail> deleteBomIdDetails = model.Detail.ToList();
            if (!deleteBomIdDetails.Any())
            {
                return WebMes_L8.Domain.Lang.KH2(132393, "至少选择一个材料");
            }
            List<string> response = new List<string>();
            foreach (var item in deleteBomIdDetails)
            {
                try
                {
                    _unitOfWork.BeginTran();
                    // The line must exist before it can be deleted; a missing triple is reported
                    // and skipped.
                    var ifHave = _cfgBomIdRepository.GetBomIdList(model.BomId, item.BomPartNbr, item.PrimaryPart);
                    if (!ifHave.Any())
                    {
                        response.Add(WebMes_L8.Domain.Lang.KH2(20770, "【{0}】--【{1}】--【{2}】不存在，无法新增", model.BomId, item.BomPartNbr, item.PrimaryPart));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    // A line referenced by any configured BOM through _cfgBomRepository is
                    // refused, so lines in use are never removed.
                    var bomByBomId = _cfgBomRepository.GetBomByBomId(model.BomId, item.BomPartNbr, item.PrimaryPart);
                    if (bomByBomId.Any())
                    {
                        response.Add(WebMes_L8.Domain.Lang.KH2(130522, "【Bomld：【{0}】】已使用，无法删除", model.BomId));
                        _unitOfWork.RollBackTran();
                        continue;

                    }
                    var result = _cfgBomIdRepository.DeleteBomIdDetail(model.BomId, item.BomPartNbr, item.PrimaryPart);
                    if (!result)
                    {
                        response.Add(WebMes_L8.Domain.Lang.KH2(130515, "【bomld：【{0}】】删除失败", model.BomId));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    else
                    {
                        // The commit happens only after the repository reports a successful
                        // delete; a false result rolls the transaction back instead.
                        _unitOfWork.CommitTran();
                    }
                }
                catch (Exception ex)
                {
                    // The log entry carries the full key triple so the failing line can be
                    // identified.
                    _logger.LogError(ex, "【" + model.BomId + "--" + item.BomPartNbr + "--" + item.PrimaryPart + "】" + ex.Message + "--" + ex.StackTrace);
                    _unitOfWork.RollBackTran();
                    response.Add(WebMes_L8.Domain.Lang.KH2(130666, "执行异常", model.BomId));
                }
            }
            return string.Join(",", response);
        }

        /// <summary>
        /// Returns the supplier records from the BOM id repository; like the other read methods it
        /// logs failures and returns an empty list.
        /// </summary>
        public List<object> GetSupplierList() 
        {
            List<object> result = new List<object>();
            try
            {
                result = _cfgBomIdRepository.GetSupplierList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }
    }
}

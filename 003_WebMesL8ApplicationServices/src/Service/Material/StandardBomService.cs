using FluentValidation;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Material
{
    public class StandardBomService : IStandardBomService
    {
        private readonly ILogger<StandardBomService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IMasterPartRepository _masterPartRepository;
        private readonly ICfgBomIdRepository _cfgBomIdRepository;
        private readonly ICfgBomRepository _cfgBomRepository;

        public StandardBomService(ILogger<StandardBomService> logger, IUnitOfWork unitOfWork, IMasterPartRepository masterPartRepository, ICfgBomIdRepository cfgBomIdRepository, ICfgBomRepository cfgBomRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _masterPartRepository = masterPartRepository;
            _cfgBomIdRepository = cfgBomIdRepository;
            _cfgBomRepository = cfgBomRepository;
        }

        /// <summary>
        /// Returns only active BOMID parts (active_flag == 1). On an exception the error is logged
        /// and an empty list is returned, so callers cannot tell a failure from no data.
        /// </summary>
        public List<master_part> GetBomIdList()
        {
            List<master_part> list = new List<master_part>();
            try
            {
                list = _masterPartRepository.GetPartList("BOMID");
                list = list.FindAll(x => x.active_flag == 1);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return list;
        }

        /// <summary>
        /// Returns an empty string on success, otherwise a single message. Only the first
        /// validation error is reported.
        /// </summary>
        public string AddBomId(AddBomIdModel model)
        {
            string result = "";
            var validationResult = new AddBomIdModelValidator().Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            try
            {

                // The duplicate check runs against every BOMID part, whatever its active_flag, so
                // an inactive id with the same number also blocks the insert.
                master_part masterPartModel = _masterPartRepository.GetPartList("BOMID").Find(x => x.bom_part_nbr == model.BomPartNbr);
                if (masterPartModel != null)
                {
                    return Lang.KH2(131515, "bom已存在，无法新增");
                }

                masterPartModel = new master_part()
                {
                    bom_part_nbr = model.BomPartNbr,
                    part_type = "BOMID",
                    descriptions = model.Description,
                    active_flag = 1,
                    CreateTime = DateTime.Now,
                };
                // The insert result is treated as a row count, and zero or less means it failed.
                if (_masterPartRepository.Insert(masterPartModel) <= 0)
                {
                    return Lang.KH2(131507, "新增失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// Processes each id on its own, so one failure does not stop the rest. The result is empty
        /// on full success, otherwise the messages joined by commas. There is no transaction here,
        /// and ids deleted before a later failure stay deleted.
        /// </summary>
        public string DeleteBomId(DeleteBomIdModel model)
        {
            // If BomPartNbr is null, ToList throws here, before any try block.
            List<string> bomPartNbrs = model.BomPartNbr.ToList();
            if (!bomPartNbrs.Any())
            {
                return Lang.KH2(131516,"请至少选择一个bomId");
            }
            List<string> errorList = new List<string>();
            foreach (var bomId in bomPartNbrs)
            {
                try
                {

                    // The BOMID part list is reloaded for every id, so an earlier delete in this
                    // loop is reflected in the next lookup.
                    master_part masterPartModel = _masterPartRepository.GetPartList("BOMID").Find(x => x.bom_part_nbr == bomId);
                    if (masterPartModel == null)
                    {
                        errorList.Add(Lang.KH2(130366, "【{0}】bom不存在，无法删除", bomId));
                        continue;
                    }
                    // An id that already has detail lines in config_bom_id counts as in use and
                    // must not be deleted.
                    List<config_bom_id> bomIdModels = _cfgBomIdRepository.GetBomIdList(bomId);
                    if (bomIdModels.Any())
                    {
                        errorList.Add(Lang.KH2(130367, "【{0}】已被使用，无法删除", bomId));
                        continue;
                    }

                    if (!_masterPartRepository.DeleteBOMIDData(bomId))
                    {
                        errorList.Add(Lang.KH2(131747, "删除失败", bomId));
                        continue;
                    }

                    //删除成功
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    errorList.Add(Lang.KH2(130666, "执行异常", bomId));
                    continue;
                }
            }
            return string.Join(",", errorList);
        }

        /// <summary>
        /// Like the other list methods, an exception is logged and an empty list is returned.
        /// </summary>
        public List<object> GetBomIdDetailList(string bomId)
        {
            List<object> list = new List<object>();
            try
            {
                list = _cfgBomIdRepository.GetBomIdDetailList(bomId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return list;
        }

        /// <summary>
        /// A row is a duplicate when BomId, BomPartNbr and PrimaryPart all match. This is the same
        /// key used when importing and deleting lines.
        /// </summary>
        public string AddBomIdDetail(AddBomIdDetailModel model)
        {
            string result = "";
            var validationResult = new AddBomIdDetailModelValidator().Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }
            try
            {
                List<config_bom_id> bomIdModels = _cfgBomIdRepository.GetBomIdList(model.BomId, model.BomPartNbr, model.PrimaryPart);
                if (bomIdModels.Any())
                {
                    return Lang.KH2(130368,"已存在，无法新增");
                }
                // IsPrimary is cast to byte, so a value outside 0 to 255 is truncated unless the
                // validator rules it out.
                config_bom_id configBomIdModel = new config_bom_id()
                {
                    bom_id = model.BomId,
                    bom_part_nbr = model.BomPartNbr,
                    is_primary = (byte)model.IsPrimary,
                    primary_part = model.PrimaryPart,
                    serial_requirement = model.SerialRequirement,
                    uom = model.Uom,
                    part_type = model.PartType,
                    part_type_desc = model.PartTypeDesc,
                    lost_ratio = model.LostRatio,
                };
                if (_cfgBomIdRepository.InsertBomIdDetail(configBomIdModel) <= 0)
                {
                    return Lang.KH2(132362, "新增失败");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.KH2(130666, "执行异常");
            }
            return result;
        }

        /// <summary>
        /// Imports lines one by one and collects a message for each line that fails. It returns an
        /// empty string when every line was inserted, or the messages joined by commas otherwise.
        /// An empty input returns the no-data message instead.
        /// </summary>
        public string ImportBomIdDetail(ImportBomIdDetailModel model)
        {
            List<AddBomIdDetailModel> addBomIdDetailModels = model.BomIdDetail.ToList();
            if (!addBomIdDetailModels.Any())
            {
                return Lang.KH2(132392,"暂无数据");
            }
            List<string> errorList = new List<string>();
            foreach (AddBomIdDetailModel item in addBomIdDetailModels)
            {
                try
                {
                    // Each imported line gets its own transaction, so one bad line rolls back only
                    // itself and lines committed earlier stay committed. Every early exit below
                    // must call RollBackTran before continue, or the transaction would stay open
                    // into the next iteration.
                    _unitOfWork.BeginTran();
                    var validationResult = new AddBomIdDetailModelValidator().Validate(item);
                    if (!validationResult.IsValid)
                    {
                        errorList.Add("【BomId：" + item.BomId + "】" + validationResult.Errors[0].ErrorMessage);
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    List<config_bom_id> bomIdModels = _cfgBomIdRepository.GetBomIdList(item.BomId, item.BomPartNbr, item.PrimaryPart);
                    if (bomIdModels.Any())
                    {
                        errorList.Add(Lang.KH2(130519, "【Bomld：【{0}】】已存在，无法新增", item.BomId));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    //供应商
                    List<object> supplierList = _cfgBomIdRepository.CheckSupplier(item.Supplier);
                    if (!supplierList.Any())
                    {
                        errorList.Add(Lang.KH2(130523, "【SupplierCode：【{0}】】供应商代码不存在，无法新增，请在备料模块-原材料供应商配置中维护", item.Supplier));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    List<master_part> bomMaterial = _masterPartRepository.GetDataList(item.BomPartNbr);
                    List<master_part> primaryMaterial = _masterPartRepository.GetDataList(item.PrimaryPart);
                    // Both the bom part number and the primary part must exist as materials. A
                    // single message covers either one missing, so it does not say which.
                    if (!bomMaterial.Any() || !primaryMaterial.Any())
                    {
                        errorList.Add(Lang.KH2(130521, "【BomId：{0}】材料不存在", item.BomId));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    // Unlike AddBomIdDetail, the import also stores the glue type and supplier.
                    config_bom_id bomIdModel = new config_bom_id()
                    {
                        bom_id = item.BomId,
                        bom_part_nbr = item.BomPartNbr,
                        is_primary = (byte)item.IsPrimary,
                        primary_part = item.PrimaryPart,
                        serial_requirement = item.SerialRequirement,
                        uom = item.Uom,
                        part_type = item.PartType,
                        part_type_desc = item.PartTypeDesc,
                        lost_ratio = item.LostRatio,
                        gluetype = item.GlueType,
                        supplier = item.Supplier,
                    };
                    if (_cfgBomIdRepository.InsertBomIdDetail(bomIdModel) <= 0)
                    {
                        errorList.Add(Lang.KH2(130605, "新增失败", item.BomId));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {
                    // The whole item is serialized into the log so the failing row can be
                    // identified.
                    _logger.LogError(ex, "【" + JsonConvert.SerializeObject(item) + "】" + ex.Message + "--" + ex.StackTrace);
                    errorList.Add(Lang.KH2(130666, "执行异常", item.BomId));
                    _unitOfWork.RollBackTran();
                }

            }
            return string.Join(",", errorList);
        }

        /// <summary>
        /// The BomId comes from the model and is shared by every detail row, while each row
        /// supplies its own part pair. A row is deleted only if it exists and no config_bom row
        /// references the same triple. Each row runs in its own transaction, and failures are
        /// collected the same way as in the import.
        /// </summary>
        public string DeleteBomIdDetail(DeleteBomIdDetailModel model)
        {
            List<DeleteBomIdDetail> details = model.Detail.ToList();
            if (!details.Any())
            {
                return Lang.KH2(132393,"至少选择一个材料");
            }
            List<string> errorList = new List<string>();
            foreach (DeleteBomIdDetail item in details)
            {
                try
                {
                    _unitOfWork.BeginTran();
                    List<config_bom_id> bomIdModels = _cfgBomIdRepository.GetBomIdList(model.BomId, item.BomPartNbr, item.PrimaryPart);
                    if (!bomIdModels.Any())
                    {
                        errorList.Add(Lang.KH2(20770, "【{0}】--【{1}】--【{2}】不存在，无法新增", model.BomId, item.BomPartNbr, item.PrimaryPart));
                        _unitOfWork.RollBackTran();
                        continue;
                    }

                    // A line already referenced in config_bom is treated as in use and is kept.
                    List<config_bom> bomRawModels = _cfgBomRepository.GetBomByBomId(model.BomId, item.BomPartNbr, item.PrimaryPart);
                    if (bomRawModels.Any())
                    {
                        errorList.Add(Lang.KH2(130522, "【Bomld：【{0}】】已使用，无法删除", model.BomId));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    if (!_cfgBomIdRepository.DeleteBomIdDetail(model.BomId, item.BomPartNbr, item.PrimaryPart))
                    {
                        errorList.Add(Lang.KH2(130515, "【bomld：【{0}】】删除失败", model.BomId));
                        _unitOfWork.RollBackTran();
                        continue;
                    }
                    _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "【" + model.BomId + "--" + item.BomPartNbr + "--" + item.PrimaryPart + "】" + ex.Message + "--" + ex.StackTrace);
                    _unitOfWork.RollBackTran();
                    errorList.Add(Lang.KH2(130666, "执行异常", model.BomId));
                }
            }
            return string.Join(",", errorList);
        }

        /// <summary>
        /// 获取供应商
        /// </summary>
        /// <returns></returns>
        public List<object> GetSupplierList()
        {
            List<object> list = new List<object>();
            try
            {
                list = _cfgBomIdRepository.GetSupplierList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex,ex.Message + "--" + ex.StackTrace);
            }
            return list;
        }

    }
}

/*
 * Writes a material binding log row for a work order, but only for tracked part types and only
 * when the part's description differs from the last one logged for that part type.
 * HandleMaterialBindLog looks up the lot and fills the row with the time, the workstation's line
 * and area, and the shift. It then calls CheckPartChange, which builds a pipe-separated
 * description from the supplier and attribute codes in dicPartTypes. CheckPartChange also sorts
 * the binding into first binding, change, or skip. Errors are logged and never thrown.
 * HandleMaterialBindLogTask starts the same flow without waiting for it.
 */
using Apewer;
using Apewer.Source;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Material
{
    public class MaterialBindLogService : IMaterialBindLogService
    {

        ILogger<MaterialBindLogService> _logger;
        private readonly IUnitOfWork _unitOfWork;
        IOptionService _optionService;
        ICreateWorkOrderService _createWorkOrderService;
        ICfgProductRepository _cfgProductRepository;
        IPackMaterialLotRepository _packMaterialLotRepository;
        IMaterialBindingLogRepository _materialBindingLogRepository;
        IDfPartAttrRepository _dfPartAttrRepository;

        /// <summary>
        /// Gate for logging: a lot whose part_type is not listed here is ignored. Every entry also
        /// has a key in dicPartTypes, which CheckPartChange indexes directly.
        /// </summary>
        private static readonly List<string> PartTypes = new List<string>() { "GLASS", "EVA2", "CELL", "EVA", "BKSHEET", "GLASS2", "SFRAME", "LFRAME", "JBOX", "HUILIU", "HULIAN", "Solder", "ABGLUE", "GLUE" };

        /// <summary>
        /// For each part type, the ordered fields of PartDetail. "supplier" takes the lot's
        /// supplier, and any other entry is an attr_code looked up among the lot's child
        /// attributes.
        /// </summary>
        private static readonly Dictionary<string, List<string>> dicPartTypes = new Dictionary<string, List<string>>()
        {
            { "GLASS", new List<string>() { "supplier", "S-BL02" } },
            { "EVA2", new List<string>() { "S-EV02" } },
            { "CELL", new List<string>() { "supplier" } },
            { "EVA", new List<string>() { "S-EVA02", "S-EVA05" } },
            { "BKSHEET", new List<string>() { "S-BB02", "S-BB04" } },
            { "GLASS2", new List<string>() { "S-BBL02", "S-BBL04" } },
            { "SFRAME", new List<string>() { "supplier", "S-DX02" } },
            { "LFRAME", new List<string>() { "supplier", "S-CX02" } },
            { "JBOX", new List<string>() { "supplier", "S-JX02", "S-JX04" } },
            { "HUILIU", new List<string>() { "supplier", "S-HL02" } },
            { "HULIAN", new List<string>() { "supplier", "S-HD02" } },
            { "Solder", new List<string>() { "supplier", "S-ZH03" } },
            { "ABGLUE", new List<string>() { "supplier", "S-SZ03" } },
            { "GLUE", new List<string>() { "supplier", "S-DZ03" } }
        };

        public MaterialBindLogService(ILogger<MaterialBindLogService> logger, IUnitOfWork unitOfWork, IOptionService optionService,
            ICreateWorkOrderService createWorkOrderService, ICfgProductRepository cfgProductRepository, IPackMaterialLotRepository packMaterialLotRepository,
            IMaterialBindingLogRepository materialBindingLogRepository, IDfPartAttrRepository dfPartAttrRepository)
        {
            _logger = logger;
            _unitOfWork = unitOfWork;
            _optionService = optionService;
            _createWorkOrderService = createWorkOrderService;
            _cfgProductRepository = cfgProductRepository;
            _packMaterialLotRepository = packMaterialLotRepository;
            _materialBindingLogRepository = materialBindingLogRepository;
            _dfPartAttrRepository = dfPartAttrRepository;
        }

        /// <summary>
        /// 记录物料绑定Log
        /// </summary>
        public void HandleMaterialBindLog(MaterialBindLogModel model)
        {
            try
            {
                // Only the first lot returned is used. If none is found, lotInfo is null,
                // Contains(null) is false, and the method returns without logging.
                var lotInfo = _packMaterialLotRepository.GetMaterial(model.WorkOrder, new List<string>() { model.LotNbr }).FirstOrDefault();

                #region 是否需要记录
                if (PartTypes.Contains(lotInfo?.part_type) == false)
                {
                    return;
                }

                #endregion

                MaterialBindingLog materialBindingLog = new MaterialBindingLog();
                // One captured instant keeps LogDate, LogTime and LogStamp consistent with each
                // other.
                DateTime now = DateTime.Now;
                materialBindingLog.LogDate = now.ToString("yyyy-MM-dd");
                materialBindingLog.LogTime = now.ToString("HH:mm:ss");
                materialBindingLog.LogStamp = now.Stamp();
                materialBindingLog.LotNbr = model.LotNbr;
                materialBindingLog.PartType = lotInfo?.part_type;
                materialBindingLog.ProcessCode = model.ProcessCode;
                // If this lookup returns null, the next line throws, and the catch below means no
                // row is inserted.
                var workStationInfo = _optionService.GetWorkStationById(model.WksId);
                materialBindingLog.Line = workStationInfo.line_id;
                materialBindingLog.AreaCode = workStationInfo.area_code;
                materialBindingLog.ShiftType = model.ShiftType;
                materialBindingLog.WorkOrder = model.WorkOrder;

                materialBindingLog.PartDetail = CheckPartChange(lotInfo, materialBindingLog.WorkOrder, out int changeType);

                materialBindingLog.ChangeType = changeType;

                materialBindingLog.Flag = 1;
                // -1 covers two cases: the lot has no child attributes, or its description equals
                // the newest logged one. Either way nothing is inserted.
                if (changeType == -1)
                {
                    return;
                }

                _materialBindingLogRepository.Insert(materialBindingLog);
            }
            catch (Exception e)
            {
                // The serialized model is logged with the error so the failed binding can be
                // identified.
                _logger.LogError($"{Json.SerializeObject(model)}:{e.Message}+{e.StackTrace}");
            }
        }

        /// <summary>
        /// 判断Part是否更换
        /// </summary>
        /// <param name="changeType">0,未更换；1，更换；-1，未更换且相同数据已经记录</param>
        public string CheckPartChange(dynamic lotInfo, string workOrder, out int changeType)
        {
            changeType = 0;
            string partType = lotInfo?.part_type;
            string partDesc = string.Empty;
            MaterialBindingLog materialBindingLog = new MaterialBindingLog();

            // All logs for the work order are loaded, and only the newest one per part type is
            // compared below.
            var partLogList = _materialBindingLogRepository.QueryByWorkOrder(workOrder).ToList();

            // BKSHEET and GLASS2 share one history. Binding either one after the other counts as a
            // change and is compared against the newest record of the two.
            if ("BKSHEET".Equals(partType) || "GLASS2".Equals(partType))
            {
                changeType = partLogList.Exists(a => a.PartType == "BKSHEET" || a.PartType == "GLASS2") ? 1 : 0;
                if (changeType == 1)
                {
                    materialBindingLog = partLogList.Where(a => a.PartType == "BKSHEET" || a.PartType == "GLASS2").OrderByDescending(a => a.Created).FirstOrDefault();
                }
            }
            else
            {
                // 1 means an earlier log exists for this part type in this work order. 0 means
                // this is the first binding.
                changeType = partLogList.Exists(a => a.PartType == partType) ? 1 : 0;
                if (changeType == 1)
                {
                    materialBindingLog = partLogList.Where(a => a.PartType == partType).OrderByDescending(a => a.Created).FirstOrDefault();
                }
            }

            int total = 0;
            // PartNbr is fixed at "0". The repository fills total, which is not used here.
            var attrs = _dfPartAttrRepository.GetChildAttr(new GetChildAttrModel
            {
                PartType = lotInfo?.part_type,
                PartNbr = "0",
                LotNbr = lotInfo?.lot_nbr,
                OrigBatchNbr = lotInfo?.orig_batch_nbr
            }, ref total);
            // Without attributes, no description can be built, so the caller skips logging.
            if (attrs.Count == 0)
            {
                changeType = -1;
                return "";
            }
            // Example: GLASS with supplier "A" and S-BL02 value "3.2" builds "A|3.2|", and the
            // trailing pipe is then removed to give "A|3.2". The key lookup succeeds for lots that
            // passed HandleMaterialBindLog's PartTypes check.
            dicPartTypes[partType].ForEach(a =>
            {
                if ("supplier".Equals(a))
                {
                    partDesc += string.Format("{0}|", lotInfo?.supplier);
                }
                else
                {
                    // A missing attribute leaves an empty field, so the field positions stay
                    // fixed. For example, EVA with only S-EVA05 present gives "|x".
                    var attr = attrs.FirstOrDefault(t => t.attr_code == a);
                    partDesc += string.Format("{0}|", attr?.attr_value);
                }
            });
            //去掉最后一个字符
            partDesc = partDesc.Remove(partDesc.LastIndexOf('|'), 1);
            // A first binding is always logged with its description.
            if (changeType == 0)
            {
                return partDesc;
            }
            else
            {
                //此处可能存在多次解绑绑定相同数据重复记录的情况，数据记录已存在就不记录
                if (changeType == 1 && materialBindingLog.PartDetail.Equals(partDesc))
                {
                    // The comparison is an exact string match. If any field differs, changeType
                    // stays 1 and a new row is written.
                    changeType = -1;
                    return "";
                }
                else
                {
                    return partDesc;
                }
            }

        }

        /// <summary>
        /// 记录物料绑定Log异步
        /// </summary>
        public void HandleMaterialBindLogTask(MaterialBindLogModel model)
        {
            // Returns without waiting for the work to finish. Failures inside are handled by
            // HandleMaterialBindLog's own catch.
            RuntimeUtility.InBackground(() =>
            {
                HandleMaterialBindLog(model);
            }, false);
        }
    }
}

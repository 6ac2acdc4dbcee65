/*
 * Exposes the contract-packing pallet maintenance endpoints. Each action calls
 * IContractPackService and turns its result into the base controller's Success or Failure. Module
 * replacement is the longest path. It checks both serials and may refresh the replacement's test
 * data. It then requires the replacement's packing rule to resolve to the source's pallet, and
 * swaps the pallet fields between BeginTran and CommitTran, with RollBackTran on every failure.
 * The print-data actions treat the service's print string as usable only when it contains "OK-",
 * and reshape it according to Config.Profile.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using AutoMapper;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Core.Models;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Domain.ViewModel;
using Newtonsoft.Json;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Application.Services.IService.Pack;
using WebMes_L8.Application.Services.Service;
using WebMes_L8.Application.Services.IService.IFeature;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Controllers
{
    [ApiController]
    public class ContractPackController : BaseController
    {
        /// <summary>
        /// _contractPackService backs every action. _packService and _unitOfWork are used only by
        /// PalletSerialReplace, for the data refresh and the transaction.
        /// </summary>
        private ILogger<ContractPackController> _logger;
        private IPackService _packService;
        private IContractPackService _contractPackService;
        private readonly INormalPackService _normalPackService;
        private readonly IUnitOfWork _unitOfWork;
        private readonly IWoAttributeDataRepository _woAttributeDataRepository;
        private readonly INameplatePowerGradeConfigRepository _nameplatePowerGradeConfigRepository;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        public ContractPackController(ILogger<ContractPackController> logger,
            IPackService packService,
            IUnitOfWork unitOfWork,
            IContractPackService contractPackService,
            IWoAttributeDataRepository woAttributeDataRepository,
            INameplatePowerGradeConfigRepository nameplatePowerGradeConfigRepository,
            IAssemblyStatusRepository assemblyStatusRepository)
        {
            _logger = logger;
            _packService = packService;
            _unitOfWork = unitOfWork;
            _contractPackService = contractPackService;
            _woAttributeDataRepository = woAttributeDataRepository;
            _nameplatePowerGradeConfigRepository = nameplatePowerGradeConfigRepository;
            _assemblyStatusRepository = assemblyStatusRepository;
        }

        [HttpPost]
        [Route("api/pallet/delete")]
        public IActionResult PalletDelete(string pallet_nbr)
        {
            // DeletePallet returns a bool, and only a successful delete is logged, with the user
            // name and local time.
            var username = UserName;
            var res = _contractPackService.DeletePallet(pallet_nbr);
            if (res)
            {
                _logger.LogInformation(username + "于" + DateTime.Now.ToString() + "成功删除托盘号" + pallet_nbr);
                return Success("托盘删除成功");
            }
            return Failure(Lang.KH2(130604, "删除失败"));
        }
        [HttpPost]
        [Route("api/pallet/close")]
        public IActionResult PalletClose(string pallet_nbr, string container_nbr)
        {
            // The container number is passed along with the pallet, and a false result is reported
            // as a sealing failure.
            var res = _contractPackService.ClosePallet(pallet_nbr, container_nbr);
            if (res)
            {
                return Success("托盘强制封箱成功");
            }
            return Failure(Lang.KH2(40205, "封箱失败"));
        }
        [HttpPost]
        [Route("api/palletinfo/get")]
        public IActionResult PalletClose(string pallet_nbr)
        {
            // No existence check is made here, so whatever GetPalletInfo returns is sent back as a
            // success.
            var res = _contractPackService.GetPalletInfo(pallet_nbr);
            return Success(res);
        }

        [HttpPost]
        [Route("api/palletinfo/remove")]
        public IActionResult PalletSerialRemove(string serial_nbr)
        {
            var username = UserName;
            String errMsg = string.Empty;
            // RemoveSerial reports problems through errMsg rather than its return value. Failure
            // is therefore decided by errMsg being non-empty, and res is returned only when errMsg
            // stays empty.
            var res = _contractPackService.RemoveSerial(serial_nbr, ref errMsg);
            _logger.LogInformation(username + "于" + DateTime.Now.ToString() + "成功移除组件" + serial_nbr);
            if (!string.IsNullOrEmpty(errMsg))
            {
                return Failure(errMsg);
            }
            return Success(res);
        }
        [HttpPost]
        [Route("api/palletinfo/replace")]
        public IActionResult PalletSerialReplace(PalletSerialReplace mode)
        {
            var username = UserName;
            // The replacement serial (DestSerial) must exist and must not already sit on a pallet.
            // Otherwise the request ends before any write.
            var DestSerial = _contractPackService.SerialCheck(mode.DestSerial);
            if (DestSerial == null)
            {
                return Failure(Lang.KH2(130724, "未获取到组件", mode.DestSerial));
            }
            if (DestSerial != null && !string.IsNullOrEmpty(DestSerial.pallet_nbr))
            {
                return Failure(Lang.KH2(130723, "替换序列号已包装!! 包装托盘:【{0}】", DestSerial.pallet_nbr));
            }
            // The source serial must be on a pallet, and that pallet is the one the replacement's
            // rule has to resolve to further down.
            var SourceSerial = _contractPackService.SerialCheck(mode.SourceSerial);
            if (SourceSerial == null || SourceSerial.pallet_nbr == null)
            {
                return Failure(Lang.KH2(130718, "原序列号未包装!!"));
            }
            var palletSource = SourceSerial.pallet_nbr;
            //检测主序列号是否可包装 更新索引
            var checkRes = _contractPackService.CheckSerialInfo(mode.DestSerial, mode.v_wks);
            // CheckSerialInfo runs before the transaction opens, so an ErrorMsg here returns
            // without any writes.
            if (checkRes.ErrorMsg != null)
            {
                return Failure(checkRes.ErrorMsg);
            }
            //预包装完成更新索引
            var isneedupdata = "Y";
            try
            {
                // Every early return inside the try rolls back before returning, and the catch
                // rolls back on any exception, so CommitTran is reached only when every step
                // succeeded.
                _unitOfWork.BeginTran();
                // When the replacement needs a refresh, its pack info (pack type 1) and basis lot
                // are rewritten first. isneedupdata then turns from "Y" to "N" and reaches
                // CheckPackRule as isNeedCheckDataAssembly.
                if (checkRes.IsNeedUpdataSerialInfo == "Y")
                {
                    // Both updates report failure as a non-empty string, and the first failure
                    // stops the replacement.
                    var bs = _packService.UpdateAssemblyPackInfo(mode.DestSerial, 1);
                    if (!string.IsNullOrEmpty(bs))
                    {
                        _unitOfWork.RollBackTran();
                        return Failure(bs);
                    }
                    var bs1 = _packService.UpdateAssemblyBasisLot(mode.DestSerial);
                    if (!string.IsNullOrEmpty(bs1))
                    {
                        _unitOfWork.RollBackTran();
                        return Failure(bs1);
                    }
                    isneedupdata = "N";
                }
                var packinfo = _contractPackService.CheckPackRule(mode.DestSerial, mode.v_wks, isNeedCheckDataAssembly: isneedupdata);
                if (!string.IsNullOrEmpty(packinfo.ErrorMsg))
                {
                    _unitOfWork.RollBackTran();
                    return Failure(packinfo.ErrorMsg);
                }
                var assemblyObj = packinfo.data;
                if (assemblyObj == null)
                {
                    _unitOfWork.RollBackTran();
                    return Failure(Lang.KH2(130720, "序列号信息缺失"));
                }
                // An empty rule string skips IsNeedCreatePlate and leaves crePalletnbr empty,
                // which is rejected just below.
                var rules = assemblyObj.packrule_string;
                var crePalletnbr = string.Empty;
                if (!string.IsNullOrEmpty(rules))
                {
                    // The lookup uses the replacement's rule, the workstation and the serial's
                    // workorder. The pallet number it returns must match the source's pallet.
                    crePalletnbr = _contractPackService.IsNeedCreatePlate(rules, mode.v_wks, assemblyObj.workorder, mode.DestSerial);
                }
                if (string.IsNullOrEmpty(crePalletnbr))
                {
                    _unitOfWork.RollBackTran();
                    return Failure("原序列号托盘号不可用!!可能该序列号的托盘不是这个机台的托盘");
                }
                // Example: source on pallet P1. If the replacement's rule resolves to P2 the swap
                // is refused, even though both serials passed their own checks.
                if (crePalletnbr != palletSource)
                {
                    _unitOfWork.RollBackTran();
                    return Failure(Lang.KH2(130722, "替换序列号不符合原序列号包装规则"));
                }
                //移除原序列号
                DestSerial.pallet_nbr = SourceSerial.pallet_nbr;
                DestSerial.pack_seq = SourceSerial.pack_seq;
                DestSerial.packrule_string = SourceSerial.packrule_string;
                DestSerial.pack_date = DateTime.Now;
                // The replacement has taken the source's pallet, sequence and rule string with a
                // new pack date. The source then has all four fields cleared, so the pallet slot
                // moves from one serial to the other.
                var updataDestSerial = _contractPackService.SaveAssemblyStatus(DestSerial);
                SourceSerial.pallet_nbr = null;
                SourceSerial.pack_seq = null;
                SourceSerial.packrule_string = null;
                SourceSerial.pack_date = null;
                var updataSourceSerial = _contractPackService.SaveAssemblyStatus(SourceSerial);
                // Both saves are attempted before the check, and if either returns false the
                // rollback undoes the other.
                if (!updataDestSerial || !updataSourceSerial)
                {
                    _unitOfWork.RollBackTran();
                    return Failure(Lang.KH2(130727, "组件替换失败!!"));
                }
                // The request model is logged as JSON at debug level before the commit.
                _logger.LogDebug(username + "于" + DateTime.Now.ToString() + "成功组件替换：" + JsonConvert.SerializeObject(mode));
                _unitOfWork.CommitTran();
                return Success("组件替换成功");
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(ex, ex.Message);
                return Failure(ex);
            }
        }
        [HttpGet]
        [Route("api/palletinfo/getmarklabel")]
        public IActionResult GetMarkLabel(string serial_nbr)
        {
            // An empty list means no mark label template is configured for the serial's work
            // order.
            var res = _contractPackService.GetMarkeLabelByWorkOrder(serial_nbr);
            if (res.Count == 0)
            {
                return Failure(Lang.KH2(130719, "工单模板未配置！"));
            }
            return Success(res);
        }
        [HttpPost]
        [Route("api/palletInfo/getPrintData")]
        public IActionResult GetPrintData(string palletNbr)
        {
            // Label data and product data are both fetched up front. The label string counts as
            // ready only if it contains "OK-", and otherwise it is returned unchanged as the
            // failure message.
            var res = _contractPackService.GetPrintData(palletNbr);
            var printProduct = _contractPackService.GetPrintProductData(palletNbr);
            // Any profile other than telnorio gets leading fields and the product data placed
            // before the label data.
            if (Config.Profile != "telnorio")
            {
                if (res.Contains("OK-"))
                {
                    if (Config.Profile == "norvanix")
                    {
                        // The pallet record is read with an empty workstation argument, and its
                        // product_code and pallet_qty fill the batch field.
                        var pack_pallets = _contractPackService.GetPack_Pallets(palletNbr, "");
                        var part_no = pack_pallets.product_code;                                  // 料号
                        var lot_batch_no = palletNbr;                          // 批次号
                        var quantity = pack_pallets.pallet_qty.ToString();                        // 装箱数量
                        var batchPrintdata = "\"{\"\"part_no\"\":\"\"" + part_no + "\"\"," +
                            "\"\"lot_batch_no\"\":\"\"" + lot_batch_no + "\"\"," +
                            "\"\"wdr\"\":\"\"*\"\"," +
                            "\"\"quantity\"\":" + quantity + "}\"";
                        // For the norvanix profile the batch field is JSON written as a CSV-quoted
                        // field, with every inner quote doubled. For example, product_code P1,
                        // pallet X and pallet_qty 30 give
                        // "{""part_no"":""P1"",""lot_batch_no"":""X"",""wdr"":""*"",""quantity"":30}".
                        // Quantity is left unquoted so it reads as a JSON number.
                        res = "," + batchPrintdata + "," + printProduct + res.Replace(",,,", ",");
                    }
                    else
                    {
                        // Other profiles put two empty leading fields where norvanix puts its
                        // batch field. Every ",,," in the service data is collapsed to ",".
                        res = ",," + printProduct + res.Replace(",,,", ",");
                    }

                    // DravafenService is disposed after the check. When PalletRequired is true, a
                    // further block is prepended: AddPackPalletZY, two empty fields and the
                    // product data again. Example with product data PP, service data OK-a,,,b and
                    // a profile other than norvanix: ",,PPOK-a,b" becomes "Z,,PP,,PPOK-a,b" when
                    // AddPackPalletZY gives Z.
                    using (var dravafenService = new DravafenService())
                    {
                        if (dravafenService.PalletRequired(palletNbr))
                        {
                            res = _contractPackService.AddPackPalletZY(palletNbr) + ",," + printProduct + res;
                        }
                    }

                    // Every "OK-" is stripped, so the example above ends as ",,PPa,b", or
                    // "Z,,PP,,PPa,b" when the extra block was added.
                    return Success(res.Replace("OK-", ""));
                }
            }
            else
            {
                // The telnorio profile returns the service data as is, without the product data or
                // batch fields.
                if (res.Contains("OK-"))
                {
                    res = res.Replace("OK-", "");
                    return Success(res);
                }
            }
            // Without "OK-" the raw service string becomes the failure message, for every profile.
            return Failure(res);
        }
        /// <summary>
        /// 获取打印标签数据推荐研发使用这个 因为外箱不需要扣减载具数量
        /// </summary>
        /// <param name="palletNbr"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/palletInfo/getPrintDataRD")]
        public IActionResult GetPrintDataRD(string palletNbr, string remark)
        {
            try
            {
                // GetPrintDataZero also takes the remark. The pallet record is read once and
                // reused for the norvanix batch field and for the response.
                var res = _contractPackService.GetPrintDataZero(palletNbr, remark);
                var printProduct = _contractPackService.GetPrintProductData(palletNbr);
                pack_pallets palletinfo = _contractPackService.GetPack_Pallets(palletNbr, "");
                // printresponse carries printData, palletInfo and the changeModuleName flag back
                // to the caller.
                printresponse _Data = new printresponse();
                // The norvanix batch field and the pallet prefix are built the same way as in
                // GetPrintData. This variant adds the pallet record to the response.
                if (Config.Profile != "telnorio")
                {
                    if (res.Contains("OK-"))
                    {
                        if (Config.Profile == "norvanix")
                        {
                            var part_no = palletinfo.product_code;                                  // 料号
                            var lot_batch_no = palletNbr;                          // 批次号
                            var quantity = palletinfo.pallet_qty.ToString();                        // 装箱数量
                            var batchPrintdata = "\"{\"\"part_no\"\":\"\"" + part_no + "\"\"," +
                                "\"\"lot_batch_no\"\":\"\"" + lot_batch_no + "\"\"," +
                                "\"\"wdr\"\":\"\"*\"\"," +
                                "\"\"quantity\"\":" + quantity + "}\"";
                            res = "," + batchPrintdata + "," + printProduct + res.Replace(",,,", ",");
                        }
                        else
                        {
                            res = ",," + printProduct + res.Replace(",,,", ",");
                        }

                        using (var dravafenService = new DravafenService())
                        {
                            if (dravafenService.PalletRequired(palletNbr))
                            {
                                res = _contractPackService.AddPackPalletZY(palletNbr) + ",," + printProduct + res;
                                // Only the prironia profile flags the module-name change, and only
                                // for pallets that need the extra pallet data.
                                if (Config.Profile == "prironia")
                                {
                                    _Data.changeModuleName = true;
                                }
                            }
                        }
                        _Data.printData = res.Replace("OK-", "");
                        _Data.palletInfo = palletinfo;
                        return Success(_Data);
                    }
                }
                else
                {
                    // On the telnorio profile palletInfo is not set, and only the print data is
                    // returned.
                    if (res.Contains("OK-"))
                    {
                        _Data.printData = res.Replace("OK-", "");
                        return Success(_Data);
                    }
                }
                // As in GetPrintData, a string without "OK-" is returned as the failure message.
                return Failure(res);
            }
            catch (Exception ex)
            {
                // Unlike GetPrintData, any exception here is caught and logged with its stack
                // trace before a failure is returned.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Failure(ex);
            }
        }
    }
}

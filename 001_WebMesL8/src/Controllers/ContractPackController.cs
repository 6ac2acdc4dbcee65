/*
 * Packs scanned contract modules onto pallets. Each module is validated, may have its test data
 * and basis lot refreshed, and is matched to a packing rule. It is then placed on a new or
 * existing pallet, with pallet creation and packing run inside IUnitOfWork.InTran delegates.
 * NameplateCheck lets the service find or number the pallet. PackFixedPallet and PackFixedPalletRd
 * pack onto an operator-chosen pallet number after checking its workstation, status and rule
 * string. The packing actions answer with a PlateResponse holding the pallet number, a print flag,
 * work order info, the workstation's unfinished pallets and the module's latest status, while
 * print data comes from IPalletLabelService.
 */
using Apewer;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.Services.IService.Pack;
using WebMes_L8.Application.Services.Service;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 合同件包装
    /// </summary>
    [ApiController]
    public class ContractPackController : BaseController
    {
        /// <summary>
        /// _contractPackService does most of the work. _packService refreshes test data and basis
        /// lot, _unitOfWork wraps writes in InTran, and the three repositories feed the module
        /// upload in PackFixedPallet.
        /// </summary>
        private readonly ILogger<ContractPackController> _logger;
        private readonly IPackService _packService;

        private readonly IContractPackService _contractPackService;
        private readonly INormalPackService _normalPackService;
        private readonly IUnitOfWork _unitOfWork;

        private readonly IWoAttributeDataRepository _woAttributeDataRepository;
        private readonly INameplatePowerGradeConfigRepository _nameplatePowerGradeConfigRepository;

        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        /// <summary>
        /// Supplies the pallet record and the label text for GetPrintDataRD.
        /// </summary>
        private readonly IPalletLabelService PalletLabelService;

        public ContractPackController(ILogger<ContractPackController> logger,
            IPackService packService,
            IUnitOfWork unitOfWork,
             IContractPackService contractPackService, IWoAttributeDataRepository woAttributeDataRepository, INameplatePowerGradeConfigRepository nameplatePowerGradeConfigRepository, IAssemblyStatusRepository assemblyStatusRepository, IPalletLabelService palletLabelService)
        {
            _logger = logger;
            _packService = packService;
            _unitOfWork = unitOfWork;
            _contractPackService = contractPackService;

            _woAttributeDataRepository = woAttributeDataRepository;
            _nameplatePowerGradeConfigRepository = nameplatePowerGradeConfigRepository;
            this._assemblyStatusRepository = assemblyStatusRepository;
            this.PalletLabelService = palletLabelService;
        }

        [HttpPost]
        [Route("api/check/cameplate")]
        public IActionResult NameplateCheck([FromForm] NameplateCheckMode request)
        {
            // The null-conditional trim keeps a missing serial as null instead of throwing here.
            request.serial_nbr = request.serial_nbr?.Trim();

            //检验用户是否登录
            var userName = this.UserName;

            string IsTestStatus = string.Empty;
            PlateResponse reply = new PlateResponse();

            //1.检验组件数据
            var checkserial = _contractPackService.CheckSerialInfo(request.serial_nbr, request.v_wks);
            // An ErrorMsg from CheckSerialInfo ends the request before anything is written.
            if (checkserial.ErrorMsg != null)
            {
                return this.Failure(checkserial.ErrorMsg);
            }
            //1.1.测试数据重新采集
            if (checkserial.IsNeedUpdataSerialInfo == "Y")
            {
                // The fixed pack type PackTypeEnum.正常包装 is passed here, whereas PackFixedPallet
                // passes the request's PackModel.
                var packInfoError = _packService.UpdateAssemblyPackInfo(request.serial_nbr, (int)PackTypeEnum.正常包装);
                if (!string.IsNullOrEmpty(packInfoError))
                {
                    return this.Failure(packInfoError);
                }
                //1.1.1更新主批次(组件和相关非组件的)
                var updateBasisLot = _packService.UpdateAssemblyBasisLot(request.serial_nbr);
                if (!string.IsNullOrEmpty(updateBasisLot))
                {
                    return this.Failure(updateBasisLot);
                }
                // IsTestStatus is "N" after a refresh and "Y" otherwise, and CheckPackRule
                // receives it as its third argument.
                IsTestStatus = "N";
            }
            else
            {
                IsTestStatus = "Y";
            }

            //2.生成托盘号包装

            //2.1检验包装规则
            var res = _contractPackService.CheckPackRule(request.serial_nbr, request.v_wks, IsTestStatus);
            if (!string.IsNullOrEmpty(res.ErrorMsg))
            {
                return this.Failure(res.ErrorMsg);
            }
            // number starts as the rule's PackNum and is replaced by request.PackCloseNum only
            // when a new pallet is created.
            int number = res.PackNum;
            var packinfo = res.data;
            if (packinfo == null)
            {
                return this.Failure(Lang.KH2(130720, "序列号信息缺失"));
            }
            string rules = packinfo.packrule_string;
            //2.2 生成托盘号
            string pallet_nbr = string.Empty;
            if (!string.IsNullOrEmpty(rules))
            {
                // IsNeedCreatePlate gets the raw rule string and the serial's ex_workorder. An
                // empty result, or an empty rule string, means a new pallet is created below.
                pallet_nbr = _contractPackService.IsNeedCreatePlate(rules, request.v_wks, packinfo.ex_workorder, request.serial_nbr);
            }

            // The '|' characters are removed only after the pallet lookup, so CreatPallet and
            // CURD_PackPallets see the stripped rule. For example, "A|B@C" becomes "AB@C".
            if (rules.IndexOf('|') > -1)
            {
                rules = rules.Replace("|", "");
            }

            // workOrder is the ex_workorder, used both for packing and for the order info in the
            // reply.
            var workOrder = res.data?.ex_workorder;

            reply.PackNum = number;    //包装方式
            bool isPrint = false;
            //新建托盘 完成打印包装--开启事务
            if (string.IsNullOrEmpty(pallet_nbr))
            {
                // The new pallet is numbered from the request's prefix, sequence length and
                // suffix. It records the stripped rule, the grades, cell colour, mark label and
                // PackCloseNum as its closing count.
                var newcreate = new NewPalletGet();
                newcreate.v_packrule_string = rules;
                newcreate.v_shift_type = request.v_shift_type.ToString();
                newcreate.v_prefix_string = request.v_prefix_string;
                newcreate.v_seq_length = request.v_seq_length;
                newcreate.v_suffix_string = request.v_suffix_string;
                newcreate.v_serial = request.serial_nbr;
                newcreate.v_wks = request.v_wks;
                newcreate.v_workorder = packinfo.ex_workorder;
                newcreate.v_workorder_orginal = packinfo.workorder;
                newcreate.v_product_code = packinfo.product_code;
                newcreate.v_product_code_original = packinfo.product_code;
                newcreate.v_mark_label = request.format_mark_labelid;
                newcreate.v_power_grade = packinfo.power_grade?.ToString();
                newcreate.v_current_grade = packinfo.current_grade;
                newcreate.v_final_grade = packinfo.final_grade;
                newcreate.v_cell_color = packinfo.cell_color_value;
                newcreate.FullNumber = request.PackCloseNum;
                newcreate.Operators = userName;

                NewPalletNum pallet_nbr_create = new NewPalletNum();

                // Failures are thrown out of the delegate rather than returned, including a blank
                // pallet number with no error text. A creation error therefore stops before
                // CURD_PackPallets runs.
                _unitOfWork.InTran(() =>
                {
                    pallet_nbr_create = _contractPackService.CreatPallet(newcreate);
                    if (!string.IsNullOrEmpty(pallet_nbr_create.ErrorMsg) || string.IsNullOrEmpty(pallet_nbr_create.palletNum))
                    {
                        throw new Exception(pallet_nbr_create.ErrorMsg);
                    }
                    pallet_nbr = pallet_nbr_create.palletNum;
                    number = request.PackCloseNum;
                    var packcurd = _contractPackService.CURD_PackPallets(request.serial_nbr, pallet_nbr, rules, number, request.container_nbr, request.v_shift_type.ToString(), request.v_wks, request.ClassTypeName, userName, workOrder, request.OperatorInfo);

                    if (!string.IsNullOrEmpty(packcurd))
                    {
                        throw new Exception(packcurd);
                    }
                });
                //托盘总数量

                reply.palletCount = 1;
                // A new pallet holds only this module, so printing is flagged only when
                // PackCloseNum is 1.
                if (reply.palletCount == request.PackCloseNum)
                {
                    isPrint = true;
                }
            }
            else
            {
                //获取托盘号信息
                var pallet_nbrinfo = _contractPackService.GetPack_Pallets(pallet_nbr.Trim(), request.v_wks);
                // The count becomes pallet_qty + 1. If no pallet record is found, palletCount
                // keeps its default value. Example: pallet_qty 29 and PackCloseNum 30 give 30, so
                // isPrint is set.
                if (!global::Extensions.IsNull(pallet_nbrinfo))
                {
                    //托盘总数量
                    reply.palletCount = pallet_nbrinfo.pallet_qty + 1;
                }
                // On an existing pallet only the packing runs in the transaction, and number is
                // still the rule's PackNum.
                _unitOfWork.InTran(() =>
                {
                    var packcurd = _contractPackService.CURD_PackPallets(request.serial_nbr, pallet_nbr, rules, number, request.container_nbr, request.v_shift_type.ToString(), request.v_wks, request.ClassTypeName, userName, workOrder, request.OperatorInfo);
                    if (!string.IsNullOrEmpty(packcurd))
                    {
                        throw new Exception(packcurd);
                    }
                });

                if (reply.palletCount == request.PackCloseNum)
                {
                    isPrint = true;
                }
            }

            // PrintTxt is fetched after every successful pack, whether or not isPrint is set.
            reply.PrintTxt = _contractPackService.GetPrintData(pallet_nbr);
            //工单包装信息
            reply.OrderInfo = _contractPackService.GetOrderInfo(workOrder);
            // PackList is set only when the workstation has unfinished pallets, with each
            // pack_pallets copied into a List<object>.
            var unfinished = _contractPackService.GetAllUnfinished(request.v_wks);
            if (unfinished.Any())
            {
                var data = new List<object>();
                foreach (pack_pallets item in unfinished)
                {
                    data.Add(item);
                }
                reply.PackList = data;
            }
            // StatusInfo is the first status row after the update, or null when there is none.
            reply.StatusInfo = _contractPackService.GetStaticAfterUpdate(request.serial_nbr)?.FirstOrDefault();          //最新流程状态
            reply.PackNbr = pallet_nbr;
            reply.isPrint = isPrint;
            return this.Success(reply);
        }

        [HttpPost]
        [Route("api/pallet/delete")]
        public IActionResult PalletDelete(string pallet_nbr)
        {
            var username = this.UserName;

            if (_contractPackService.DeletePallet(pallet_nbr))
            {
                _logger.LogInformation(username + "于" + DateTime.Now.ToString() + "成功删除托盘号" + pallet_nbr);
                return this.Success("托盘删除成功");
            }
            return this.Failure(Lang.KH2(130604, "删除失败"));
        }

        /// <summary>
        /// 强制封箱
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/pallet/close")]
        public IActionResult PalletClose(string pallet_nbr, string container_nbr)
        {
            // The container number goes to ClosePallet with the pallet, and false is reported as a
            // sealing failure.
            if (_contractPackService.ClosePallet(pallet_nbr, container_nbr))
            {
                return this.Success("托盘强制封箱成功");
            }
            return this.Failure(Lang.KH2(40205, "封箱失败"));
        }

        /// <summary>
        /// 获取托盘号信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/palletinfo/get")]
        public IActionResult PalletClose(string pallet_nbr)
        {
            // The service result is returned as a success with no existence check.
            var res = _contractPackService.GetPalletInfo(pallet_nbr);
            return this.Success(res);
        }

        /// <summary>
        /// 组件移除
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/palletinfo/remove")]
        public IActionResult PalletSerialRemove(string serial_nbr)
        {
            var username = this.UserName;
            var error = string.Empty;
            // error comes back through ref as an error message. A non-empty value means the
            // removal failed.
            var isok = _contractPackService.RemoveSerial(serial_nbr, ref error);
            _logger.LogInformation(username + "于" + DateTime.Now.ToString() + "成功移除组件" + serial_nbr);
            if (!string.IsNullOrEmpty(error))
            {
                return this.Failure(error);
            }
            return this.Success(isok);
        }

        /// <summary>
        /// 组件替换
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/palletinfo/replace")]
        public IActionResult PalletSerialReplace(PalletSerialReplace mode)
        {
            var username = this.UserName;
            // The replacement (DestSerial) must exist and be off any pallet. The source must be on
            // a pallet, and that pallet is the one the replacement has to resolve to.
            var getserialinfo = _contractPackService.SerialCheck(mode.DestSerial);
            if (getserialinfo == null)
            {
                return this.Failure(Lang.KH2(130724, "未获取到组件", mode.DestSerial));
            }
            if (getserialinfo != null && (!string.IsNullOrEmpty(getserialinfo.pallet_nbr)))
            {
                return this.Failure(Lang.KH2(130723, "替换序列号已包装!! 包装托盘:【{0}】", getserialinfo.pallet_nbr));
            }

            var getsourse = _contractPackService.SerialCheck(mode.SourceSerial);
            if (getsourse == null || getsourse.pallet_nbr == null)
            {
                return this.Failure(Lang.KH2(130718, "原序列号未包装!!"));
            }
            var pallet_nbr = getsourse.pallet_nbr;

            //1.检验组件数据
            var checkserial = _contractPackService.CheckSerialInfo(mode.DestSerial, mode.v_wks);
            // CheckSerialInfo runs before the transaction, so its failure returns without writes.
            if (checkserial.ErrorMsg != null)
            {
                return this.Failure(checkserial.ErrorMsg);
            }
            //1.1.测试数据重新采集
            string having_pallet_flag = "Y";
            // The delegate's return value is the action's result. having_pallet_flag becomes "N"
            // only after the replacement's refresh, and every failure inside is thrown, not
            // returned. Success is reached only after both saves succeed.
            return _unitOfWork.InTran(() =>
          {
              if (checkserial.IsNeedUpdataSerialInfo == "Y")
              {
                  var packInfoError = _packService.UpdateAssemblyPackInfo(mode.DestSerial, (int)PackTypeEnum.正常包装);
                  if (!string.IsNullOrEmpty(packInfoError))
                  {
                      throw new Exception(packInfoError);
                  }
                  //1.1.1更新主批次(组件和相关非组件的)
                  var updateBasisLot = _packService.UpdateAssemblyBasisLot(mode.DestSerial);
                  if (!string.IsNullOrEmpty(updateBasisLot))
                  {
                      throw new Exception(updateBasisLot);
                  }
                  having_pallet_flag = "N";
              }

              //2.获取托盘号 获取组件的包装规则
              //2.1检验包装规则
              var res = _contractPackService.CheckPackRule(mode.DestSerial, mode.v_wks, having_pallet_flag);
              if (!string.IsNullOrEmpty(res.ErrorMsg))
              {
                  throw new Exception(res.ErrorMsg);
              }
              var packinfo = res.data;
              if (packinfo == null)
              {
                  throw new Exception(Lang.KH2(130720, "序列号信息缺失"));
              }
              string rules = packinfo.packrule_string;
              //2.2 生成托盘号
              var tmp_pallet_nbr = string.Empty;
              if (!string.IsNullOrEmpty(rules))
              {
                  // This lookup uses the serial's workorder, not the ex_workorder that
                  // NameplateCheck uses. Example: with the source on P1, a replacement resolving
                  // to P2 or to nothing is refused.
                  tmp_pallet_nbr = _contractPackService.IsNeedCreatePlate(rules, mode.v_wks, packinfo.workorder, mode.DestSerial);
              }
              if (string.IsNullOrEmpty(tmp_pallet_nbr))
              {
                  throw new Exception("原序列号托盘号不可用!!可能该序列号的托盘不是这个机台的托盘");
              }
              if (tmp_pallet_nbr != pallet_nbr)
              {
                  throw new Exception(Lang.KH2(130722, "替换序列号不符合原序列号包装规则"));
              }
              //替换序列号
              getserialinfo.pallet_nbr = getsourse.pallet_nbr;
              getserialinfo.pack_seq = getsourse.pack_seq;
              getserialinfo.packrule_string = getsourse.packrule_string;
              getserialinfo.pack_date = DateTime.Now;
              // The replacement now holds the source's pallet, sequence and rule string with a new
              // pack date. It is saved before the source has the same four fields cleared.
              var destSaved = _contractPackService.SaveAssemblyStatus(getserialinfo);

              //原序列号解除绑定
              getsourse.pallet_nbr = null;
              getsourse.pack_seq = null;
              getsourse.packrule_string = null;
              getsourse.pack_date = null;
              var sourceSaved = _contractPackService.SaveAssemblyStatus(getsourse);
              // Both saves are attempted before the check, and either returning false fails the
              // whole swap.
              if (!(destSaved && sourceSaved))
              {
                  throw new Exception(Lang.KH2(130727, "组件替换失败!!"));
              }
              // The request is written as JSON to the PalletSerialReplace log.
              Logger.Write("PalletSerialReplace", username + "于" + DateTime.Now.ToString() + "成功组件替换：" + Newtonsoft.Json.JsonConvert.SerializeObject(mode));
              return this.Success("组件替换成功");
          });
        }

        /// <summary>
        /// 获取唛头标签
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/palletinfo/getmarklabel")]
        public IActionResult GetMarkLabel(string serial_nbr)
        {
            //获取工单唛头标签工单信息
            var markLabels = _contractPackService.GetMarkeLabelByWorkOrder(serial_nbr);
            // An empty list means no label template is configured for the serial's work order.
            if (markLabels.Count == 0)
            {
                return this.Failure(Lang.KH2(130719, "工单模板未配置！"));
            }
            return this.Success(markLabels);
        }

        /// <summary>
        /// 固定托盘强制包装
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/fixedPallet/pack")]
        public IActionResult PackFixedPallet([FromForm] FixedPalletMode request)
        {
            // 检验用户是否登录
            var userName = this.UserName;
            // The operator-chosen pallet number is trimmed here and is trimmed again wherever it
            // is used.
            request.pallet_nbr = request.pallet_nbr.Trim();

            //返回前端数据模型
            PlateResponse reply = new PlateResponse();

            //1.检验组件数据
            var checkserial = _contractPackService.CheckSerialInfo(request.serial_nbr, request.v_wks);
            if (checkserial.ErrorMsg != null)
            {
                return this.Failure(checkserial.ErrorMsg);
            }
            var IsTestStatus = "Y";

            //1.1.测试数据重新采集
            if (checkserial.IsNeedUpdataSerialInfo == "Y")
            {
                // Unlike NameplateCheck, the request's PackModel is passed as the pack type.
                var packInfoError = _packService.UpdateAssemblyPackInfo(request.serial_nbr, request.PackModel);
                if (!string.IsNullOrEmpty(packInfoError))
                {
                    return this.Failure(packInfoError);
                }
                //1.1.1更新主批次(组件和相关非组件的)
                var updateBasisLot = _packService.UpdateAssemblyBasisLot(request.serial_nbr);
                if (!string.IsNullOrEmpty(updateBasisLot))
                {
                    return this.Failure(updateBasisLot);
                }
                // IsTestStatus stays "Y" unless the refresh ran, and CheckPackRule receives it.
                IsTestStatus = "N";
            }

            //2.生成托盘号包装

            //2.1检验包装规则
            var packinfo = _contractPackService.CheckPackRule(request.serial_nbr, request.v_wks, IsTestStatus);
            if (!string.IsNullOrEmpty(packinfo.ErrorMsg))
            {
                return this.Failure(packinfo.ErrorMsg);
            }
            // number is the rule's PackNum until a new pallet or the pallet's FullNumber replaces
            // it.
            int number = packinfo.PackNum;

            //2.检验序列号信息
            var getserialinfo = packinfo.data;
            if (getserialinfo == null)
            {
                return this.Failure(Lang.KH2(130720, "序列号信息缺失"));
            }

            string rules = getserialinfo.packrule_string;
            //2.2 检验托盘是否已经存在
            var pallet_nbr = string.Empty;
            var palletinfo = _contractPackService.GetPack_Pallets(request.pallet_nbr.Trim(), request.v_wks);
            // A pallet already bound to another workstation is rejected before any write, and the
            // message names both workstations.
            if (palletinfo != null && palletinfo.wks_id != request.v_wks)
            {
                return this.Failure(Lang.KH2(130721, "当前机台：【{0}】，托盘号：【{1}】已被机台【{2}】绑定，请重新选择托盘号", request.v_wks, request.pallet_nbr.Trim(), palletinfo.wks_id));
            }
            bool isPrint = false;
            var packcurd = "";
            if (palletinfo == null)
            {
                // A fixed pallet keeps the requested number, so prefix and suffix are null and the
                // sequence length is 0. It also records the material code and the container
                // number, with a null container stored as an empty string.
                var newcreate = new NewPalletGet();
                newcreate.v_packrule_string = rules;
                newcreate.v_shift_type = request.v_shift_type.ToString();
                newcreate.v_prefix_string = null;
                newcreate.v_seq_length = 0;
                newcreate.v_suffix_string = null;
                newcreate.v_serial = request.serial_nbr;
                newcreate.v_wks = request.v_wks;
                newcreate.v_workorder = getserialinfo.ex_workorder;
                newcreate.v_workorder_orginal = getserialinfo.workorder;
                newcreate.v_product_code = getserialinfo.product_code;
                newcreate.v_product_code_original = getserialinfo.product_code;
                newcreate.v_mark_label = request.format_mark_labelid;
                newcreate.v_power_grade = getserialinfo.power_grade?.ToString();
                newcreate.v_current_grade = getserialinfo.current_grade;
                newcreate.v_final_grade = getserialinfo.final_grade;
                newcreate.v_cell_color = getserialinfo.cell_color_value;
                newcreate.FullNumber = request.PackCloseNum;
                newcreate.palletNumber = request.pallet_nbr.Trim();
                newcreate.Operators = userName;
                newcreate.material_code = getserialinfo.material_code;

                //箱号
                newcreate.v_container_nbr = request.container_nbr ?? "";

                // A CreatFixPallet error, or a blank pallet number, is thrown, so the transaction
                // rolls back and no module is packed.
                _unitOfWork.InTran(() =>
                {
                    var pallet_nbr_create = _contractPackService.CreatFixPallet(newcreate);
                    if (!string.IsNullOrEmpty(pallet_nbr_create.ErrorMsg) || string.IsNullOrEmpty(pallet_nbr_create.palletNum))
                    {
                        throw new Exception(pallet_nbr_create.ErrorMsg);
                    }
                    pallet_nbr = pallet_nbr_create.palletNum;
                    number = request.PackCloseNum;

                    //只打印一片的情况
                    if (request.PackCloseNum == 1)
                    {
                        // A closing count of 1 means this first module fills the pallet, so
                        // printing is flagged.
                        isPrint = true;
                    }

                    packcurd = _contractPackService.CURD_PackPallets(request.serial_nbr, pallet_nbr, rules, number, request.container_nbr, request.v_shift_type, request.v_wks, request.ClassTypeName, userName, packinfo.data?.ex_workorder, request.OperatorInfo);

                    if (!string.IsNullOrEmpty(packcurd))
                    {
                        throw new Exception(packcurd);
                    }
                });

                //隆基模组上传
                using (var service = new DravafenService())
                {
                    // The module upload runs after the InTran call returns, outside it, and its
                    // failures are thrown out of the action rather than returned as Failure. It
                    // needs the module's status row, a nameplate config matching the workorder,
                    // the power grade as text and the current grade, plus the service's power
                    // grade info.
                    if (service.ModuleRequired(request.serial_nbr))
                    {
                        var serialInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == request.serial_nbr);
                        if (serialInfo == null)
                        {
                            throw new Exception("组件未生码！");
                        }
                        //获取铭牌打印配置参数
                        var nameplate = new NameplatePowerGradeConfig();
                        nameplate = _nameplatePowerGradeConfigRepository.QuerySingle(x => x.workorder == serialInfo.workorder && x.power_grade == Convert.ToString(serialInfo.power_grade) && x.current_grade == serialInfo.current_grade);
                        if (nameplate == null)
                        {
                            throw new Exception("铭牌打印参数获取为空，请先进行配置");
                        }
                        var info = _contractPackService.GetSerialPowerGrade(request.serial_nbr);
                        if (info == null)
                        {
                            throw new Exception("组件功率、电流档获取异常");
                        }
                        if (!string.IsNullOrEmpty(info.ErrorMsg))
                        {
                            throw new Exception(info.ErrorMsg);
                        }

                        //型号
                        if (info.v_family_code.Contains("***"))
                        {
                            // Any "***" in the family code is replaced with the power grade.
                            // Example: "ABC-***" with power grade 450 becomes "ABC-450".
                            nameplate.family_code = info.v_family_code.Replace("***", Convert.ToString(serialInfo.power_grade));
                        }
                        else
                        {
                            nameplate.family_code = info.v_family_code;
                        }

                        //获取工单属性表
                        var woAttributeDatas = this._woAttributeDataRepository.GetAttributeDataByWo(serialInfo.workorder);

                        //认证信息
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "auth_info")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "认证信息未维护");
                        }
                        // Together with auth_info, the work order must also have base_area,
                        // order_type, power_tolerance, standard_work_temp and voc_isc_tolerance.
                        // The first missing code throws with the work order in the message.
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "base_area")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "基地未维护");
                        }
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "order_type")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "订单类型未维护");
                        }
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "power_tolerance")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "功率公差未维护");
                        }
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "standard_work_temp")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "标准工作温度未维护");
                        }
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "voc_isc_tolerance")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "开路电压和短路电流公差未维护");
                        }

                        Logger.Write("PackFixedPallet", "代工包装固定托盘", "组件序列号" + request.serial_nbr + "开始执行隆基订单数据更新。");

                        // The status row, the completed nameplate config and all the work order
                        // attributes are handed to AddModule.
                        service.AddModule(serialInfo, nameplate, woAttributeDatas.ToArray());

                        Logger.Write("PackFixedPallet", "代工包装固定托盘", "组件序列号" + request.serial_nbr + "隆基订单数据更新执行完成。");
                    }
                }

                //托盘总数量
                reply.palletCount = 1;
            }
            else
            {
                //托盘不是打开状态 那么就不能出现包装了                
                if (palletinfo.pallet_status != (byte)PalletStatusEnum.正在包装)
                {
                    return this.Failure(Lang.KH2(130728, "该托盘不是打开状态，请更换托盘号"));
                }

                // Rule strings are '@'-separated key:value segments. They are compared by position
                // over the pallet's segments.
                if (palletinfo.packrule_string != rules)
                {
                    var palletRuleStr = palletinfo.packrule_string.Split('@');
                    var serialStr = rules.Split('@');
                    // Mix mode applies when a serial segment keyed 工单号 has a value listed in any
                    // comma-separated fixedpackString among the mix messages of the pallet's work
                    // order. Example: segment "工单号:W2" with fixedpackString "W1,W2" sets isMix.
                    var mixMessage = _contractPackService.GetMixMessage(palletinfo.workorder);
                    var isMix = false;
                    if (mixMessage.Count != 0)
                    {
                        for (var i = 0; i < serialStr.Length; i++)
                        {
                            if (serialStr[i] != "" && serialStr[i].Split(':')[0] == "工单号")
                            {
                                var workorder = serialStr[i].Split(':')[1];
                                foreach (var item in mixMessage)
                                {
                                    var workorders = ((string)((dynamic)item).fixedpackString).Split(',')?.ToList();
                                    int? count = workorders?.FindAll(s => s == workorder)?.Count();
                                    if (count > 0)
                                    {
                                        isMix = true;
                                    }
                                }
                            }
                        }
                    }
                    var mismatches = "";

                    if (isMix)
                    {
                        // In mix mode a difference counts only where neither side is a 工单号
                        // segment, so a pallet can take modules from another listed work order.
                        for (var i = 0; i < palletRuleStr.Length; i++)
                        {
                            if (palletRuleStr[i] != serialStr[i] && palletRuleStr[i].Split(':')[0] != "工单号" && serialStr[i].Split(':')[0] != "工单号")
                            {
                                mismatches = mismatches + "托盘号(" + palletRuleStr[i] + "),组件（" + serialStr[i] + ")";
                            }
                        }
                        // Empty mismatches mean only the work order differed, which mix mode
                        // accepts.
                        if (mismatches != "")
                        {
                            return this.Failure(Lang.KH2(130725, "组件【{0}】不服合该托盘入托条件，请更换托盘号【{1}】", request.serial_nbr, mismatches));
                        }
                    }
                    else
                    {
                        // Without mix mode any rule difference fails. The loop only gathers the
                        // differing pallet and serial segment pairs for the message.
                        for (var i = 0; i < palletRuleStr.Length; i++)
                        {
                            if (palletRuleStr[i] != serialStr[i])
                            {
                                mismatches = mismatches + "托盘号(" + palletRuleStr[i] + "),组件（" + serialStr[i] + ")";
                            }
                        }
                        return this.Failure(Lang.KH2(130725, "组件【{0}】不服合该托盘入托条件，请更换托盘号【{1}】", request.serial_nbr, mismatches));
                    }
                }

                pallet_nbr = palletinfo.pallet_nbr;
                //托盘装满片数
                if (palletinfo.FullNumber != null)
                {
                    // FullNumber, when set, overrides the rule's PackNum as the pallet's closing
                    // count.
                    number = (int)palletinfo.FullNumber;
                }
                //托盘总数量
                reply.palletCount = palletinfo.pallet_qty + 1;

                // Printing is flagged when this module fills the pallet. Example: pallet_qty 29
                // and FullNumber 30 give a match, while a null FullNumber never matches.
                if ((palletinfo.pallet_qty + 1) == palletinfo.FullNumber)
                {
                    isPrint = true;
                }
                // The pallet already exists, so only the packing runs in this transaction.
                _unitOfWork.InTran(() =>
                {
                    packcurd = _contractPackService.CURD_PackPallets(request.serial_nbr, pallet_nbr, rules, number, request.container_nbr, request.v_shift_type, request.v_wks, request.ClassTypeName, userName, packinfo.data?.ex_workorder, request.OperatorInfo);

                    if (!string.IsNullOrEmpty(packcurd))
                    {
                        throw new Exception(packcurd);
                    }
                });

                // The same module upload as for a new pallet runs here, after this InTran call.
                using (var service = new DravafenService())
                {
                    if (service.ModuleRequired(request.serial_nbr))
                    {
                        var serialInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == request.serial_nbr);
                        if (serialInfo == null)
                        {
                            throw new Exception("组件未生码！");
                        }
                        //获取铭牌打印配置参数
                        var nameplate = new NameplatePowerGradeConfig();
                        nameplate = _nameplatePowerGradeConfigRepository.QuerySingle(x => x.workorder == serialInfo.workorder && x.power_grade == Convert.ToString(serialInfo.power_grade) && x.current_grade == serialInfo.current_grade);
                        if (nameplate == null)
                        {
                            throw new Exception("铭牌打印参数获取为空，请先进行配置");
                        }
                        var info = _contractPackService.GetSerialPowerGrade(request.serial_nbr);
                        if (info == null)
                        {
                            throw new Exception("组件功率、电流档获取异常");
                        }
                        if (!string.IsNullOrEmpty(info.ErrorMsg))
                        {
                            throw new Exception(info.ErrorMsg);
                        }

                        //型号
                        if (info.v_family_code.Contains("***"))
                        {
                            nameplate.family_code = info.v_family_code.Replace("***", Convert.ToString(serialInfo.power_grade));
                        }
                        else
                        {
                            nameplate.family_code = info.v_family_code;
                        }

                        //获取工单属性表
                        var woAttributeDatas = this._woAttributeDataRepository.GetAttributeDataByWo(serialInfo.workorder);

                        //认证信息
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "auth_info")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "认证信息未维护");
                        }
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "base_area")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "基地未维护");
                        }
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "order_type")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "订单类型未维护");
                        }
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "power_tolerance")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "功率公差未维护");
                        }
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "standard_work_temp")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "标准工作温度未维护");
                        }
                        if (global::Extensions.IsNull(woAttributeDatas.Find(x => x.Code == "voc_isc_tolerance")))
                        {
                            throw new Exception("工单:" + serialInfo.workorder + "开路电压和短路电流公差未维护");
                        }

                        Logger.Write("PackFixedPallet", "代工包装固定托盘", "组件序列号" + request.serial_nbr + "开始执行隆基订单数据更新。");

                        service.AddModule(serialInfo, nameplate, woAttributeDatas.ToArray());

                        Logger.Write("PackFixedPallet", "代工包装固定托盘", "组件序列号" + request.serial_nbr + "隆基订单数据更新执行完成。");
                    }
                }
            }
            // packcurd holds the CURD_PackPallets message captured from whichever delegate ran,
            // and a non-empty one is returned as a failure.
            if (!string.IsNullOrEmpty(packcurd))
            {
                return this.Failure(packcurd);
            }
            // PackNum is the closing count actually used: PackCloseNum for a new pallet, otherwise
            // FullNumber or the rule's PackNum. Order info uses ex_workorder.
            reply.PackNum = number;    //包装方式
            //工单包装信息
            reply.OrderInfo = _contractPackService.GetOrderInfo(packinfo.data?.ex_workorder);
            var unfinished = _contractPackService.GetAllUnfinished(request.v_wks);
            if (unfinished.Any())
            {
                var data = new List<object>();
                foreach (pack_pallets item in unfinished)
                {
                    data.Add(item);
                }
                reply.PackList = data;
            }
            reply.StatusInfo = _contractPackService.GetStaticAfterUpdate(request.serial_nbr)?.FirstOrDefault();          //最新流程状态
            reply.PackNbr = pallet_nbr;
            reply.isPrint = isPrint;
            return this.Success(reply);
        }

        [HttpPost]
        [Route("api/fixedPallet/packRd")]
        public IActionResult PackFixedPalletRd([FromForm] FixedPalletMode request)
        {
            // 检验用户是否登录
            var userName = this.UserName;
            // Follows PackFixedPallet with these differences: validation uses CheckSerialInfoRd,
            // and workorder replaces ex_workorder for the pallet, packing and order info. Messages
            // are plain strings, any rule mismatch fails, palletCount is not set and no module
            // upload runs.
            request.pallet_nbr = request.pallet_nbr.Trim();

            //返回前端数据模型
            PlateResponse reply = new PlateResponse();

            //1.检验组件数据
            var checkserial = _contractPackService.CheckSerialInfoRd(request.serial_nbr, request.v_wks);
            if (checkserial.ErrorMsg != null)
            {
                return this.Failure(checkserial.ErrorMsg);
            }
            var IsTestStatus = "Y";

            //1.1.测试数据重新采集
            if (checkserial.IsNeedUpdataSerialInfo == "Y")
            {
                var packInfoError = _packService.UpdateAssemblyPackInfo(request.serial_nbr, request.PackModel);
                if (!string.IsNullOrEmpty(packInfoError))
                {
                    return this.Failure(packInfoError);
                }
                //1.1.1更新主批次(组件和相关非组件的)
                var updateBasisLot = _packService.UpdateAssemblyBasisLot(request.serial_nbr);
                if (!string.IsNullOrEmpty(updateBasisLot))
                {
                    return this.Failure(updateBasisLot);
                }
                IsTestStatus = "N";
            }

            //2.生成托盘号包装

            //2.1检验包装规则
            var packinfo = _contractPackService.CheckPackRule(request.serial_nbr, request.v_wks, IsTestStatus);
            if (!string.IsNullOrEmpty(packinfo.ErrorMsg))
            {
                return this.Failure(packinfo.ErrorMsg);
            }
            int number = packinfo.PackNum;

            //2.检验序列号信息
            var getserialinfo = packinfo.data;
            if (getserialinfo == null)
            {
                return this.Failure("序列号信息缺失");
            }

            string rules = getserialinfo.packrule_string;
            //2.2 检验托盘是否已经存在
            var pallet_nbr = string.Empty;
            var palletinfo = _contractPackService.GetPack_Pallets(request.pallet_nbr.Trim(), request.v_wks);
            // This is the same workstation-binding check as in PackFixedPallet.
            if (palletinfo != null && palletinfo.wks_id != request.v_wks)
            {
                return this.Failure("当前机台：" + request.v_wks + "，托盘号：" + request.pallet_nbr.Trim() + "已被机台" + palletinfo.wks_id + "绑定，请重新选择托盘号");
            }
            bool isPrint = false;
            if (palletinfo == null)
            {
                var newcreate = new NewPalletGet();
                newcreate.v_packrule_string = rules;
                newcreate.v_shift_type = request.v_shift_type.ToString();
                newcreate.v_prefix_string = null;
                newcreate.v_seq_length = 0;
                newcreate.v_suffix_string = null;
                newcreate.v_serial = request.serial_nbr;
                newcreate.v_wks = request.v_wks;
                // v_workorder takes the serial's workorder, and no material code or container
                // number is set on the new pallet.
                newcreate.v_workorder = getserialinfo.workorder;
                newcreate.v_workorder_orginal = getserialinfo.workorder;
                newcreate.v_product_code = getserialinfo.product_code;
                newcreate.v_product_code_original = getserialinfo.product_code;
                newcreate.v_mark_label = request.format_mark_labelid;
                newcreate.v_power_grade = getserialinfo.power_grade?.ToString();
                newcreate.v_current_grade = getserialinfo.current_grade;
                newcreate.v_final_grade = getserialinfo.final_grade;
                newcreate.v_cell_color = getserialinfo.cell_color_value;
                newcreate.FullNumber = request.PackCloseNum;
                newcreate.palletNumber = request.pallet_nbr.Trim();
                newcreate.Operators = userName;

                var errmsg = "";
                NewPalletNum pallet_nbr_create = new NewPalletNum();
                // The pallet is created first, then the module is packed onto it. Returning false
                // ends the transaction without an exception.
                _unitOfWork.InTran(() =>
               {
                   pallet_nbr_create = _contractPackService.CreatFixPallet(newcreate);
                   if (!string.IsNullOrEmpty(pallet_nbr_create.ErrorMsg) || string.IsNullOrEmpty(pallet_nbr_create.palletNum))
                   {
                       // A blank pallet number with a null ErrorMsg falls back to a fixed message,
                       // so errmsg is never empty on this path.
                       errmsg = pallet_nbr_create.ErrorMsg ?? "托盘号不能为空";
                       return false;
                   }
                   pallet_nbr = pallet_nbr_create.palletNum;
                   number = request.PackCloseNum;

                   var packcurd = _contractPackService.CURD_PackPallets(request.serial_nbr, pallet_nbr, rules, number, request.container_nbr, request.v_shift_type, request.v_wks, request.ClassTypeName, userName, packinfo.data?.workorder, request.OperatorInfo);

                   if (!string.IsNullOrEmpty(packcurd))
                   {
                       errmsg = packcurd;
                       return false;
                   }
                   return true;
               });
                // errmsg is read after InTran returns, and a non-empty value means either creation
                // or packing failed.
                if (errmsg.NotEmpty())
                {
                    return this.Failure(errmsg);
                }

                //只打印一片的情况
                if (request.PackCloseNum == 1)
                {
                    isPrint = true;
                }
            }
            else
            {
                //托盘不是打开状态 那么就不能出现包装了                
                if (palletinfo.pallet_status != (byte)PalletStatusEnum.正在包装)
                {
                    return this.Failure("该托盘不是打开状态，请更换托盘号");
                }

                // Any rule difference fails here, with no mix-mode exception.
                if (palletinfo.packrule_string != rules)
                {
                    var palletRuleStr = palletinfo.packrule_string.Split('@');
                    var serialStr = rules.Split('@');
                    var mismatches = "";
                    for (var i = 0; i < palletRuleStr.Length; i++)
                    {
                        if (palletRuleStr[i] != serialStr[i])
                        {
                            mismatches = mismatches + "托盘号(" + palletRuleStr[i] + "),组件（" + serialStr[i] + ")";
                        }
                    }
                    return this.Failure("组件不服合该托盘入托条件，请更换托盘号[" + mismatches + "]");
                }

                pallet_nbr = palletinfo.pallet_nbr;
                //托盘装满片数
                if (palletinfo.FullNumber != null)
                {
                    number = (int)palletinfo.FullNumber;
                }

                if ((palletinfo.pallet_qty + 1) == palletinfo.FullNumber)
                {
                    isPrint = true;
                }
                // On an existing pallet the packing call runs outside InTran.
                var packcurd = _contractPackService.CURD_PackPallets(request.serial_nbr, pallet_nbr, rules, number, request.container_nbr, request.v_shift_type, request.v_wks, request.ClassTypeName, userName, packinfo.data?.workorder, request.OperatorInfo);

                if (!string.IsNullOrEmpty(packcurd))
                {
                    return this.Failure(packcurd);
                }
            }
            // PackNum is PackCloseNum for a new pallet, otherwise FullNumber or the rule's
            // PackNum.
            reply.PackNum = number;    //包装方式
            reply.OrderInfo = _contractPackService.GetOrderInfo(packinfo.data?.workorder);
            var unfinished = _contractPackService.GetAllUnfinished(request.v_wks);
            if (unfinished.Any())
            {
                var data = new List<object>();
                foreach (pack_pallets item in unfinished)
                {
                    data.Add(item);
                }
                reply.PackList = data;
            }

            reply.StatusInfo = _contractPackService.GetStaticAfterUpdate(request.serial_nbr)?.FirstOrDefault();          //最新流程状态
            reply.PackNbr = pallet_nbr;
            reply.isPrint = isPrint;
            return this.Success(reply);
        }

        [HttpPost]
        [Route("api/palletInfo/getPrintData")]
        public IActionResult GetPrintData(string palletNbr)
        {
            // This route passes a null remark, and its result comes entirely from GetPrintDataRD.
            return GetPrintDataRD(palletNbr, null);
        }


        [HttpPost]
        [Route("api/palletInfo/getPrintDataRD")]
        public IActionResult GetPrintDataRD(string palletNbr, string remark)
        {
            // The label text is generated from the pallet record, and both are returned in
            // printresponse.
            var pallet = PalletLabelService.GetPallet(palletNbr);
            var barTenderText = PalletLabelService.GenerateBarTenderText(pallet);

            var printResponse = new printresponse();
            printResponse.printData = barTenderText;
            printResponse.palletInfo = pallet;
            // DravafenService is disposed once the pallet check ends.
            using (var service = new DravafenService())
            {
                // The module name change is flagged only when this pallet needs the extra handling
                // and the config profile is "prironia".
                if (service.PalletRequired(pallet.pallet_nbr))
                {
                    //记录是否需要修改品名
                    if (Config.Profile == "prironia")
                    {
                        printResponse.changeModuleName = true;
                    }
                }
            }

            return this.Success(printResponse);
        }
    }
}

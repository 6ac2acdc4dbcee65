/*
 * Exposes HTTP endpoints for the shipping area that mostly check or reshape request input, call
 * IClosetInService and wrap its result with the base controller's Success or Failure. Packing is
 * the one flow the controller runs itself: each scanned barcode gets a packing rule, a new
 * container is created when the rule names none, and the pallet is assigned to that container
 * inside a unit-of-work transaction that covers one barcode. Many service calls report failure
 * through a non-empty error string rather than an exception, so actions test these strings and
 * turn them into Failure responses. List endpoints load the full result set from the service and
 * page it in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Identity;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Message;

namespace WebMes_L8.Controllers
{
    [ApiController]
    public class ClosetInController : BaseController
    {
        ILogger<ClosetInController> _logger;
        IClosetInService _closetInService;
        /// <summary>
        /// Within this controller, only PackContainers begins, commits or rolls back transactions
        /// through this unit of work; the other actions leave that to the service.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;


        public ClosetInController(ILogger<ClosetInController> logger, IClosetInService closetInService, IUnitOfWork unitOfWork)
        {
            _logger = logger;
            _closetInService = closetInService;
            this._unitOfWork = unitOfWork;

        }

        //新增托盘信息
        [HttpPost, Route("api/containers/pack")]
        public IActionResult PackContainers(ClosetInMode request)
        {
            // Only the first validation error's message is returned, so a request with several
            // faults reports one at a time.
            var checker = new ClosetInModeValidator();
            var validate = checker.Validate(request);
            if (!validate.IsValid)
                return Failure(validate.Errors[0].ErrorMessage, null);

            // The operator is read once before the loop and stamped on any container created for
            // these barcodes.
            var Operator = UserName;
            // Carries across loop iterations, so after the loop it holds the container of the last
            // non-empty barcode, and that container is the only one shown in the response; if
            // every entry is empty it stays empty.
            string container_nbr = string.Empty;
            try
            {
                // Splits on line feed only; blank lines give empty entries that the check below
                // skips, e.g. "A\nB\n" yields "A", "B" and "", and only A and B are packed.
                var barcodes = request.palletNbr.Split("\n");
                foreach (var barcode in barcodes)
                {
                    if (!string.IsNullOrEmpty(barcode))
                    {
                        // The rule lookup decides which container this barcode may join; an empty
                        // container_nbr in the result means a new container must be built from the
                        // rule's product, workorder, grades and colour.
                        var Rules = _closetInService.GetClosetRule(barcode, request.ruleString,request.v_prefix_string);
                        if (!string.IsNullOrEmpty(Rules.ErrorMsg))
                        {
                            // Returns before this barcode's transaction starts, but barcodes
                            // earlier in the list have already been committed and stay packed.
                            return Failure(Rules.ErrorMsg, null);
                        }
                        container_nbr = Rules.container_nbr;

                        //开启事务开始事务
                        _unitOfWork.BeginTran();

                        if (string.IsNullOrEmpty(container_nbr))
                        {
                            // New containers start with container_status 0; a shift_type that
                            // cannot be converted to a byte throws here, and the outer catch rolls
                            // back the open transaction.
                            var conEntityData = new pack_containers
                            {
                                product_code = Rules.product_code,
                                workorder = Rules.workorder,
                                mark_label = request.mark_label,
                                power_grade = Rules.power_grade,
                                final_grade = Rules.final_grade,
                                current_grade = Rules.current_grade,
                                mod_color = Rules.mod_color,
                                container_status = Convert.ToByte(0),
                                shift_type = Convert.ToByte(request.shift_type),
                                Operator = Operator,
                                closed_num = request.closedNum,
                                customer_name = request.customerName,
                                address = request.address,
                                saleorder = request.order,
                            };

                            // The container record is created inside the same transaction as the
                            // pallet update, so a failure in either step rolls back both.
                            var Container = _closetInService.CreatePackContainers(request, conEntityData);
                            if (!string.IsNullOrEmpty(Container.ErrorMsg))
                            {
                                _unitOfWork.RollBackTran();
                                return Failure(Container.ErrorMsg, null);
                            }
                            else container_nbr = Container.container_nbr;
                        }
                        // Assigns the pallet to the chosen container; a non-empty return string is
                        // an error message and undoes this barcode's work.
                        var Content = _closetInService.UpdateContainers(barcode, container_nbr, request.closedNum);
                        if (!string.IsNullOrEmpty(Content))
                        {
                            _unitOfWork.RollBackTran();
                            return Failure(Content, null);
                        }
                        _unitOfWork.CommitTran(); //提交事务
                    }
                }
                // Built once after the loop, from the last container used.
                var data = new ContainerResponse();
                data.container_nbr = container_nbr;
                var viewResponse = _closetInService.GetInfoToView(container_nbr);
                data.list = viewResponse.list;
                data.packlist = viewResponse.packlist;
                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
                // Rolls back so an exception raised between BeginTran and CommitTran does not
                // leave that barcode's changes pending.
                _unitOfWork.RollBackTran();
                return Failure(ex);
            }
        }

        //拼柜
        [HttpPost]
        [Route("api/containers/SpellContainer")]
        public IActionResult SpellContainer(ContainerInModel model)
        {
            try
            {
                var userName = UserName;
                model.UserName = userName;
                var data = new List<pack_pallets>();
                // The service fills the passed-in list; an empty list is treated as failure with
                // msg as the reason, and a non-empty list is returned with msg as the message.
                var msg = _closetInService.SpellContainerList(model, data);
                if (data.Count == 0)
                {
                    return Failure(msg, null);
                }
                else
                {
                    return Success(data, msg);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and fall through to the generic failure response below.
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130707, "拼柜动作失败，请联系管理员"), null);
        }
        [HttpPost]
        [Route("api/containers/packreplace")]
        public IActionResult PackContainersReplace(ClosedInReplace request)
        {
            var userName = UserName;
            // Unlike most actions here there is no try/catch, so service exceptions are not logged
            // by this action. The check result supplies the original pallet's container and a qty
            // that selects the path taken below.
            var boolNewCodeOrigCode = _closetInService.CheckBarcode(request.OriginalCode, request.NewCode);
            if (!string.IsNullOrEmpty(boolNewCodeOrigCode.ErrorMsg))
            {
                return Failure(boolNewCodeOrigCode.ErrorMsg, null);
            }
            // When qty is not 1, the new pallet must pass the packing rules with the original's
            // container passed in place of the prefix string, and the rules must resolve to that
            // same container; e.g. a rule giving C2 for an original in C1 is rejected.
            if (boolNewCodeOrigCode.qty != 1)
            {
                var Rules = _closetInService.GetClosetRule(request.NewCode, request.ruleString, boolNewCodeOrigCode.container_nbr);
                if (!string.IsNullOrEmpty(Rules.ErrorMsg))
                {
                    return Failure(Rules.ErrorMsg, null);
                }
                if (boolNewCodeOrigCode.container_nbr != Rules.container_nbr)
                {
                    return Failure(Lang.KH2(130708, "新托盘号不符合入柜条件"), null);
                }
            }
            // qty is passed on so the service can take the same branch as the check above.
            var msg=_closetInService.ReplaceContainerNbr(request.OriginalCode,request.NewCode, boolNewCodeOrigCode.qty,request.comment, userName);
            if (!string.IsNullOrEmpty(msg))
            {
                return Failure(msg, null);
            }
            return Success(Lang.KH2(130714, "替换成功"));
        }

        [HttpGet]
        [Route("api/containers/replacerule")]
        public IActionResult ContainersRule(string WksId)
        {
            // Rules are listed for the given station id without any check that it is present.
            var data = _closetInService.GetList(WksId);
            return Success(data);
        }
        [HttpPost]
        [Route("api/containers/replaceRecord")]
        public IActionResult ReplaceRecord(ReplaceRecordRequest request)
        {
            // The whole record list is loaded, then sorted newest first and paged; Page 2 with
            // PageSize 10 skips 10 and takes 10, and Page 0 gives a negative skip, which LINQ
            // treats as zero.
            var data = _closetInService.GetReplaceList();

            PageItem<closetIn_pallets_replace> pageItem = new PageItem<closetIn_pallets_replace>();
            // Total counts all records, not just the returned page, so the client can work out the
            // page count.
            pageItem.Total = data.Count;
            pageItem.Page = request.Page;
            pageItem.PageSize = request.PageSize;
            pageItem.DataList = data.OrderByDescending(s => s.create_date).Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList();
            return Success(pageItem);
        }
        [HttpPost]
        [Route("api/containers/containerslist")]
        public IActionResult ContainersList(ReplaceRecordRequest request)
        {
            var data = _closetInService.GetComtainerNotEnd();

            PageItem<pack_containers> pageItem = new PageItem<pack_containers>();
            pageItem.Total = data.Count;
            pageItem.Page = request.Page;
            pageItem.PageSize = request.PageSize;
            // Same in-memory paging as the replace records, ordered by container_status ascending
            // so containers with a lower status come first.
            pageItem.DataList = data.OrderBy(s => s.container_status).Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList();
            return Success(pageItem);
        }
        [HttpGet]
        [Route("api/containers/getcontainercondation")]
        public IActionResult GetCocondation(string wks_id)
        {
            // Both checks reject a missing station before the query runs.
            if (wks_id.IsNull() || wks_id.IsEmpty())
            {
                return Failure("先选择站点", null);
            }
            var data = _closetInService.getContainerCondation(wks_id);
            return Success(data);
        }
        [HttpPost]
        [Route("api/containers/updatecontainercondation")]
        public IActionResult UpdateCocondation(container_condition request)
        {
            // Only a null station is rejected here; the whole condition object is handed to the
            // service.
            if (request.wks_id.IsNull())
            {
                return Failure("先选择站点", null);
            }
            var data = _closetInService.UpdateContainerCondation(request);
            return Success(data);
        }
        [HttpPost]
        [Route("api/containers/packinfolist")]
        public IActionResult PackInfoListGet(ReplaceRecordRequest request)
        {
            // Pallets are paged oldest first by pack_date, and the container details for the same
            // pallet_nbr ride along in datas beside the page.
            var redata = _closetInService.GetPackInfo(request.pallet_nbr);
            PageItem<pack_pallets> pageItem = new PageItem<pack_pallets>();
            pageItem.Total = redata.Count;
            pageItem.Page = request.Page;
            pageItem.PageSize = request.PageSize;

            pageItem.DataList = redata.OrderBy(s => s.pack_date).Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList();
            var data = _closetInService.GetContainer(request.pallet_nbr);
            pageItem.datas = data;
            return Success(pageItem);
        }

        [HttpGet]
        [Route("api/containers/printlist")]
        public IActionResult PrintMarklabels(string station, string workorder)
        {
            // Straight pass-through of station and workorder to the service.
            var data = _closetInService.GetMarklabelsData(station, workorder);

            return Success(data);
        }
        [HttpGet]
        [Route("api/containers/remove")]
        public IActionResult Remove(string pallet_nbr)
        {
            // An empty return string means success; a non-empty one is the error message.
            var data = _closetInService.RemoveContainers(pallet_nbr);
            if (string.IsNullOrEmpty(data))
            {
                return Success(data);
            }
            else
            {
                return Failure(data, null);
            }
        }

        [HttpGet]
        [Route("api/deliver/containerslist")]
        public IActionResult GetContainersList(string container)
        {
            try
            {
                // Same pair of lookups as PackInfoListGet, returned unpaged as one anonymous
                // object.
                var data = _closetInService.GetPackInfo(container);
                var containerinfo = _closetInService.GetContainer(container);
                return Success(new { packInfo = data, container = containerinfo });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure("出货托盘信息获取失败", null);
        }
        [HttpGet]
        [Route("api/deliver/getPacklist")]
        public IActionResult GetPackPalletList(string packs)
        {
            try
            {
                // Empty entries from blank lines are dropped before the lookup; a null packs
                // throws in Split, which the catch logs before returning the failure below.
                var packreq = packs.Split("\n")?.Where(s => s != "")?.ToArray();
                List<pack_pallets> data = _closetInService.GetPackInfoList(packreq);

                return Success(data);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure("出货托盘信息获取失败", null);
        }
        [HttpGet]
        [Route("api/deliver/Rwarehouse")]
        public IActionResult Rwarehouse(string packList)
        {
            try
            {
                // The service reports the outcome only as a bool, so no specific reason reaches
                // the client when it fails.
                bool Back = _closetInService.RetureBack(packList);
                if (!Back)
                {
                    return Failure("退库出错", null);
                }
                return Success(Back);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure("出货托盘信息获取失败", null);
        }

        [HttpPost]
        [Route("api/deliver/delivergoods")]
        public IActionResult DeliverGoods(DeliverGoodsModel model)
        {
            try
            {
                var userName = UserName;
                // The current user is written onto the model so the service can record who
                // shipped; an empty return string means success.
                model.UserName = userName;
                var retrunData = _closetInService.DeliverGoods(model);
                if (!string.IsNullOrEmpty(retrunData))
                {
                    return Failure(retrunData, null);
                }
                return Success(null, "出货成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure("出货操作失败", null);
        }
        [HttpPost]
        [Route("api/deliver/DeleteCabinet")]
        public IActionResult DeleteCabinet(DeliverGoodsModel model)
        {
            try
            {
                var userName = UserName;
                // Same pattern as DeliverGoods: the operator is set on the model and a non-empty
                // return string is the error.
                model.UserName = userName;
                var retrunData = _closetInService.DeleteCabinet(model);
                if (!string.IsNullOrEmpty(retrunData))
                {
                    return Failure(retrunData, null);
                }
                return Success(null, Lang.Line2(130713, "删柜成功"));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.Line2(130705, "出货操作失败"), null);
        }

        [HttpPost]
        [Route("api/deliver/warehousing")]
        public IActionResult Warehousing(WarehousingModel model)
        {
            try
            {
                var userName = UserName;
                // The operator is set on the model before warehousing; a non-empty return string
                // is the failure reason.
                model.UserName = userName;
                var retrunData = _closetInService.Warehousing(model);
                if (!string.IsNullOrEmpty(retrunData))
                {
                    return Failure(retrunData, null);
                }
                return Success(null, Lang.KH2(130710, "入库成功"));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return Failure(Lang.KH2(130703, "入库操作失败"), null);
        }

        [HttpGet]
        [Route("api/deliver/getinboundinfo")]
        public IActionResult GetInboundInfo(string palletNbr)
        {
            try
            {
                // The service result is returned as is, whatever shape it has; only an exception
                // leads to the failure response below.
                dynamic response = _closetInService.GetInboundInfo(palletNbr);
                return Success(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }

            return Failure(Lang.KH2(130706, "托盘信息获取失败"), null);

        }
    }
}

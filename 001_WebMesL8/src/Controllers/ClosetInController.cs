using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Controllers;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers
{
    /// <summary>
    /// 入柜
    /// </summary>
    [ApiController]
    public class ClosetInController : BaseController
    {
        private ILogger<ClosetInController> _logger;
        private IClosetInService _closetInService;
        private readonly IUnitOfWork _unitOfWork;

        public ClosetInController(ILogger<ClosetInController> logger, IClosetInService closetInService, IUnitOfWork unitOfWork)
        {
            _logger = logger;
            _closetInService = closetInService;
            _unitOfWork = unitOfWork;
        }

        /// <summary>
        /// 入柜
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/containers/pack")]
        public IActionResult PackContainers(ClosetInMode request)
        {
            var validResult = new ClosetInModeValidator().Validate(request);
            if (!validResult.IsValid)
            {
                return Failure(validResult.Errors[0].ErrorMessage);
            }
            string UserName = this.UserName;
            string container_nbr = string.Empty;
            // Every pallet runs in one transaction: any exception thrown inside rolls back the
            // whole batch, so one failing pallet leaves none of the earlier ones packed.
            return _unitOfWork.InTran(() =>
            {
                // The list is split on "\n" only, so with "\r\n" input each code keeps a trailing
                // "\r"; empty entries from blank lines or a trailing newline are skipped.
                foreach (var item in request.palletNbr.Split("\n"))
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        continue;
                    }
                    //判断入柜条件
                    ClosetInRuleResponse closetInfo = _closetInService.GetClosetRule(item, request.ruleString,request.v_prefix_string);
                    if (!string.IsNullOrEmpty(closetInfo.ErrorMsg)) throw new Exception(closetInfo.ErrorMsg);
                    // container_nbr carries over between iterations, so the response shows the
                    // container of the last non-empty pallet, and pallets may spread over several
                    // containers.
                    container_nbr = closetInfo.container_nbr;
                    if (string.IsNullOrEmpty(container_nbr))
                    {
                        //如果托盘都为空的，就要判断配置的一个站点的入柜规则生成
                        pack_containers container = new pack_containers();
                        container.product_code = closetInfo.product_code;
                        container.workorder = closetInfo.workorder;
                        container.mark_label = request.mark_label;
                        container.power_grade = closetInfo.power_grade;
                        container.final_grade = closetInfo.final_grade;
                        container.current_grade = closetInfo.current_grade;
                        container.mod_color = closetInfo.mod_color;
                        // New containers always start at status 0; ContainersList sorts on this
                        // status ascending.
                        container.container_status = (byte)ContainerStatusEnum.正在拼柜;
                        // Convert.ToByte throws on values outside 0..255 or non-numeric text,
                        // which rolls back the batch like any other failure.
                        container.shift_type = Convert.ToByte(request.shift_type);
                        container.Operator = UserName;
                        container.closed_num = request.closedNum;
                        container.customer_name = request.customerName;
                        container.address = request.address;
                        container.saleorder = request.order;
                        var res = _closetInService.CreatePackContainers(request, container);
                        if (!string.IsNullOrEmpty(res.ErrorMsg)) throw new Exception(res.ErrorMsg);
                        container_nbr = res.container_nbr;
                    }
                    // The pallet is attached only after its container is known; a non-empty return
                    // is treated as an error message and aborts the transaction.
                    string result = _closetInService.UpdateContainers(item, container_nbr, request.closedNum);
                    if (result.NotEmpty()) throw new Exception(result);
                }
                // With no non-empty pallet in the input the loop does nothing and GetInfoToView is
                // called with an empty container number.
                var data = new ContainerResponse();
                data.container_nbr = container_nbr;
                var viewData = _closetInService.GetInfoToView(container_nbr);
                data.list = viewData.list;
                data.packlist = viewData.packlist;
                return Success(data);
            });
        }

        /// <summary>
        /// 拼柜列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/containers/SpellContainer")]
        public IActionResult SpellContainer(ContainerInModel model)
        {
            string UserName = this.UserName;
            model.UserName = UserName;
            List<pack_pallets> list = new List<pack_pallets>();
            // The service fills the list in place and returns a message; an empty list counts as
            // failure, while a filled list is returned together with any message as a note.
            string errmsg = _closetInService.SpellContainerList(model, list);
            if (list.Count == 0) return Failure(errmsg);
            return Success(list, errmsg);
        }

        /// <summary>
        /// 更改托盘条码
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/containers/packreplace")]
        public IActionResult PackContainersReplace(ClosedInReplace request)
        {
            string UserName = this.UserName; //判断入柜条件
            ReplaceCheck checkResult = _closetInService.CheckBarcode(request.OriginalCode, request.NewCode);
            if (!string.IsNullOrEmpty(checkResult.ErrorMsg))
            {
                return Failure(checkResult.ErrorMsg);
            }
            // A container holding a single pallet skips the rule check, since there are no other
            // pallets for the new code to match.
            if (checkResult.qty != 1)  //托盘数量为1的不需要判断
            {
                //判断入柜条件（这里传入操作时的柜号去获取的规则
                ClosetInRuleResponse closetInfo = _closetInService.GetClosetRule(request.NewCode, request.ruleString, checkResult.container_nbr);
                if (!string.IsNullOrEmpty(closetInfo.ErrorMsg))
                {
                    return Failure(closetInfo.ErrorMsg);
                }
                // Any other container from the rule means the new pallet belongs elsewhere, and
                // the swap is refused.
                if (checkResult.container_nbr != closetInfo.container_nbr)
                {
                    return Failure(Lang.KH2(130708L, "新托盘号不符合入柜条件"));
                }
            }
            string result = _closetInService.ReplaceContainerNbr(request.OriginalCode, request.NewCode, checkResult.qty, request.comment, UserName);
            if (!string.IsNullOrEmpty(result))
            {
                return Failure(result);
            }
            else
            {
                return Success(Lang.KH2(130714L, "替换成功"));
            }
        }

        /// <summary>
        /// 获取当前站点配置的规则
        /// </summary>
        /// <param name="WksId"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/containers/replacerule")]
        public IActionResult ContainersRule(string WksId)
        {
            config_pack_rule data = _closetInService.GetList(WksId);

            return Success(data);
        }

        /// <summary>
        /// 托盘替换记录
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/containers/replaceRecord")]
        public IActionResult ReplaceRecord(ReplaceRecordRequest request)
        {
            // Paging is done in memory over the full list, so Total is the count before Skip and
            // Take. Page must be 1 or more: Page 0 gives a negative Skip, which LINQ treats as 0.
            // Example: Page 3, PageSize 20 skips 40 rows and takes rows 41 to 60.
            var List = _closetInService.GetReplaceList();
            PageItem<closetIn_pallets_replace> item = new PageItem<closetIn_pallets_replace>();
            item.Total = List.Count;
            item.Page = request.Page;
            item.PageSize = request.PageSize;
            // Newest replacements come first.
            item.DataList = List.OrderByDescending(s => s.create_date).Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList();
            return Success(item);

        }

        /// <summary>
        /// 获取柜记录
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/containers/containerslist")]
        public IActionResult ContainersList(ReplaceRecordRequest request)
        {
            // Same in-memory paging as the replacement list; the Total comes from the unpaged
            // list.
            var List = _closetInService.GetComtainerNotEnd();
            PageItem<pack_containers> item = new PageItem<pack_containers>();
            item.Total = List.Count;
            item.Page = request.Page;
            item.PageSize = request.PageSize;
            item.DataList = List.OrderBy(s => s.container_status).Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList();
            return Success(item);

        }

        /// <summary>
        /// 获取入柜条件记录
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/containers/getcontainercondation")]
        public IActionResult GetCocondation(string wks_id)
        {
            // A null or empty station is refused before the lookup.
            if (wks_id.IsNull() || wks_id.IsEmpty())
            {
                return Failure("先选择站点");
            }
            var List = _closetInService.getContainerCondation(wks_id);
            return Success(List);
        }
        /// <summary>
        /// /修改条件记录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/containers/updatecontainercondation")]
        public IActionResult UpdateCocondation(container_condition request)
        {
            // Only null is refused here; an empty wks_id is passed on to the service.
            if (request.wks_id.IsNull())
            {
                return Failure("先选择站点");
            }
            var error = _closetInService.UpdateContainerCondation(request);
            return Success(error);
        }

        /// <summary>
        /// 获取装柜托盘信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/containers/packinfolist")]
        public IActionResult PackInfoListGet(ReplaceRecordRequest request)
        {
            // Pallets are paged in pack_date order, and the container record for the same number
            // goes in datas next to the page.
            var List = _closetInService.GetPackInfo(request.pallet_nbr);
            PageItem<pack_pallets> item = new PageItem<pack_pallets>();
            item.Total = List.Count;
            item.Page = request.Page;
            item.PageSize = request.PageSize;
            item.DataList = List.OrderBy(s => s.pack_date).Skip((request.Page - 1) * request.PageSize).Take(request.PageSize).ToList();
            var result = _closetInService.GetContainer(request.pallet_nbr);
            item.datas = result;
            return Success(item);
        }

        /// <summary>
        /// 获取打印唛头的数据
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/containers/printlist")]
        public IActionResult PrintMarklabels(string station, string workorder)
        {
            var List = _closetInService.GetMarklabelsData(station, workorder);
            return Success(List);
        }

        /// <summary>
        /// 移除托盘
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/containers/remove")]
        public IActionResult Remove(string pallet_nbr)
        {
            string error = _closetInService.RemoveContainers(pallet_nbr);
            // An empty string from the service means success; any other text is the error to show.
            if (string.IsNullOrEmpty(error))
            {
                return Success(error);
            }
            else
            {
                return Failure(error);
            }
        }

        /// <summary>
        /// 获取托盘信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/deliver/containerslist")]
        public IActionResult GetContainersList(string container)
        {
            // Any exception is logged with its stack trace and turned into a generic failure, so
            // the caller never sees the exception text.
            try
            {
                var List = _closetInService.GetPackInfo(container);
                var model = _closetInService.GetContainer(container);
                return Success(new { List, model });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

            }
            return Failure("出货托盘信息获取失败");

        }
        /// <summary>
        /// 获取托盘信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/deliver/getPacklist")]
        public IActionResult GetPackPalletList(string packs)
        {
            try
            {
                // Splits on "\n" and drops empty entries; "\r" is kept on each code. A null packs
                // throws here and ends in the generic failure.
                string[] arr = packs.Split("\n");
                arr = arr.Where(s => s != "").ToArray();
                List<pack_pallets> List = _closetInService.GetPackInfoList(arr);
                return Success(List);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

            }
            return Failure("出货托盘信息获取失败");

        }

        /// <summary>
        /// 退库
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/deliver/Rwarehouse")]
        public IActionResult Rwarehouse(string packList)
        {
            try
            {
                var returned = _closetInService.RetureBack(packList);
                // A false result and an exception give different messages, which tells a rejected
                // return apart from an unexpected error.
                if (returned == false)
                {
                    return Failure("退库出错");
                }
                return Success(returned);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

            }
            return Failure("出货托盘信息获取失败");

        }
        /// <summary>
        /// 出货
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/deliver/delivergoods")]
        public IActionResult DeliverGoods(DeliverGoodsModel model)
        {
            try
            {
                string UserName = this.UserName;
                model.UserName = UserName;
                var result = _closetInService.DeliverGoods(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success(null, "出货成功");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

            }
            return Failure("出货操作失败");

        }

        /// <summary>
        /// 删柜
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/deliver/DeleteCabinet")]
        public IActionResult DeleteCabinet(DeliverGoodsModel model)
        {
            try
            {
                string UserName = this.UserName;
                model.UserName = UserName;
                // Same convention as DeliverGoods: a non-empty string is a business error shown as
                // is, and an exception gets the generic message.
                var result = _closetInService.DeleteCabinet(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success(null, Lang.Line2(130713L, "删柜成功"));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

            }
            return Failure(Lang.Line2(130705L, "出货操作失败"));

        }

        /// <summary>
        /// 入库
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("api/deliver/warehousing")]
        public IActionResult Warehousing(WarehousingModel model)
        {
            try
            {
                string UserName = this.UserName;
                model.UserName = UserName;
                var result = _closetInService.Warehousing(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }
                return Success(null, Lang.KH2(130710L, "入库成功"));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

            }
            return Failure(Lang.KH2(130703L, "入库操作失败"));

        }

        /// <summary>
        /// 根据托盘号获取入库相关的信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/deliver/getinboundinfo")]
        public IActionResult GetInboundInfo(string palletNbr)
        {
            try
            {
                dynamic obj = _closetInService.GetInboundInfo(palletNbr);
                return Success(obj);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130706L, "托盘信息获取失败"));
        }
    }
}

/*
 * Exposes warehouse endpoints for looking up pallets, posting ERP stock-in, changing pallet status
 * and reading unapproved ERP logs. Each action passes a lambda that calls IWmsService to the
 * inherited Call method, whose result becomes the response. Operations that change data pass the
 * inherited UserName ahead of the request values. Stock-in can be reached by GET with query values
 * or by POST with a body model, and both forward the same fields in the same order.
 */
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Controllers
{
    [ApiController]

    public class WmsController : BaseController
    {
        /// <summary>
        /// Set once in the constructor and used by every action.
        /// </summary>
        private IWmsService _wms;

        public WmsController(IUnitOfWork uow, IWmsService wms)
        {
            _wms = wms;
        }

        /// <summary>
        /// 包装容器号
        /// </summary>
        /// <param name="pallet_nbr"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/wms/getPackPallets")]
        public IActionResult GetPackPallets(string pallet_nbr)
        {
            return Call(() =>
            {
                
                // The single pallet number is wrapped in a one-element array because the service
                // takes a collection. A null pallet_nbr becomes an array holding null.
                return _wms.GetPallet(new[] { pallet_nbr });
            });
            
        }
        /// <summary>
        /// ERP入库
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/wms/callErpStockIn")]
        public IActionResult CallErpStockIn(string pallet,string stock, string location,string salesman,  string type,string lotno)
        {
            return Call(() =>
            {
                // UserName comes from the base controller and is passed before the request values.
                return _wms.CallErpStockIn(UserName, pallet, stock, location,salesman,  type,lotno);
            });
        }

        /// <summary>
        /// ERP入库
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("api/wms/callErpStockIn")]
        public IActionResult CallErpStockIn(ErpStockInRequest model)
        {
            // Same service call as the GET overload, with the values read from the body model
            // instead of the query string.
            return Call(() =>
            {
                return _wms.CallErpStockIn(UserName, model.pallet, model.stock, model.location,model.salesman,  model.type,model.lotno);
            });
            
        }

        /// <summary>
        /// ERP入库-变更包装容器状态
        /// </summary>
        /// <param name="pallet_nbr"></param>
        /// <returns></returns>
        [HttpGet]
        [Route("api/wms/changePalletsStatus")]
        public IActionResult ChangePackPalletStatus(string pallet_nbr)
        {
            
            return Call(() =>
            {
                // Only the caller's name and the pallet number are forwarded; the method name is
                // used as it is spelled.
                return _wms.ChangePalletStauts(UserName, pallet_nbr);
            });
            
        }


        /// <summary>
        /// 获取ERP未审批日志
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("api/wms/getUnapprovalLog")]
        public IActionResult GetUnapprovalLog()
        {
            return Call(() =>
            {
                // Takes no input; the whole service result is what Call receives.
                return _wms.GetUnapprovalLog();
            }); ;
        }
    }
}

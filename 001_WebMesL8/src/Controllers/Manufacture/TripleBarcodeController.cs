/*
 * Returns the latest serial security code print records for one workstation, passing the
 * workstation id straight to the injected ITripleBarcodeService.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.Manufacture
{
    [ApiController]
    public class TripleBarcodeController : BaseController
    {
        private ITripleBarcodeService TripleBarcodeService;

        public TripleBarcodeController(ITripleBarcodeService tripleBarcodeService)
        {
            TripleBarcodeService = tripleBarcodeService;
        }

        /// <summary>
        /// 根据工作站编号查询最近的一条工作站打印记录
        /// </summary>
        /// <returns>elements:工作站打印记录列表</returns>
        [HttpGet]
        [Route("/api/mes/TripleBarcode/QueryLatestRecord")]
        public IActionResult QueryLatestRecord(string wksId)
        {
            // An empty id is rejected by throwing rather than by returning a Failure response, so
            // the caller gets whatever the pipeline does with an unhandled exception.
            if (wksId.IsEmpty())
            {
                throw new ArgumentNullException(nameof(wksId));
            }

            wks_SerialSecurityCode_Log[] result = TripleBarcodeService.QueryLatestRecord(wksId);

            return Success(result);
        }
    }
}

/*
 * Exposes HTTP endpoints that forward to IDhjService and wrap its results with the base
 * controller's Success or Failure helpers. The picture endpoint first resolves a station to a
 * virtual ID and a process code, then asks the service for picture data. The visit endpoint
 * records a result together with the logged-in user's name. Two list endpoints return processes
 * and the workstations filtered by area, line and process.
 */
using System;
using System.Collections.Generic;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Application.Services.IService.IProduction;
using WebMes_L8.Application.Services.Service.Production;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Controllers.Production
{
    [ApiController]
    public class DhjController : BaseController
    {
        private IDhjService _dhjService;
        public DhjController(IDhjService dhjService)
        {
            this._dhjService = dhjService;

        }

        [HttpPost]
        [Route("api/dhjPic/getDhjPic")]
        public IActionResult GetDhjPic(DHJRequest request)
        {

            string vid = string.Empty;

            // The station is checked before GetVid because both the vid lookup and the
            // process-code lookup are keyed on it.
            if (request.station.IsEmpty())
                return this.Failure("未获取到机台");

            vid = _dhjService.GetVid(request.station);
            if (vid.IsEmpty())
                return this.Failure("未获取到虚拟ID");
          // The station is used twice: once to get the vid above and once here for the process
          // code.
          DhjService.DhjPic dhjPic=   _dhjService.GetDhjPic(vid, _dhjService.GetProcessCodeByStation(request.station));

            // The service reports errors through dhjPic.message rather than by throwing, so any
            // non-null message turns the reply into a Failure.
            if (dhjPic.message.NotNull())
            {
                return this.Failure(dhjPic.message);
            }
            
            return Success(dhjPic);
        }


        [HttpPost]
        [Route("api/dh/twodhvisit")]
        public IActionResult TwoDHvisit(QCRequest request)
        {
            var areacode = request.areacode; 
            var line = request.line;
            var vid = request.vid;
            var result = request.result;
            // The person code comes from the authenticated user, not from the request body.
            var personcode = this.UserName;
            if (areacode.IsEmpty() || line.IsEmpty())
                return this.Failure("请检查车间和线别");

            if (vid.IsEmpty())
                return this.Failure("未获取到虚拟id");
            var res = _dhjService.InserttwoDhvisit(vid, areacode,line, result, personcode);
            // An empty string from the service means success; any other text is passed to the
            // client as the error.
            if (res != "")
                return this.Failure(res);

            return this.Success();
        }



        [HttpGet]
        [Route("api/dh/getProcessList")]
        public IActionResult GetProcessList()
        {
            // Service exceptions become a Failure that carries the exception message.
            try
            {
                List<df_processes> res = _dhjService.getProcessList();
                return this.Success(res);
            }
            catch (Exception ex)
            {
                return this.Failure(ex.Message);
            }
        }

        [HttpGet]
        [Route("api/dh/getWksList")]
        public IActionResult GetWksList(string area, string line,string process)
        {
            try
            {
                // Area, line and process are passed to the service unchecked, even when empty.
                List<config_workstation> res = _dhjService.GetWksList(area,line,process);
                return this.Success(res);
            }
            catch (Exception ex)
            {
                return this.Failure(ex.Message);
            }
        }
        public class AreaRequest
        {
            public string areacode { get; set; }

            public string line { get; set; }


        }
        /// <summary>
        /// This is the body of TwoDHvisit; result is passed to the service unchanged.
        /// </summary>
        public class QCRequest
        {
            public string vid { get; set; }

            public string areacode { get; set; }

            public string line { get; set; }

            public string result { get; set; }
        }

        public class DHJRequest
        {
            public string station { get; set; }
        }
    }

    
}

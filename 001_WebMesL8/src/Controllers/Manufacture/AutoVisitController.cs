/*
 * Exposes one GET endpoint that returns the active workstation configurations for process codes
 * M10, M15 and M45. It loads every row from the workstation repository, filters them in memory,
 * sorts them by wks_id and passes the list to the base controller's Success wrapper.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using System;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using System.Linq;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Controllers.Manufacture
{
    public class AutoVisitController : BaseController
    {
        IAutoVisitRepository AutoVisitRepository;
        IConfigWorkStationRepository ConfigWorkStationRepository;
        public AutoVisitController(IAutoVisitRepository autoVisit, IConfigWorkStationRepository configWorkStation)
        {
            this.AutoVisitRepository = autoVisit;
            this.ConfigWorkStationRepository = configWorkStation;
        }

        /// <summary>
        /// 只查找M10和M15和M45的工站
        /// </summary>
        /// <returns></returns>
        [HttpGet("api/AutoVisit/ListWorkstation")]
        public IActionResult ListWorkstation()
        {
            string[] codes = new string[] { "M10", "M15", "M45" };
            List<config_workstation> configWorkstations = ConfigWorkStationRepository.GetAllList();
            configWorkstations = configWorkstations.Where(x => x.active_flag == 1).ToList();
            // Array.IndexOf returns -1 for a code not in the array, so only exact, case-sensitive
            // matches are kept, and a null process_code is dropped.
            configWorkstations = configWorkstations.Where(x => Array.IndexOf(codes, x.process_code) > -1).ToList();
            // Sorts in place using culture-sensitive string.Compare.
            configWorkstations.Sort(delegate (config_workstation a, config_workstation b) {
                return string.Compare(a.wks_id, b.wks_id);
            });
            return Success(configWorkstations);
        }
    }
}

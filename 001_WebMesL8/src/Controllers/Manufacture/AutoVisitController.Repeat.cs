/*
 * Serves one GET endpoint that lists workstation configurations: it loads every configuration,
 * keeps the active rows whose process code is M10, M15 or M45, and sorts them by workstation id.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.ISystem;


namespace WebMes_L8.Controllers.Manufacture
{
  public class AutoVisitController : BaseController
  {

    private IAutoVisitRepository AutoVisitRepository;
    private IConfigWorkStationRepository ConfigWorkStationRepository = null;
    public AutoVisitController(IAutoVisitRepository autoVisit, IConfigWorkStationRepository configWorkStation)
    {
      AutoVisitRepository = autoVisit;
      ConfigWorkStationRepository = configWorkStation;
    }

    [HttpGet("api/AutoVisit/ListWorkstation")]
    public IActionResult ListWorkstation()
    {
      string[] codes = { "M10", "M15", "M45" };

      var query = ConfigWorkStationRepository.GetAllList();
      query = query.Where(x => x.active_flag == 1).ToList();
      // Array.IndexOf returns -1 when process_code is not one of the three codes, and also when it
      // is null, so those rows are dropped.
      query = query.Where(x => { return Array.IndexOf(codes, x.process_code) > -1; }).ToList();

      // String.Compare places a null wks_id ahead of every non-null id.
      query.Sort((config_workstation a, config_workstation b) => { return String.Compare(a.wks_id, b.wks_id); });
      return Success(query);
    }
  }
}

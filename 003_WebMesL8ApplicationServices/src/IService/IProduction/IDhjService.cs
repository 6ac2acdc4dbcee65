/*
 * Declares station lookups. GetVid and GetProcessCodeByStation each map a station string to a
 * value, and GetDhjPic takes a vid and a process code and returns DhjPic, a type nested in the
 * statically imported DhjService.
 */
using System.Collections.Generic;
using static WebMes_L8.Application.Services.Service.Production.DhjService;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.IService.IProduction
{
    public interface IDhjService
    {
        DhjPic GetDhjPic(string vid, string processCode);

        string GetProcessCodeByStation(string station);

        string GetVid(string station);

        string InserttwoDhvisit(string vid, string area_code,string line, string result, string createuser);
        List<df_processes> getProcessList();

        List<config_workstation> GetWksList(string area, string line, string process);
    }
}

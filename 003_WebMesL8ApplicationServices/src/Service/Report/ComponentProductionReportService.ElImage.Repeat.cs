/*
 * Looks up a single EL history row for a serial number and process code and returns it as a
 * dynamic object. QueryImageSql appends one optional equality filter per non-empty argument to a
 * fixed SELECT over the el_hist table in the mes_level2_iface database. It then runs the text
 * through _elHistControlRepository.GetBySQL and keeps only the first row. The columns read include
 * el_grade, el_path and operator, so the caller gets the stored path along with who graded the
 * record and where.
 */
using WebMes_L8.Application.Helpers;
using WebMes_L8.Application.Helpers.Extensions;
using WebMes_L8.Application.Models.Common;
using WebMes_L8.Application.Models;
using WebMes_L8.Application.Models.Dtos;
using WebMes_L8.Application.Models.Dtos.cimforext;
using WebMes_L8.Application.Models.Dtos.L8;
using WebMes_L8.Application.Models.Requests.cfm;
using WebMes_L8.Application.Models.Requests.sys;
using WebMes_L8.Application.Services.IService.IAccount;
using WebMes_L8.Application.Services.IService.ICfm;
using WebMes_L8.Application.Services.IService.ICimforext;
using WebMes_L8.Application.Services.IService.IFRL8;
using WebMes_L8.Application.Services.IService.IFrl8Sap;
using WebMes_L8.Application.Services.IService.II2iface;
using WebMes_L8.Application.Services.IService.IL8;
using WebMes_L8.Application.Services.IService.ILogService;
using WebMes_L8.Application.Services.IService.IMBWithCimforext;
using WebMes_L8.Application.Services.IService.IMES;
using WebMes_L8.Application.Services.IService.IOplog;
using WebMes_L8.Application.Services.IService.IPDAData;
using WebMes_L8.Application.Services.IService.IPDAIface;
using WebMes_L8.Application.Services.IService.IReport.IComponentProductionReportService;
using WebMes_L8.Application.Services.IService.ISys;
using WebMes_L8.Application.Services.IService.ITools;
using WebMes_L8.Application.Validators.Requests;
using WebMes_L8.Application.Validators.Requests.Account;
using WebMes_L8.Application.Validators.Requests.CFM;
using WebMes_L8.Application.Validators.Requests.SYS;
using WebMes_L8.Infrastructure.Entity.cimforext.keyparts;
using WebMes_L8.Infrastructure.Entity.frl8;
using WebMes_L8.Infrastructure.Entity.frl8.volvoexp;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.loginip;
using WebMes_L8.Infrastructure.Entity.pdaiface;
using WebMes_L8.Infrastructure.Entity.router;
using WebMes_L8.Infrastructure.Entity.s2i;
using WebMes_L8.Infrastructure.Entity.sys;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.cimforext;
using WebMes_L8.Infrastructure.Interfaces.cimforext.keyparts;
using WebMes_L8.Infrastructure.Interfaces.cimforext.woinfoext;
using WebMes_L8.Infrastructure.Interfaces.frl8;
using WebMes_L8.Infrastructure.Interfaces.IAccount;
using WebMes_L8.Infrastructure.Interfaces.IL8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.loginip;
using WebMes_L8.Infrastructure.Interfaces.pdaiface;
using WebMes_L8.Infrastructure.Interfaces.router;
using WebMes_L8.Infrastructure.Interfaces.s2i;
using WebMes_L8.Infrastructure.Interfaces.sys;
using WebMes_L8.Infrastructure.Models.Common;
using WebMes_L8.Infrastructure.Models;
using WebMes_L8.Infrastructure.Models.Dtos;
using WebMes_L8.Infrastructure.Models.Dtos.DataManagement;
using WebMes_L8.Infrastructure.Models.Dtos.L8;
using WebMes_L8.Infrastructure.Models.Dtos.PQTime;
using WebMes_L8.Infrastructure.Models.Dtos.Tollgate;
using WebMes_L8.Infrastructure.Models.Requests;
using WebMes_L8.Infrastructure.Models.Requests.aps;
using WebMes_L8.Infrastructure.Models.Requests.DataManagement;
using WebMes_L8.Infrastructure.Models.Requests.Fx;
using WebMes_L8.Infrastructure.Models.Requests.L8;
using WebMes_L8.Infrastructure.Models.Requests.router;
using WebMes_L8.Infrastructure.Models.Requests.volvoexp;
using WebMes_L8.Infrastructure.Persistence.Volvoexp;
using WebMes_L8.Infrastructure.Services;
using WebMes_L8.Infrastructure.Services.Helper.Excels;
using WebMes_L8.Infrastructure.Services.Plugins;
using WebMes_L8.Infrastructure.Services.Reports.frl8;
using WebMes_L8.Infrastructure.Services.Reports.frl8.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace WebMes_L8.Application.Services.Service.Report
{
    /// <summary>
    /// 元件工序报表
    /// </summary>


    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// 返回照片
        /// </summary>
        public dynamic QueryImageSql(string serialnum, string processcode)
        {
            // The filter fragment starts empty and is only ever appended to, so each non-empty
            // argument adds exactly one " and ..." clause after the "where 1=1" base.
            string aSql = string.Empty;

            // A null or empty serial number adds no condition; with both arguments empty the query
            // has no filter and returns whichever row comes first from the whole table.
            if (!string.IsNullOrEmpty(serialnum))
            {
                // Doubling single quotes keeps a value that contains one inside the literal, e.g.
                // serial AB'1 becomes [serial_nbr] = 'AB''1'.
                aSql = aSql + " and [serial_nbr] = '" + serialnum.Replace("'", "''") + "'  ";
            }

            // The process code is filtered independently of the serial number, so either can be
            // supplied alone to narrow the search.
            if (!string.IsNullOrEmpty(processcode))
            {
                aSql = aSql + " and [process_code] = '" + processcode.Replace("'", "''") + "'  ";
            }

            // "where 1=1" lets every optional clause begin with "and" regardless of which ones
            // were added. With no ORDER BY, which matching row comes first is left to the database
            // when several rows share a serial and process code.
            string iSql = " SELECT  [serial_nbr],[wks_id],[wks_visit_date] ,[el_grade] ,[process_code],[el_path] ,[operator] FROM [mes_level2_iface].[dbo].[el_hist] where 1=1 " + aSql;

            // The null-conditional operator returns null when GetBySQL yields null, and
            // FirstOrDefault returns null when no row matches, so callers must handle a null
            // result.
            dynamic returnValue = _elHistControlRepository.GetBySQL(iSql)?.FirstOrDefault();
            return returnValue;
        }
    }
}

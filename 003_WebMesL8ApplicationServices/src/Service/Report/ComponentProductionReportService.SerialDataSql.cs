/*
 * Builds SQL Server query text that looks up one serial number's assembly record together with its
 * EL and IV station visits.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using RestSharp;
using ValidationResult = FluentValidation.Results.ValidationResult;
using WebMes_L8.Application.Services.IService.IReport;
using Apewer;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.SqlClient;
using Microsoft.AspNetCore.Http;

namespace WebMes_L8.Application.Services.Service.Report
{
    public partial class ComponentProductionReportService : IComponentProductionReportService
    {
        /// <summary>
        /// Only returns the text. A null serial leaves safeSerial null, which concatenates as
        /// empty, so the query then compares against ''.
        /// </summary>
        public static string QuerySql2(string serialnum)
        {
            // Doubles each single quote so the value stays inside one string literal, e.g. AB'1
            // becomes AB''1.
            var safeSerial = serialnum?.Replace("'", "''");
            // The process_code filter on joined table b drops serials with no HEL row in el_hist.
            // Rows come back newest IV visit first.
            return "select top 100000 a.serial_nbr,b.wks_id as elwks,b.wks_visit_date eldate,c.wks_id as ivwks,c.wks_visit_date as ivdate\r\nfrom mes_main.dbo.assembly_status a\r\nLEFT JOIN mes_level2_iface.dbo.el_hist b\r\non a.serial_nbr = b.serial_nbr\r\nLEFT JOIN mes_level2_iface.dbo.iv_hist c\r\non c.serial_nbr = a.serial_nbr\r\nwhere b.process_code = 'HEL' and (a.serial_nbr is not null or a.serial_nbr != '') and a.serial_nbr='" + safeSerial + "'\r\norder by c.wks_visit_date desc";
        }

    }
}

/*
 * Provides a plain-text endpoint for outside callers that records a laminate scan by running a
 * stored procedure on the main MES database with the barcode and scanner id. It replies "OK" on
 * success and "Error: " followed by the exception text on any failure.
 */
using System;
using Apewer;
using Apewer.Source;
using Microsoft.AspNetCore.Mvc;
using static NPOI.HSSF.Util.HSSFColor;

namespace WebMes_L8.Controllers.Manufacture;

/// <summary>
/// 提供给外部单位调用的服务
/// </summary>
[ApiController]
public class ServiceCyController : BaseController
{
    [HttpGet, Route("/api/ServiceCY/InsertLaminateInfoL8")]
    public IActionResult InsertlaminateinfoL8(string barcode,string scanner)
    {
        try
        {
            using var mes = Config.MesMain();
            var sql = "EXEC dbo.sp_insertlaminateinfo @v_serial = @serial, @v_scannerid = @scanner";
            // The values go in as SQL parameters, and a missing barcode or scanner is sent as an
            // empty string instead of null.
            var parameters = new global::System.Data.IDataParameter[]
            {
                new global::System.Data.SqlClient.SqlParameter("@serial", barcode ?? ""),
                new global::System.Data.SqlClient.SqlParameter("@scanner", scanner ?? ""),
            };
            var execute= mes.Execute(sql, parameters);
            // An unsuccessful execution is thrown as a SqlException, so it reaches the same catch
            // as a connection error and is reported as text.
            if (!execute.Success)
                throw new SqlException(execute);
            return TextResult($"OK", "text/plain; charset=utf-8");
        }
        catch(Exception ex)
        {
            return TextResult("Error: " + ex.ToString(), "text/plain; charset=utf-8");
        }
    }
}

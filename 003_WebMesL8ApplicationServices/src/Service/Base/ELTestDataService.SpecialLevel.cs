/*
 * Maps an environment temperature and a surface temperature to a level name by scanning a list of
 * dynamic range rows, each with Min, Max, a boundary pattern in Value and a result in Gear. The
 * first row whose range holds both temperatures wins. If no row matches, or an error is thrown,
 * "other" is returned.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.Record;
using NPOI.SS.Formula.Functions;
using OfficeOpenXml;
using OfficeOpenXml.Table;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Domain;
using WebMes_L8.Application.Services.IService;
using WebMes_L8.Application.Services.IService.IEL;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        /// <summary>
        /// Both temperatures must fall inside the same row's range. For example, with Min 20 and
        /// Max 30, env 25 and surf 30 match "≤Temp≤" but not "≤Temp&lt;".
        /// </summary>
        public string GetSerialSpecialLevel(dynamic env, dynamic surf, List<dynamic> data)
        {
            // Default result kept when no row matches.
            string speciallevel = "other";
            bool matched = false;
            try
            {
                foreach (dynamic i in data)
                {
                    // The Value string sets which ends of the range are inclusive: ≤ includes the
                    // bound and < excludes it.
                    if (i.Value as string == "≤Temp≤")
                    {
                        if (env >= i.Min && env <= i.Max &&
                        surf >= i.Min && surf <= i.Max)
                        {
                            // A matching row with a null Gear still counts as a match and yields
                            // "other".
                            speciallevel = i?.Gear ?? "other";
                            matched = true;
                        }
                    }
                    else if (i.Value as string == "<Temp<")
                    {
                        if (env > i.Min && env < i.Max &&
                        surf > i.Min && surf < i.Max)
                        {
                            speciallevel = i?.Gear ?? "other";
                            matched = true;
                        }
                    }
                    else if (i.Value as string == "≤Temp<")
                    {
                        if (env >= i.Min && env < i.Max &&
                        surf >= i.Min && surf < i.Max)
                        {
                            speciallevel = i?.Gear ?? "other";
                            matched = true;
                        }
                    }
                    else if (i.Value as string == "<Temp≤")
                    {
                        if (env > i.Min && env <= i.Max &&
                        surf > i.Min && surf <= i.Max)
                        {
                            speciallevel = i?.Gear ?? "other";
                            matched = true;
                        }
                    }
                    else
                    {
                        // Rows with any other Value pattern never match and are passed over.
                        matched = false;
                    }
                    // Stopping at the first match gives earlier rows priority over later
                    // overlapping ones.
                    if (matched)
                    {
                        break;
                    }
                }

                return speciallevel;
            }
            catch (Exception ex)
            {
                // Errors from the dynamic member access or comparisons are logged and not
                // rethrown, so the caller still gets a string.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace, Array.Empty<object>());
                return speciallevel;
            }
        }
    }
}

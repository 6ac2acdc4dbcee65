/*
 * Picks a gear label for a pair of temperatures from a list of range rules, all bound at run time
 * through dynamic. Rules are checked in list order, and the first whose range holds both
 * temperatures supplies the label; with no match or a runtime error the result is "other".
 */
using WebMes_L8.Application.Dto;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Core.Entities.Base;
using WebMes_L8.Core.Entities.EL_Test;
using WebMes_L8.Core.Interfaces;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using static WebMes_L8.Application.Helpers.SERIAL_SPECIAL_LEVELHelper;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        public string GetSerialSpecialLevel(dynamic env, dynamic surf, List<dynamic> data)
        {
            // Returned unchanged when data is empty or no rule matches.
            string resultString = "other";
            bool bExit = false;
            try
            {
                foreach (var item in data)
                {
                    // Value names which range ends are inclusive; a rule whose Value is none of
                    // the four forms is skipped.
                    switch (item.Value as string)
                    {
                        case "≤Temp≤":
                            // Both env and surf must fall inside the same range. Example: with Min
                            // 20 and Max 25, env 25 and surf 22 match here but fail the "≤Temp<"
                            // case.
                            if (env >= item.Min && env <= item.Max && (surf >= item.Min && surf <= item.Max))
                            {
                                resultString = item?.Gear ?? "other";
                                bExit = true;
                            }

                            break;

                        case "<Temp<":
                            if (env > item.Min && env < item.Max && (surf > item.Min && surf < item.Max))
                            {
                                resultString = item?.Gear ?? "other";
                                bExit = true;
                            }

                            break;

                        case "≤Temp<":
                            if (env >= item.Min && env < item.Max && (surf >= item.Min && surf < item.Max))
                            {
                                resultString = item?.Gear ?? "other";
                                bExit = true;
                            }

                            break;

                        case "<Temp≤":
                            if (env > item.Min && env <= item.Max && (surf > item.Min && surf <= item.Max))
                            {
                                resultString = item?.Gear ?? "other";
                                bExit = true;
                            }

                            break;

                        default:
                            bExit = false;
                            break;
                    }

                    // Stops at the first match, so earlier rules win over later overlapping ones.
                    if (bExit)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed dynamic comparison or member lookup ends the loop, and the method still
                // returns "other".
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return resultString;
        }
    }
}

/*
 * Fetches the segment rows for a code rule, work order and type from the code-section repository,
 * then turns each row into an anonymous object. Rows are read as dynamic, so field names are bound
 * only at run time, and a missing field fails when its row is reached. The remark for each segment
 * comes from the source value, then the stored remark, then an asterisk mask.
 */
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Application.Services.IService.WebMes;
using WebMes_L8.Application.SystemModels.InputModels;
using WebMes_L8.Application.SystemModels.InputModels.WebMes;
using WebMes_L8.Application.SystemModels.OutputModels;
using WebMes_L8.Application.SystemModels.OutputModels.WebMes;
using WebMes_L8.Core.Page;
using WebMes_L8.Core.Utility;
using WebMes_L8.Core;
using WebMes_L8.Infrastructure.Repositories;
using AutoMapper;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using WebMes_L8.Infrastructure.ORM;
using WebMes_L8.Application.SystemModels.InputModels.Form;
using WebMes_L8.Core.ResultVM;
using Apewer;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService : IWorkOrderSettingService
    {
        public List<object> GetRuleDetailList(string codeRule, string workOrder, string type)
        {
            // Created before the try so rows already added survive an exception and are still
            // returned.
            List<object> rule = new List<object>();
            try
            {
                // The cast expects the repository to return a List of dynamic; any other type
                // throws here and the result stays empty.
                List<dynamic> Rules = (List<dynamic>)_codeSectionRepository.GetRuleList(codeRule, workOrder, type);
                Rules.ForEach(x =>
                {
                    // The mask has one asterisk per unit of segment length, so a length of 4 gives
                    // "****" and a length of zero gives an empty mask.
                    StringBuilder str = new StringBuilder();
                    for (int i = 0; i < x.CodeSection_Lenght; i++)
                    {
                        str.Append("*");
                    }
                    // Only the exact empty string takes the else branch; any other value has its
                    // string form used as the remark.
                    if (x.sourceValue != "")
                    {
                        rule.Add(new
                        {
                            Id = x.id,
                            SourceId = x.sourceId,
                            CodeSectionCode = x.CodeSection_Code,
                            CodeSectionDesc = x.CodeSection_Decs,
                            Remark = x.sourceValue.ToString(),
                            SourceValue = x.sourceValue,
                            SourceDesc = x.sourceDesc,
                            CodeSectionLenget = x.CodeSection_Lenght,
                            CodeSectionChange = x.CodeSection_Change,
                            CodeCategory = x.CodeCategory,
                            Container_Complete = x.container_complete,
                            operation = string.IsNullOrEmpty(x.operation) ? "" : x.operation,
                            replace = string.IsNullOrEmpty(x.replace) ? "" : x.replace
                        });
                    }
                    else
                    {
                        // With no source value, the stored remark is kept unless its string form
                        // is empty, and then the mask stands in; in both branches operation and
                        // replace become empty strings when null or empty.
                        rule.Add(new
                        {
                            Id = x.id,
                            SourceId = x.sourceId,
                            CodeSectionCode = x.CodeSection_Code,
                            CodeSectionDesc = x.CodeSection_Decs,
                            Remark = string.IsNullOrEmpty(x.remark.ToString()) ? str.ToString() : x.remark,
                            SourceValue = x.sourceValue,
                            SourceDesc = x.sourceDesc,
                            CodeSectionLenget = x.CodeSection_Lenght,
                            CodeSectionChange = x.CodeSection_Change,
                            CodeCategory = x.CodeCategory,
                            Container_Complete = x.container_complete,
                            operation = string.IsNullOrEmpty(x.operation) ? "" : x.operation,
                            replace = string.IsNullOrEmpty(x.replace) ? "" : x.replace
                        });
                    }
                });
            }
            catch (Exception e)
            {
                // Logs the message with the stack trace and does not rethrow, so callers cannot
                // tell a failure from a rule with no segments.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }
            return rule;
        }
    }
}

/*
 * Turns the code-rule rows that the repository returns for a rule, work order and type into a list
 * of anonymous objects, one per row, in the repository's order. Each entry copies the row's
 * fields, fills the display remark from the source value, the stored remark or a run of asterisks,
 * and maps null operation and replace values to empty strings. Any exception is logged, not
 * rethrown, and the entries built so far are returned.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService : IWorkOrderSettingService
    {
        /// <summary>
        /// The three arguments are passed unchanged to the repository query; the result is a list
        /// of objects, so callers only see the fields through serialization or reflection.
        /// </summary>
        public List<object> GetRuleDetailList(string codeRule, string workOrder, string type)
        {
            List<object> result = new List<object>();

            try
            {
                _codeSectionRepository.GetRuleList(codeRule, workOrder, type).ForEach(x =>
                {
                    // Builds a mask with one asterisk per unit of section length, so a length of 4
                    // gives "****" and a length of zero or less gives an empty string.
                    global::System.Text.StringBuilder stars = new global::System.Text.StringBuilder();

                    for (int i = 0; i < x.CodeSection_Lenght; i++)
                    {
                        stars.Append("*");
                    }

                    // With an empty source value, the stored remark is kept if it has text;
                    // otherwise the asterisk mask stands in, so a length-3 section with no remark
                    // shows "***".
                    if (x.sourceValue == "")
                    {

                        result.Add(new
                        {
                            id = x.id,
                            sourceId = x.sourceId,
                            CodeSection_Code = x.CodeSection_Code,
                            CodeSection_Decs = x.CodeSection_Decs,
                            remark = String.IsNullOrEmpty(x.remark.ToString()) ? stars.ToString() : x.remark,
                            sourceValue = x.sourceValue,
                            sourceDesc = x.sourceDesc,
                            CodeSection_Lenght = x.CodeSection_Lenght,
                            CodeSection_Change = x.CodeSection_Change,
                            CodeCategory = x.CodeCategory,
                            container_complete = x.container_complete,
                            operation = String.IsNullOrEmpty(x.operation) ? "" : x.operation,
                            replace = String.IsNullOrEmpty(x.replace) ? "" : x.replace

                        });
                        

                    }
                    else
                    {
                        // A non-empty source value overrides the stored remark, so sourceValue
                        // "A1" shows as remark "A1".
                        result.Add(new
                        {
                            id = x.id,
                            sourceId = x.sourceId,
                            CodeSection_Code = x.CodeSection_Code,
                            CodeSection_Decs = x.CodeSection_Decs,
                            remark = x.sourceValue.ToString(),
                            sourceValue = x.sourceValue,
                            sourceDesc = x.sourceDesc,
                            CodeSection_Lenght = x.CodeSection_Lenght,
                            CodeSection_Change = x.CodeSection_Change,
                            CodeCategory = x.CodeCategory,
                            container_complete = x.container_complete,
                            operation = String.IsNullOrEmpty(x.operation) ? "" : x.operation,
                            replace = String.IsNullOrEmpty(x.replace) ? "" : x.replace
                        });
                    }
                  

                });
            }
            catch (Exception e)
            {
                // Because the error is swallowed here, the caller gets either an empty list or a
                // partial one, with no sign that a failure occurred.
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }



            return result;
        }
    }
}

/*
 * Builds one anonymous-object row per segment that the repository returns for a code rule, copying
 * its fields and giving blank remark, operation and replace values defaults. All rows go into a
 * single list, which is returned even after an error is logged.
 */
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using System;
using System.Collections.Generic;
using System.Text;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService : IWorkOrderSettingService
    {
        public List<dynamic> GetRuleDetailList2(string codeRule)
        {
            List<dynamic> result = new List<dynamic>();
            try
            {
                _codeSectionRepository.GetRuleList2(codeRule)
                    .ForEach(x =>
                    {
                        // One asterisk per unit of length, so a length of 4 gives "****"; a length
                        // of zero or less leaves it empty.
                        StringBuilder _static = new StringBuilder();
                        for (int i = 0; i < x.CodeSection_Lenght; i++)
                        {
                            _static.Append("*");
                        }
                        // Remark falls back to the placeholder only when its text is null or
                        // empty, while operation and replace fall back to an empty string.
                        result.Add(new
                        {
                            Id = x.id,
                            CodeSectionCode = x.CodeSection_Code,
                            CodeSectionDesc = x.CodeSection_Decs,
                            Remark = string.IsNullOrEmpty(x.remark.ToString()) ? _static.ToString() : x.remark,
                            SourceId = x.source_id,
                            SourceValue = x.source_value,
                            SourceDesc = x.source_desc,
                            CodeSectionLenget = x.CodeSection_Lenght,
                            startfrom = x.startfrom,
                            codeSqlString = x.Sqlstring,
                            CodeSectionChange = x.CodeSection_Change,
                            operation = string.IsNullOrEmpty(x.operation) ? "" : x.operation,
                            replace = string.IsNullOrEmpty(x.replace) ? "" : x.replace,
                        });
                    });
            }
            catch (Exception ex)
            {
                // Rows added before the failure stay in the result, so the returned list can be
                // partial.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return result;
        }
    }
}

/*
 * Builds one segment of a generated code from the current work order's sequence number. It looks
 * up the work order given by _model.WorkOrder through the repository and takes the part of
 * workSeqNbr after the first "-". It then keeps that part's last CodeSection_Lenght characters, or
 * left-pads it with zeros to that length.
 */
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using AutoMapper;
using Newtonsoft.Json;

namespace WebMes_L8.Application.Utils
{
    public partial class CodeGenerate
    {
        // 获取工单次数模块 将规则中的{WOSEQ_LENGHT}替换成工单次数
        private string GetWorkOrderSequence(dynamic rule)
        {
            // An empty string is returned when the rule length is zero or negative or the remark
            // is empty; the remark's content is only tested for emptiness.
            string result = "";
            if (rule.CodeSection_Lenght <= 0)
            {
                return result;
            }
            else
            {
                if (string.IsNullOrEmpty(rule.remark))
                {
                    return result;
                }
                else
                {
                    //获取工单类型          
                    List<New_WorkOrder_info> workOrderList = _workOrderInfoRepository.GetWorkOrderInfoByWo(_model.WorkOrder);
                    // 把第一个工单取出来
                    New_WorkOrder_info workOrder = workOrderList.FirstOrDefault();

                    // The count check runs before workOrder is used, so the null that
                    // FirstOrDefault gives for an empty list is never dereferenced.
                    if (workOrderList.Count == 0)
                    {
                        // 抛出异常
                        throw new Exception(Lang.KH2(21171, "未获取到工单【{0}】的信息", _model.WorkOrder));
                    }
                    else if (workOrder.workSeqNbr == null || workOrder.workSeqNbr == "")
                    {
                        throw new Exception(Lang.KH2(21172, "工单【{0}】的次数信息为空或null", _model.WorkOrder));
                    }
                    else
                    {
                        // For "A-120-B" this yields "120", the second segment.
                        string workSeqNbr = workOrder.workSeqNbr.Split("-")[1];
                        // Equal lengths take the padding branch, where PadLeft leaves the text
                        // unchanged: length 3 keeps "120", and length 5 gives "00120".
                        if (rule.CodeSection_Lenght < workSeqNbr.Length)
                        {
                            // 1.截取工单次数(如：次数为120 ，长度为2 ，截取后最终得到 20 )
                            result = workSeqNbr.Substring(workSeqNbr.Length - rule.CodeSection_Lenght);
                        }
                        else
                        {
                            // 2.不到进行填充
                            result = workSeqNbr.PadLeft(rule.CodeSection_Lenght, '0');
                        }
                    }
                }
            }
            return result;

        }
    }
}

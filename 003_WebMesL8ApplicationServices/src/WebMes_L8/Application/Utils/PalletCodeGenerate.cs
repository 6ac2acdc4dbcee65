/*
 * Builds a pallet code for the work order named in the assembly record, checking first that the
 * order exists and has packaging code rules. CreatePalletCode stores the three repositories on the
 * instance and then hands off to Create with the rule list, the starting serial number from the
 * first packaging rule config, the shift type and waterCodeLength by reference. The model passed
 * to the constructor is kept on the instance. Each lookup is timed, and the elapsed milliseconds
 * are logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Utils
{
    public partial class PalletCodeGenerate
    {
        private readonly CreateCodeModel _model;
        /// <summary>
        /// 记录MarkingCode第几行
        /// </summary>
        private Dictionary<int, int> _subDic;
        private IWorkOrderRepository _workOrderRepository;

        private IWoAttributeDataRepository _woAttributeDataRepository;
        private IWoAttributeOptionRepository _woAttributeOptionRepository;
        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="model"></param>
        public PalletCodeGenerate(CreateCodeModel model)
        {
            _model = model;
        }
        /// <summary>
        /// 生成卡板码号
        /// </summary>
        /// <param name="workOrderRepository">工单对象</param>
        /// <param name="woAttributeDataRepository"></param>
        /// <param name="woAttributeOptionRepository"></param>
        /// <param name="serial_nbr"></param>
        /// <param name="packType"></param>
        /// <param name="asData"></param>
        /// <param name="shiftType"></param>
        /// <param name="waterCodeLength"></param>
        /// <returns></returns>
        public string CreatePalletCode(IWorkOrderRepository workOrderRepository,
            IWoAttributeDataRepository woAttributeDataRepository,
            IWoAttributeOptionRepository woAttributeOptionRepository,
            string serial_nbr, int packType, assembly_status asData,string shiftType, out int waterCodeLength)
        {
           // Assigned up front because it is passed by ref to Create, which needs it definitely
           // assigned; it also gives a defined value on every path.
           waterCodeLength = 0;

            // timeK and timeP are checkpoints: each log entry records the milliseconds since the
            // previous checkpoint, and timeK then moves forward.
            DateTime timeK, timeP = DateTime.Now;
            timeK = DateTime.Now;

            _workOrderRepository = workOrderRepository;
            
            _woAttributeDataRepository = woAttributeDataRepository;
            _woAttributeOptionRepository = woAttributeOptionRepository;


            string Workorder = asData.ex_workorder;
            ///为空时，抛出异常结束
            if (string.IsNullOrEmpty(Workorder))
            {
                // A blank work order makes callers see a NullReferenceException, while an unknown
                // one gives a plain Exception.
                throw new NullReferenceException(Lang.KH2(40001L, "请输入工单号"));
            }

            ///如果找不到work_order在抛出异常
            wo_mfg woItem = _workOrderRepository.QuerySingle(x => x.workorder == Workorder);
            if (woItem == null)
            {
                throw new Exception(Lang.KH2(50622L, "未找到对应工单"));
            }
            timeP = DateTime.Now;
            Logger.Write("CreatePalletCode", "寻找工单号。", $"{(int)(timeP - timeK).TotalMilliseconds} ms");
            timeK = timeP;
           

            ///查找编码规则
            List<object> packRuleList = _workOrderRepository.GetWorkOrderPackRuleCode(Workorder);
            // Both a null list and an empty list stop generation here.
            if (packRuleList == null || !packRuleList.Any())
            {
                throw new Exception("未检测到工单[" + Workorder + "]的包装编码规则，请到[工单开立]-[编码规则配置]-[包装规则属性]中配置");
            }
            timeP = DateTime.Now;
            Logger.Write("CreatePalletCode", "寻找工单的包装编码规则。", $"{(int)(timeP - timeK).TotalMilliseconds} ms");

            int startingSerialNbr = 0;
            
            List<rule_CodeRuleConfig> configs = _workOrderRepository.GetWorkOrderRule(Workorder);
            if (configs.Count() != 0)
            {
                // Only configs whose CodingRule_Type is the packaging type count, and only the
                // first of them is read.
                IEnumerable<rule_CodeRuleConfig> list = configs.Where(x => x.CodingRule_Type == "包装");
                if (list.Count() != 0)
                {
                    // An empty string and null both give 0; "100" gives 100; non-numeric text
                    // makes Convert.ToInt32 throw a FormatException.
                    if (list.First().StartingSerialNbr =="")
                    {
                        startingSerialNbr = 0;
                    }
                    else
                    {
                        startingSerialNbr = Convert.ToInt32(list.First().StartingSerialNbr ?? "0");
                    }
                }
            }
            return Create(packRuleList, serial_nbr, packType, asData, startingSerialNbr, shiftType, ref waterCodeLength);
        }
    }
}

/*
 * Validates a barcode-generation request for a work order and returns the generated barcode
 * strings. The constructor stores the request model and two repositories. CreateCode receives the
 * work-order repository on each call and keeps it in a field, loads the work order, checks its
 * attributes and remaining quantity, then branches on the model's CreateType. The normal type
 * hands the work order's coding rules to Create. The contract type pads the begin and end serial
 * codes in the model, rejects duplicates and builds the list with GetBarCodeList.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Utils
{
    /// <summary>
    /// 编码生成组件
    /// </summary>
    public partial class CodeGenerate
    {
        private readonly CreateBarCodeModel _model;
        private Dictionary<int, int> _subDic;
        /// <summary>
        /// Set only inside CreateCode, not by the constructor, so it is null until CreateCode has
        /// run.
        /// </summary>
        private IWorkOrderRepository _workOrderRepository;
        private IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IWorkOrderInfoRepository _workOrderInfoRepository;
        public CodeGenerate(CreateBarCodeModel model,
            IAssemblyStatusRepository assemblyStatusRepository,
            IWorkOrderInfoRepository workOrderInfoRepository)
        {
            _model = model;
            _assemblyStatusRepository = assemblyStatusRepository;
            _workOrderInfoRepository = workOrderInfoRepository;
        }

        /// <summary>
        /// 编码生成器
        /// </summary>
        /// <param name="workOrderRepository"></param>
        /// <param name="moduleIdentifier">瓦楞纸标识码</param>
        /// <param name="productionLine"></param>
        /// <param name="solarCellIdentifier">电池片标识码</param>
        /// <param name="waterCodeLength"></param>
        /// <returns>生成后的条码集合</returns>
        public List<string> CreateCode(IWorkOrderRepository workOrderRepository, string moduleIdentifier, string productionLine,
            string solarCellIdentifier, out int waterCodeLength)
        {
            // The out value must be set before any throw or return. It stays 0 for request types
            // that reach the final empty return.
            waterCodeLength = 0;
            this._workOrderRepository = workOrderRepository;
            string workOrder = _model.WorkOrder;
            int createCount = _model.CreateCount;
            if (string.IsNullOrEmpty(workOrder))
            {
                throw new NullReferenceException(Lang.KH2(40366, "请输入工单号"));
            }

            // Looks the order up by an exact match on its work order number; no match throws
            // below.
            var mfg = _workOrderRepository.QuerySingle(x => x.workorder == workOrder);
            if (mfg == null)
            {
                throw new Exception(Lang.KH2(50622, "未找到对应工单"));
            }
            
            // The color and cell-count checks apply only while no serials exist yet (sn_qty == 0).
            // Once any have been generated, missing values are accepted.
            if (string.IsNullOrEmpty(mfg.mod_color) && mfg.sn_qty==0)
            {
                throw new Exception("请先维护工单属性-组件颜色");
            }
            if (string.IsNullOrEmpty(mfg.cell_qty)&& mfg.sn_qty == 0)
            {
                throw new Exception("请先维护工单属性-电池片数量");
            }

            // The remaining quantity is plan_qty minus sn_qty. With plan 100 and 95 already
            // generated, a request for 6 throws and a request for 5 passes.
            if (createCount > (mfg.plan_qty - mfg.sn_qty))
            {
                throw new Exception(Lang.KH2(21021, "生码数量不得大于剩余数量"));
            }
            #region 新需求生码规则

            if (_model.CreateType == (int)CreateTypeEnum.普通生码)
            {
                List<dynamic> smRuleCode = _workOrderRepository.GetWorkOrderSmRuleCode(workOrder);
                if (smRuleCode == null || !smRuleCode.Any())
                {
                    throw new Exception(Lang.KH2(21022, "未能获取到生码配置信息,请到【工单开立】-【编码规则配置】中进行配置"));
                }

                // Only the first rule row's length is checked. The rows are dynamic, so a missing
                // member fails at runtime with a binder exception.
                if (smRuleCode[0].CodingRule_Length <= 0)
                {
                    throw new Exception(Lang.KH2(21023, "工单生码规则长度为【{0}】,不符合规则,请检查",
                        smRuleCode[0].CodingRule_Length));
                }

                //创建码并返回
                return Create(smRuleCode, workOrder, moduleIdentifier, productionLine, solarCellIdentifier,
                    ref waterCodeLength);
            }
            #endregion

            #region 原来的方法
            
            if (_model.CreateType == (int)CreateTypeEnum.代工生码)
            {
                // Reports the model's serial length to the caller through the out parameter.
                waterCodeLength = _model.WaterCodeLength;
                var prefix = _model.Prefix ?? "";
                string suffix = _model.Suffix ?? "";

                // With WaterCodeLength 5, a begin code of "42" becomes "00042", while "123456"
                // throws. The padded value is written back into the model so the later steps use
                // it.
                if (_model.BeginWaterCode.Length != _model.WaterCodeLength)
                {
                    if (_model.BeginWaterCode.Length > _model.WaterCodeLength)
                    {
                        throw new Exception(Lang.KH2(21025, "起始流水码位数不符"));
                    }
                    else
                    {
                        //不足需要补齐
                        _model.BeginWaterCode = _model.BeginWaterCode.PadLeft(_model.WaterCodeLength, '0');
                    }
                }

                // Applies the same length rule to the end code as to the begin code.
                if (_model.EndWaterCode.Length != _model.WaterCodeLength)
                {
                    if (_model.EndWaterCode.Length > _model.WaterCodeLength)
                    {
                        throw new Exception(Lang.KH2(21027, "结束流水码位数不符"));
                    }
                    else
                    {
                        //不足需要补齐
                        _model.EndWaterCode = _model.EndWaterCode.PadLeft(_model.WaterCodeLength, '0');
                    }
                }

                //检查重码
                if (CheckDuplicate(prefix, suffix, _model.WaterCodeLength, _model.BeginWaterCode, _model.EndWaterCode))
                {
                    throw new Exception(Lang.KH2(21028, "流水码范围存在重码"));
                }

                // Receives the padded begin and end codes, both exactly WaterCodeLength characters
                // long.
                return GetBarCodeList(prefix, suffix, _model.BeginWaterCode, _model.EndWaterCode, _model.WaterCodeLength);
            }

            #endregion


            // Any other CreateType returns an empty list with waterCodeLength still 0.
            return new List<string>();
        }
    }

}

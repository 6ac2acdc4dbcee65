/*
 * Works out the next running number for a work order's serial codes and checks serial ranges for
 * clashes. CreateMaxWaterCode reads the request from _model and validates the work order and its
 * remaining quantity. It then takes the prefix and suffix either from _model or from
 * GetPrefixSuffix, asks _assemblyStatusRepository for the highest existing serial, and returns
 * that number plus one. GetMaxWaterCode does a similar lookup through the work order repository.
 * CreateMaxWaterCode stores the repository it is given in _workOrderRepository, the field the
 * other two methods read.
 */
using System;
using System.Collections.Generic;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using Newtonsoft.Json;

namespace WebMes_L8.Application.Utils
{
    public partial class CodeGenerate
    {
        /// <summary>
        /// 生成水码
        /// </summary>
        /// <param name="workOrderRepository"></param>
        /// <returns></returns>
        public string CreateMaxWaterCode(IWorkOrderRepository workOrderRepository)
        {
            string val = "";
            // Kept in the field because GetMaxWaterCode and CheckDuplicate query through
            // _workOrderRepository rather than a parameter.
            _workOrderRepository = workOrderRepository;
            var WorkOrder = _model.WorkOrder;
            var CreateCount = _model.CreateCount;
            var Module_identifier = _model.Module_identifier;
            var Production_line = _model.Production_line;
            var Solar_cell_identifier = _model.Solar_cell_identifier;
            if (string.IsNullOrEmpty(WorkOrder))
            {
                throw new NullReferenceException(Lang.KH2(40001L, "请输入工单号", Array.Empty<string>()));
            }
            WebMes_L8.Infrastructure.Entity.L8.wo_mfg wo_mfg = _workOrderRepository.QuerySingle(x => x.workorder == WorkOrder);
            if (wo_mfg == null)
            {
                throw new Exception(Lang.KH2(50622L, "未找到对应工单", Array.Empty<string>()));
            }
            // Rejects a request larger than what is still unserialized: with plan_qty 100 and
            // sn_qty 95, a CreateCount of 6 throws while 5 passes.
            if (CreateCount > wo_mfg.plan_qty - wo_mfg.sn_qty)
            {
                throw new Exception(Lang.KH2(20843L, "工单条码已生码完毕", Array.Empty<string>()));
            }
            SerialInfo serialInfo = new SerialInfo();
            // For this create type the prefix and suffix come from the request as given and no
            // running-number length check is made; other types derive them from the work order and
            // identifiers.
            if (_model.CreateType == (int)CreateTypeEnum.代工生码)//迁移条码
            {
                serialInfo.Prefix = _model.Prefix;
                serialInfo.Suffix = _model.Suffix;
            }
            else
            {
                serialInfo = GetPrefixSuffix(WorkOrder, Module_identifier, Production_line, Solar_cell_identifier);
                // A WaterCode of 0 is treated as an invalid running-number length, so generation
                // stops here.
                if (serialInfo.WaterCode == 0)
                {
                    throw new Exception(Lang.KH2(50623L, "流水码位数不正确,请检查", Array.Empty<string>()));
                }
            }
            dynamic obj = _assemblyStatusRepository.GetMaxSerialNbr(WorkOrder, serialInfo.Prefix, serialInfo.Suffix);
            // No existing serial for this prefix and suffix, so numbering starts at 1.
            if (obj == null)
            {
                val = "1";
            }
            else
            {
                int res = 0;
                // waterCode is read at runtime from the dynamic result; "0041" parses to 41 and
                // yields "42", unpadded, while a non-numeric value throws.
                if (int.TryParse(obj.waterCode, out res))
                {
                    val = (res + 1).ToString();
                }
                else
                {
                    throw new Exception(Lang.KH2(20844L, "序列号流水码获取异常,请联系管理员", Array.Empty<string>()));
                }
            }
            return val;
        }

        /// <summary>
        /// 获取最大水码值
        /// </summary>
        /// <returns></returns>
        private string GetMaxWaterCode(string prefix, int waterCodeLength, string suffix)
        {
            string Max = string.Empty;
            // This builds a sample serial with the running number set to 1, padded to waterCodeLength
            // digits. For prefix "AB", waterCodeLength 4 and suffix "X" it gives "AB0001X".
            var sampleCode = prefix + "1".PadLeft(waterCodeLength, '0') + suffix;

            Max = _workOrderRepository.GetMaxWaterCode(prefix.Length, waterCodeLength, sampleCode, _subDic);

            // An empty result means no matching serial exists yet, so numbering starts at 1.
            if (string.IsNullOrEmpty(Max))
            {
                return "1";
            }
            else
            {
                // Convert.ToInt32 throws on a non-numeric value; "0099" gives "100", without zero
                // padding.
                return (Convert.ToInt32(Max) + 1).ToString();
            }
        }
        /// <summary>
        /// 检查序列号是否重复
        /// </summary>
        /// <param name="prefix"></param>
        /// <param name="suffix"></param>
        /// <param name="waterCodeLength"></param>
        /// <returns></returns>
        private bool CheckDuplicate(string prefix, string suffix, int waterCodeLength, string beginSeries, string endSeries)
        {
            List<object> list = _workOrderRepository.CheckDuplicate(prefix, suffix, waterCodeLength, beginSeries, endSeries);
            // A null or empty result means no clash, so only a non-empty list reports a duplicate.
            if (list != null && list.Count > 0)
            {
                return true;
            }
            return false;
        }
    }

}

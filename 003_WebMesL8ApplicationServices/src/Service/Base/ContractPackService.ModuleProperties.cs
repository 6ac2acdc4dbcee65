/*
 * Reads module properties for a work order, and the cell colour for a serial, from the MES
 * database. Each lookup builds raw SQL or calls a repository method through
 * _assemblyStatusRepository and copies the first returned row into a SerPropInfo or string. Single
 * quotes in the inputs are doubled before they are embedded in the SQL text.
 */
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ContractPackService : IContractPackService
    {

        /// <summary>
        /// 获取组件的功率分档,最大系统电压,熔丝电流 和 额定功率
        /// </summary>
        /// <param name="v_workorder">工单</param>
        /// <returns></returns>
        public SerPropInfo GetSerialModuleWeight(string v_workorder, string type)
        {
            SerPropInfo item = new SerPropInfo();
            // The left join starts from the attribute option matching type, so a row can come back
            // with a null Code when the work order has no data stored for that option.
            string search = $@"select b.Description,b.Code
                            from [mes_main].[dbo].[WoAttributeOption] a
                            left join (select *
                            from [mes_main].[dbo].[WoAttributeData]
                            where WorkOrder = '{v_workorder?.Replace("'", "''")}') b
                            on a.Id = b.AttributeId
                            where a.Code = '{type?.Replace("'", "''")}' ";

            List<dynamic> moduleWeight = _assemblyStatusRepository.GetAssemblyStatusBySql(search);

            // Only the first row is read. The type string chooses which single SerPropInfo field
            // is filled. An unrecognised type returns an item with no field and no ErrorMsg set.
            if (moduleWeight.Count() != 0)
            {
                if (type == "moduleWeight")
                {
                    item.v_module_weight = moduleWeight[0].Code;
                }
                if (type == "powerChoose")
                {
                    item.v_power_choose = moduleWeight[0].Code;
                }
                if (type == "maxsysVol")
                {
                    item.v_maxsys_vol = moduleWeight[0].Code;
                }
                if (type == "fusCurrent")
                {
                    item.v_fus_current= moduleWeight[0].Code;
                }
                if (type == "safetyGrade")
                {
                    item.v_safety_grade = moduleWeight[0].Code;
                }
            }
            else
            {
                // An empty result returns early with only ErrorMsg set, whatever the type.
                item.ErrorMsg = "未获取到组件重量信息!!!";
                return item;
            }
            return item;
        }

        /// <summary>
        /// 获取组件尺寸
        /// </summary>
        /// <param name="v_workorder"></param>
        /// <returns></returns>
        public SerPropInfo GetSerialModuleSize(string v_workorder)
        {
            SerPropInfo item = new SerPropInfo();
            // The work order is matched to its product configuration through product_code. Because
            // the join is a left join, mod_spec_value is null when no configuration row matches.
            string search = $@"SELECT b.mod_spec_desc,b.mod_spec_value
                      FROM [mes_main].[dbo].[New_WorkOrder_info] a
                      left join mes_main.dbo.config_products b
                      on a.product_code = b.product_code
                      where workorder = '{v_workorder?.Replace("'", "''")}' ";
            List<dynamic> moduleSpec = _assemblyStatusRepository.GetAssemblyStatusBySql(search);

            if (moduleSpec.Count() != 0)
            {
                item.v_module_size = moduleSpec[0].mod_spec_value;
            }
            else
            {
                // An empty result returns with ErrorMsg set and v_module_size left unset.
                item.ErrorMsg = "未获取到组件重量信息!!!";
                return item;
            }
            return item;
        }

        #region 核心料号加色
        public string GetSnCellColor(string sn)
        {
            // The repository row carries the colour as cellColor ("无颜色" when none is recorded).
            dynamic row = _assemblyStatusRepository.GetSnCellColor(sn);
            // A null row yields null instead of throwing.
            return row?.cellColor;
        }
        #endregion
    }
}

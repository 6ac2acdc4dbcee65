/*
 * Reads packing attributes for a work order by building SQL text, running it through
 * _assemblyStatusRepository.GetAssemblyStatusBySql and copying the first row's value into a new
 * SerPropInfo. An empty result sets ErrorMsg and returns early. Otherwise one field is filled: the
 * one chosen by the attribute code, or v_module_size for the size lookup. The two methods are
 * independent and share only the repository.
 */
using System;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Core.Utility.AjaxResult;
using WebMes_L8.Domain.Common;
using WebMes_L8.Domain.Entity.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.ViewModel.Base;
using WebMes_L8.Infrastructure.Data.Base;
using WebMes_L8.Infrastructure.Enum;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ContractPackService : IContractPackService
    {

        public SerPropInfo GetSerialModuleWeight(string v_workorder, string type)
        {
            SerPropInfo serPropInfo = new SerPropInfo();
            // Options come from WoAttributeOption and are left-joined to this work order's data,
            // so an option with no data for the work order still yields a row whose Code is null.
            // Quotes are doubled so the values stay inside the SQL string literals.
            string Sql = $@"select b.Description,b.Code
                            from [mes_main].[dbo].[WoAttributeOption] a
                            left join (select *
                            from [mes_main].[dbo].[WoAttributeData]
                            where WorkOrder = '{v_workorder?.Replace("'", "''")}') b
                            on a.Id = b.AttributeId
                            where a.Code = '{type?.Replace("'", "''")}' ";
            var dr = _assemblyStatusRepository.GetAssemblyStatusBySql(Sql);
            if (dr.Count() == 0)
            {
                serPropInfo.ErrorMsg = "未获取到组件重量信息!!!";
                return serPropInfo;
            }
            else
            {
                // Only the first row is read. Each known code fills its own field, while any other
                // type, such as "weight", returns normally with every field and ErrorMsg left
                // unset.
                if (type == "moduleWeight")
                {
                    serPropInfo.v_module_weight = dr[0].Code;
                }
                if (type == "powerChoose")
                {
                    serPropInfo.v_power_choose = dr[0].Code;
                }
                if (type == "maxsysVol")
                {
                    serPropInfo.v_maxsys_vol = dr[0].Code;
                }
                if (type == "fusCurrent")
                {
                    serPropInfo.v_fus_current = dr[0].Code;
                }
                if (type == "safetyGrade")
                {
                    serPropInfo.v_safety_grade = dr[0].Code;
                }
            }
            return serPropInfo;
        }

        public SerPropInfo GetSerialModuleSize(string v_workorder)
        {
            SerPropInfo serPropInfo = new SerPropInfo();
            // The work order's product_code selects its config_products row; if the product is
            // missing there, a row still comes back with a null mod_spec_value instead of the
            // error.
            string Sql = $@"SELECT b.mod_spec_desc,b.mod_spec_value
                      FROM [mes_main].[dbo].[New_WorkOrder_info] a
                      left join mes_main.dbo.config_products b
                      on a.product_code = b.product_code
                      where workorder = '{v_workorder?.Replace("'", "''")}' ";
            var dr = _assemblyStatusRepository.GetAssemblyStatusBySql(Sql);
            if (dr.Count() == 0)
            {
                serPropInfo.ErrorMsg = "未获取到组件重量信息!!!";
                return serPropInfo;
            }
            else
            {
                serPropInfo.v_module_size = dr[0].mod_spec_value;
            }
            return serPropInfo;
        }

    }
}

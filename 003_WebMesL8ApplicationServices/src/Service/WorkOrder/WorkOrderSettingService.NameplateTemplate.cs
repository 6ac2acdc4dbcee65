/*
 * Wraps two repositories behind one service. Nameplate template codes and their per-model rated
 * values go through _normalGearRepository. Workstation-to-work-order assignments go through
 * _woPackConditionRepository. The nameplate methods catch any exception, log its message and stack
 * trace, and fall back to false, an empty list or an empty string. The assignment methods have no
 * catch and report their outcome as a message string, where an empty string means success. A
 * template code must be stored before rows can be added for it, because AddNamePlateModle copies
 * that code's stored description into every row.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Core;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService :  IWorkOrderSettingService
    {
        /// <summary>
        /// Builds a code record from the two arguments and returns true only when the repository
        /// reports a positive count; zero gives false.
        /// </summary>
        public bool AddNameplateTemplateCode(string system_nmber, string description)
        {
            try
            {
                var model = new config_nameplate_template_code();
                model.system_number = system_nmber;
                model.description = description;

                if(this._normalGearRepository.AddNameplateTemplateCode(model) > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception oEx)
            {
                _logger.LogError(oEx, oEx.Message + "--" + oEx.StackTrace);
                return false;
            }
        }

        public bool AddNamePlateModle(List<nameplateTemplateModel> list)
        {
            try
            {
                // All rows must share one system_number. For example, rows with codes A, A and B
                // give two distinct values, so the whole list is refused and nothing is written.
                // An empty list gives zero values and passes this check, but templateCodeMatch[0]
                // then throws and the catch returns false.
                var templateCodeMatch = list.Select(x => x.system_number).Distinct().ToList();
                if(templateCodeMatch.Count > 1)
                {
                    return false;
                }

                // The code must already be stored. If the lookup comes back empty, no rows are
                // inserted.
                var templateCodeList = this._normalGearRepository.GetNameplateTemplateByCode(templateCodeMatch[0]);

                if(templateCodeList.IsEmpty())
                {
                    return false;
                }

                var insertModel = new List<config_nameplate_template>();

                foreach (var item in list)
                {
                    var templateModel = new config_nameplate_template();
                    templateModel.system_number = item.system_number;
                    // The description comes from the first stored code record through dynamic
                    // binding, not from the input rows, so every row carries the stored
                    // description. If that member cannot be bound, the call fails at run time and
                    // the catch returns false.
                    templateModel.description = ((dynamic)templateCodeList[0]).description;
                    templateModel.model = item.model;
                    templateModel.stc_pmax = item.stc_pmax;
                    templateModel.stc_vmp = item.stc_vmp;
                    templateModel.stc_imp = item.stc_imp;
                    templateModel.stc_voc = item.stc_voc;
                    templateModel.stc_isc = item.stc_isc;
                    templateModel.bifaciality = item.bifaciality;
                    templateModel.bnpi_pmax = item.bnpi_pmax;
                    templateModel.bnpi_vmp = item.bnpi_vmp;
                    templateModel.bnpi_imp = item.bnpi_imp;
                    templateModel.bnpi_voc = item.bnpi_voc;
                    templateModel.bnpi_isc = item.bnpi_isc;
                    templateModel.bsi_isc = item.bsi_isc;
                    templateModel.module_T98_max = item.module_T98_max;
                    templateModel.max_system_voltage = item.max_system_voltage;
                    templateModel.max_series_rating = item.max_series_rating;
                    templateModel.power_sorting = item.power_sorting;
                    templateModel.weight = item.weight;
                    templateModel.dimensions = item.dimensions;
                    templateModel.connector_company = item.connector_company;
                    templateModel.connector_model = item.connector_model;
                    // Every row is stamped with the server's local clock when it is built.
                    templateModel.createTime = DateTime.Now;
                    templateModel.creator = item.creator;
                    insertModel.Add(templateModel);
                }

                // All rows go to the repository in a single call, and the method returns true only
                // for a positive count.
                if(this._normalGearRepository.AddNamePlateModle(insertModel) > 0)
                {
                    return true;
                }
                return false;
            }
            catch(Exception oEx)
            {
                _logger.LogError(oEx, oEx.Message + "--" + oEx.StackTrace);
                return false;
            }
        }

        public bool DeleteNameplateTemplateCode(string system_number)
        {
            try
            {
                // Passes the repository's result through unchanged; any exception becomes false.
                return this._normalGearRepository.DeleteNameplateTemplateCode(system_number); 
            }
            catch (Exception oEx)
            {
                _logger.LogError(oEx, oEx.Message + "--" + oEx.StackTrace);
                return false;
            }
        }

        public bool DeleteNamePlateModle(List<object> list)
        {
            try
            {
                return this._normalGearRepository.DeleteNamePlateModle(list);
            }
            catch (Exception oEx)
            {
                _logger.LogError(oEx, oEx.Message + "--" + oEx.StackTrace);
                return false;
            }
        }

        public List<object> GetNamePlateModle(string wo)
        {
            // Starting with an empty list means a failed lookup returns an empty list rather than
            // null.
            var result = new List<object>();
            try
            {
                result = this._normalGearRepository.GetNamePlateModle(wo);
            }
            catch (Exception oEx)
            {
                _logger.LogError(oEx, oEx.Message + "--" + oEx.StackTrace);
            }
            return result;
        }
        public string GetNamePlateModleNow(string wo)
        {
            // A failed lookup returns an empty string rather than null.
            string result = string.Empty;
            try
            {
                result = this._normalGearRepository.GetNamePlateModleNow(wo);
            }
            catch (Exception oEx)
            {
                _logger.LogError(oEx, oEx.Message + "--" + oEx.StackTrace);
            }
            return result;
           
        }
        /// <summary>
        /// 获取分配机台屏蔽条件
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<distributeWksByWo> GetdistributeWksByWo(string workOrder)
        {
            return  _woPackConditionRepository.GetdistributeWksByWo(workOrder);
        }
        /// <summary>
        /// 获取已分配工位
        /// </summary>
        /// <returns></returns>
        public List<config_workstation> GetdistributeWks()
        {
            return _woPackConditionRepository.GetdistributeWks();
        }
        public string SavedistributeWks(distributeWksByWo model)
        {
            // Loads the order's existing assignments so that the same workstation cannot be bound
            // to this order twice.
            var list = _woPackConditionRepository.GetdistributeWksByWo(model.workorder);
            if (list.Count>0)
            {
                // The match is on wks within this one work order only, so the same workstation can
                // still be bound to other orders.
                var exsits = list.Find(x=>x.wks==model.wks);

                if (exsits != null)
                {
                    return "机台已绑定该工单请重新选择";
                }
             }
            
                
                // Zero affected rows returns the insert-failure message; otherwise the empty
                // string signals a successful save.
                if (_woPackConditionRepository.SavedistributeWks(model) == 0)
                {
                    return "数据插入失败";
                }
            return "";
        }
        public string DeletedistributeWks(int id)
        {
            // Checking the id first lets a missing record return the not-found message, which is
            // kept apart from a delete that affects zero rows.
            if (_woPackConditionRepository.GetdistributeWksById(id).Count>0)
            {
                if (_woPackConditionRepository.DeletedistributeWks(id)==0)
                {
                    return "数据删除失败";
                }
            }
            else
            {
                return "数据不存在";
            }

            return "";
        }
    }
}

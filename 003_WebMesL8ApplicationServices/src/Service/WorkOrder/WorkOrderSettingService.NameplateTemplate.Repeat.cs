/*
 * Wraps two repositories behind the work-order settings service: nameplate template codes and
 * templates go through _normalGearRepository, and workstation-to-work-order bindings go through
 * _woPackConditionRepository. The nameplate methods catch every exception, log it, and return
 * false, an empty list or an empty string. The workstation methods do not catch, and report
 * results as message strings where an empty string means success.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public partial class WorkOrderSettingService : IWorkOrderSettingService
    {
        public bool AddNameplateTemplateCode(string system_nmber, string description)
        {
            try
            {

                config_nameplate_template_code model = new config_nameplate_template_code();
                model.system_number = system_nmber;
                model.description = description;
                // Success is a positive affected-row count from the repository; zero or a negative
                // count returns false.
                if (this._normalGearRepository.AddNameplateTemplateCode(model) > 0)
                {

                    return true;


                }
                else
                {
                    return false;

                }
            }
            catch (Exception ex)
            {
                // Returning false here means callers cannot tell an exception from an insert that
                // affected no rows.
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return false;
            }


        }

        public bool DeleteNameplateTemplateCode(string system_number)
        {
            try
            {


                // The repository's boolean is passed through as is; only exceptions are turned
                // into false.
                return this._normalGearRepository.DeleteNameplateTemplateCode(system_number);
            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return false;
            }
        }

        public bool DeleteNamePlateModle(List<object> list)
        {
            try
            {
                return this._normalGearRepository.DeleteNamePlateModle(list);

            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return false;
            }

        }

        public List<object> GetNamePlateModle(string wo)
        {
            // Starting with an empty list means a failed lookup returns an empty list, not null.
            List<object> retList = new List<object>();
            try
            {
                retList = this._normalGearRepository.GetNamePlateModle(wo);

            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

            }
            return retList;
        }

        public string GetNamePlateModleNow(string wo)
        {
            // On an exception the caller gets this empty string, the same value the success
            // messages below use for no error.
            var retstr = string.Empty;
            try
            {
                retstr = this._normalGearRepository.GetNamePlateModleNow(wo);

            }
            catch (Exception ex)
            {
                this._logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

            }
            return retstr;
        }

        /// <summary>
        /// No try/catch, so repository exceptions reach the caller.
        /// </summary>
        public List<distributeWksByWo> GetdistributeWksByWo(string workOrder)
        {
            return _woPackConditionRepository.GetdistributeWksByWo(workOrder);
        }

        public List<config_workstation> GetdistributeWks()
        {
            return _woPackConditionRepository.GetdistributeWks();

        }

        public string SavedistributeWks(distributeWksByWo model)
        {
            // Loads the work order's existing bindings so a duplicate workstation can be rejected
            // before inserting.
            var list = _woPackConditionRepository.GetdistributeWksByWo(model.workorder);
            if(list.Count > 0)
            {
                // A duplicate is a matching wks within this work order only. The message says the
                // machine is already bound to this work order and asks for another choice.
                var item = list.Find(x => x.wks == model.wks);
                if (item != null)
                {
                    return "机台已绑定该工单请重新选择";
                }
                var res = _woPackConditionRepository.SavedistributeWks(model);
                // A zero result from the repository is treated as a failed insert, and the message
                // says the data insert failed.
                if (res == 0)
                {
                    return "数据插入失败";
                }
            }
            else
            {
                // With no existing bindings there is nothing to compare against, so the insert
                // runs directly.
                var res = _woPackConditionRepository.SavedistributeWks(model);
                if (res == 0)
                {
                    return "数据插入失败";
                }
            }
            // An empty string signals success to the caller.
            return "";
        }

        public string DeletedistributeWks(int id)
        {
            // Existence is checked by whether the lookup by id returns any rows.
            var model = _woPackConditionRepository.GetdistributeWksById(id);
            if (model.Count > 0)
            {
                var res = _woPackConditionRepository.DeletedistributeWks(id);
                if (res == 0)
                {
                    return "数据删除失败";
                }
            }
            else
            {
                // Nothing is deleted, and the message says the data does not exist.
                return "数据不存在";
                    
            }
            return "";
        }
    }
}

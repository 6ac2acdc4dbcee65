/*
 * Implements the scanner, PLC, defect-binding, grade-gear and sorter-position parts of the system
 * settings service. Most methods pass straight through to a repository. Scanner and PLC deletes
 * call SetFlag with 2 and return its string. The grade-gear and sorter-position readers catch any
 * exception, log it, and return an empty list. The sorter-position delete and update wrappers turn
 * a false result or an exception into a fixed failure message, and an empty string means success.
 * GetProcessDefect with a defect id toggles or creates a binding and then returns the process's
 * bindings with flag 1.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.System
{
    public partial class SystemSettingService : ISystemSettingService
    {
        public ConfigNetScanner GetNetScanner(string key)
        {
            return _configNetScanner.Get<ConfigNetScanner>(key);
        }
        /// <summary>
        /// Deleting a scanner means calling SetFlag with value 2; whatever string SetFlag returns
        /// is passed back unchanged.
        /// </summary>
        public string DeleteNetScanner(string key)
        {
            return _configNetScanner.SetFlag<ConfigNetScanner>(key, 2);
        }
        public string UpdateNetScanner(ConfigNetScanner record)
        {
            return _configNetScanner.Update(record);
        }

        public config_workstation_plc[] ListPlcSettings()
        {
            return _configPlcSettings.List();
        }
        /// <summary>
        /// record defaults to null and is handed to Add as given.
        /// </summary>
        public string AddPlcSetting(config_workstation_plc record = null)
        {
            return _configPlcSettings.Add(record);
        }
        public config_workstation_plc GetPlcSetting(string key)
        {
            return _configPlcSettings.Get<config_workstation_plc>(key);
        }
        /// <summary>
        /// Like the scanner delete, this sets flag 2 through SetFlag instead of calling a remove
        /// method.
        /// </summary>
        public string DeletePlcSetting(string key)
        {
            return _configPlcSettings.SetFlag<config_workstation_plc>(key, 2);
        }
        public string UpdatePlcSetting(config_workstation_plc record)
        {
            return _configPlcSettings.Update(record);
        }

        /// <summary>
        ///在工序查询某个缺陷是否绑定
        /// </summary>
        /// <param name="defect_type_id"></param>
        /// <param name="processcode"></param>
        /// <returns></returns>
        public List<config_defect_process> GetProcessDefect(int defect_type_id, string processcode)
        {
            //查询单挑数据是否存在
            var record = _configDefectProcessRepository.QueryList(s => s.defect_type_id == defect_type_id && s.process_code == processcode).FirstOrDefault();
            //存在更新，不存在插入
            if (record != null)
            {
                // Toggles an existing binding: flag 1 becomes 2, flag 2 becomes 1, and any other
                // value becomes 0. For example, a row with flag 2 is set back to 1.
                int flag = record.flag == 1 ? 2 : (record.flag == 2 ? 1 : 0);

                //处理1.修改  2启用  删除
                string sql = $"UPDATE config_defect_process set flag ={flag} where defect_type_id = {defect_type_id} and process_code='{processcode?.Replace("'", "''")}';";
                // The UPDATE touches every row with this defect id and process code, not only the
                // first row found above. Single quotes in processcode are doubled so the value
                // stays inside its SQL string literal.
                _configDefectProcessRepository.ExecuteSql(sql);
                //返回绑定的工序
                return _configDefectProcessRepository.QueryList(s => s.process_code == processcode && s.flag == 1);
            }
            else
            {
                // No binding exists yet for this pair, so a new one is inserted with flag 1.
                var cdp = new config_defect_process();
                cdp.defect_type_id = defect_type_id;
                cdp.process_code = processcode;
                cdp.flag = 1;
                _configDefectProcessRepository.Add(cdp);
                // Both branches return the process's rows with flag 1, so the caller sees the
                // active bindings after the toggle or insert.
                return _configDefectProcessRepository.QueryList(s => s.process_code == processcode && s.flag == 1);
            }
        }

        /// <summary>
        /// 根据工序查询绑定缺陷项
        /// </summary>
        /// <param name="processcode"></param>
        /// <returns></returns>
        public List<config_defect_process> GetProcessDefect(string processcode)
        {
            // Returns rows with any flag value for the process, while the toggling overload
            // returns only flag 1.
            return _configDefectProcessRepository.QueryList(s => s.process_code == processcode);
        }

        /// <summary>
        /// 查询当前工单展示档位
        /// </summary>
        /// <param name="workOrder"></param>
        /// <returns></returns>
        public List<dynamic> GetTempGradeGear(string workOrder)
        {
            // list starts empty, so an exception from the repository yields an empty list rather
            // than null, and the error is only logged.
            var list = new List<dynamic>();
            try
            {
                list = _normalGearRepository.GetTempGradeGear(workOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return list;
        }

        /// <summary>
        /// 根据生产线查询分选位(起始,结束,已有数量)
        /// </summary>
        /// <param name="line_id"></param>
        /// <returns></returns>
        public List<dynamic> ListSeparatorPosition(string line_id)
        {
            var list = new List<dynamic>();
            try
            {
                // Any exception is logged and the caller gets the empty list, which cannot be told
                // apart from a line with no positions.
                list = _configWorkStationRepository.ListSeparatorPosition(line_id);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return list;
        }

        /// <summary>
        /// 根据生产线查询分选位组件(组件序列号,档位)
        /// </summary>
        /// <param name="line_id"></param>
        /// <returns></returns>

        public List<dynamic> ListSeparatorPositionSerial(string line_id, string serial_nbr, string position)
        {
            var list = new List<dynamic>();
            try
            {
                // serial_nbr and position go to the repository together with the line id; a
                // failure is swallowed the same way as in ListSeparatorPosition.
                list = _configWorkStationRepository.ListSeparatorPositionSerial(line_id, serial_nbr, position);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
            }
            return list;
        }

        /// <summary>
        /// 删除组件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string DeleteSeparatorPositionSerial(string id)
        {
            try
            {
                // A false return or an exception is reported as a failure. An exception is also
                // logged.
                if (!_configWorkStationRepository.DeleteSeparatorPositionSerial(id))
                {
                    return "删除失败";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
                return "删除失败";
            }
            // Reached only when the repository returned true without throwing.
            return "";
        }
        /// <summary>
        /// 更新分选位满盘数
        /// </summary>
        /// <param name="separator_position_id"></param>
        /// <param name="full_qty"></param>
        /// <returns></returns>
        public string UpdateSeparatorPosition(string separator_position_id, int full_qty)
        {
            try
            {
                // An exception here is logged and reported as a failed update.
                if (!_configWorkStationRepository.UpdateSeparatorPosition(separator_position_id, full_qty))
                {
                    return "更新失败";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"{ex.Message}--{ex.StackTrace}");
                return "更新失败";
            }
            // An empty string tells the caller the full quantity was updated.
            return "";
        }

        /// <summary>
        /// 打包
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        public laminat_dividing_line_result SaveDividing(string serial_nbr, string wks_id)
        {
            // There is no exception handling here, unlike the sorter-position methods above, so a
            // repository exception reaches the caller.
            return _configWorkStationRepository.SaveDividing(serial_nbr, wks_id);
        }

        /// <summary>
        /// 电池片组件IV测试机台或者测试仓
        /// </summary>
        /// <param name="wks_id"></param>
        /// <returns></returns>
        public List<config_wks_attribute> GetIVWorkStationAttribute(string wks_id)
        {
            // Returns the repository's attribute rows for this workstation id unchanged.
            return _configWksAttributeRepository.GetCheckDataByWks(wks_id);
        }
        /// <summary>
        /// 电池片组件IV测试机台或者测试仓
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool SaveIVWorkStationAttribute(UpdateStationAttributeModel[] list)
        {
            var isSuccess = true;
            // Records are updated in array order, and the loop stops at the first update that
            // returns false, so later records are not attempted. An empty array returns true.
            foreach (var record in list)
            {
                if (!_configWksAttributeRepository.UpdateStationAttribute(record))
                {
                    return false;
                };
            }
            return isSuccess;
        }



    }

}

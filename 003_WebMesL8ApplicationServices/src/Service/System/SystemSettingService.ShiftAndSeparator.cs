/*
 * Handles system-setting maintenance for work stations, equipment parameters, station attributes,
 * laminate routing rows, shifts, user assignments and separator lookups, each method passing
 * through to one or more repositories. Write methods return an empty string on success and a
 * message on failure. Most of them run a FluentValidation validator or an existence check first
 * and return the first problem found before touching data. Repository exceptions in most methods
 * are logged and turned into a message or an empty list, so callers rarely see a throw. The
 * laminate upsert and delete methods build SQL text directly and run it through
 * `_configLaminatBranching`.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.System
{
    public partial class SystemSettingService : ISystemSettingService
    {
        /// <summary>
        /// 删除工站
        /// </summary>
        /// <returns></returns>
        public string DeleteWorkStation(string wksId)
        {
            // Only the catch block assigns this; every other path returns directly, so it stays
            // empty unless an exception is caught.
            string result = "";

            // A null or empty id is rejected before any repository call, so no query runs with a
            // blank key.
            if (string.IsNullOrEmpty(wksId)) 
            {
                return Lang.Str("参数异常");
            }

            try
            {
                // The existence check comes first, so an unknown id returns "数据不存在" (data does not
                // exist) instead of passing every reference check and reaching the delete.
                if (!_configWorkStationRepository.GetWorkStationUnique(wksId).Any())
                {
                    return Lang.Str("数据不存在");
                }

                // Each check runs in turn and the first table that still references the station
                // decides the message. The delete runs only when none of the seven lookups returns
                // a row.
                if(_traceComponnetLotRepository.GetCheckDataByWks(wksId).Any())
                {
                    return Lang.Str("已被耗材（traceComponnetLot）使用");
                }
                if (_traceWorkstationVisitRepository.GetCheckDataByWks(wksId).Any())
                {
                    return Lang.Str("已被过站（traceWorkstationVisit）使用");
                }
                if (_traceWorkstationLaminateAutoRepository.GetCheckDataByWks(wksId).Any())
                {
                    return Lang.Str("已被层压过站（traceWorkstationLaminateAuto）使用");
                }
                if (_traceComponnetEqpparaRepository.GetCheckDataByWks(wksId).Any())
                {
                    return Lang.Str("已被（traceWorkstationLaminateAuto）使用");
                }
                if (_qcVisitRepository.GetCheckDataByWks(wksId).Any())
                {
                    return Lang.Str("已被QC（qcVisit）使用");
                }
                if (_defectRepository.GetCheckDataByWks(wksId).Any())
                {
                    return Lang.Str("已被不良（defects）使用");
                }
                if (_configWksAttributeRepository.GetCheckDataByWks(wksId).Any())
                {
                    return Lang.Str("已被IV机台配置（configWksAttribute）使用");
                }

                // Deletion takes two repository calls. `DeleteWorkStationidel` runs only after
                // `DeleteWorkStation` succeeds, and its result alone decides the returned text.
                bool deleted = _configWorkStationRepository.DeleteWorkStation(wksId);
                if(deleted)
                {
                    return _configWorkStationRepository.DeleteWorkStationidel(wksId) ? "" : Lang.Str("删除失败");
                }

                // This line is reached only when the first delete returned false, so it always
                // yields the localized failure text.
                return deleted ? "" : Lang.Str("删除失败");
            }
            catch (Exception ex)
            {
                // The message and stack trace are logged, and the caller gets only the generic
                // "执行异常" (execution error) text.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.Str("执行异常");
            }

            return result;
        }

        /// <summary>
        /// 取得设备参数列表
        /// </summary>
        /// <returns></returns>
        public List<df_eqp_paraconfig> GetEquipmentParamList()
        {
            // The empty list is the fallback. If the repository throws, the caller gets an empty
            // list rather than null.
            List<df_eqp_paraconfig> list = new List<df_eqp_paraconfig>();
            try
            {
                list = _dfEquipmentParamRepository.GetEquipmentParamList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// 添加设备参数
        /// </summary>
        /// <returns></returns>
        public string AddEquipmentParam(AddEquipmentParamModel model)
        {
            string result = "";

            // Validation runs outside the try block, so anything thrown during validation is not
            // caught by this method.
            AddEquipmentParamModelValidator validator = new AddEquipmentParamModelValidator();
            ValidationResult validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                // Only the first validation error is returned, even when several rules fail.
                return validationResult.Errors[0].ErrorMessage;
            }

            try
            {
                // Uniqueness is keyed on the `EqpId` and `ParaName` pair. The same parameter name
                // may exist under a different equipment id.
                if (_dfEquipmentParamRepository.GetEquipmentParamUnique(
                    model.EqpId,
                    model.ParaName).Any())
                {
                    return Lang.Str("数据已存在，无法新增");
                }

                // The timestamp is the server's local time at the moment of insert, not a value
                // from the request.
                df_eqp_paraconfig data = new df_eqp_paraconfig
                {
                    EqpID = model.EqpId,
                    ParaName = model.ParaName,
                    StandardValues = model.StandardValues,
                    CurrentValues = model.CurrentValues,
                    LastUpDateTime = DateTime.Now
                };

                var ret = _dfEquipmentParamRepository.AddData(data);
                // The return of `AddData` is treated as a count: above zero means success, zero or
                // less gives the failure text.
                return ret>0 ? "" : "新增失败";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.Str("执行异常");
            }

            return result;
        }

        /// <summary>
        /// 取得工位属性
        /// </summary>
        /// <returns></returns>
        public List<config_wks_attribute> GetStationAttribute()
        {
            // Unlike most readers here, there is no try/catch, so repository exceptions reach the
            // caller.
            return _configWksAttributeRepository.GetStationAttribute();
        }

        /// <summary>
        /// 更新工位属性值
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateStationAttribute(UpdateStationAttributeModel model)
        {
            // The repository's boolean maps to "" on success or the fixed text "Bad request." on
            // failure. There is no exception handling.
            return _configWksAttributeRepository.UpdateStationAttribute(model) ? "" : "Bad request.";
        }

        /// <summary>
        /// 更新工位属性值
        /// </summary> 
        /// <param name="models"></param>
        public void UpdateStationAttributes(UpdateStationAttributeModel[] models)
        {
            // A null array throws, while an empty array returns quietly without calling
            // `_unitOfWork`.
            if (models is null) throw new ArgumentNullException(nameof(models));
            if (models.IsEmpty()) return;

            // The whole loop runs as a single callback passed to `_unitOfWork.InTran`. This method
            // does not catch exceptions, so any throw here reaches the caller.
            _unitOfWork.InTran(() =>
            {
                foreach (UpdateStationAttributeModel model in models)
                {
                    if (!_configWksAttributeRepository.UpdateStationAttribute(model))
                    {
                        // A failed update throws at once, so later models in the array are not
                        // attempted. The message carries WksId, ParmName and ParmValue to identify
                        // the row.
                        throw new Exception("Update failed. [WksId: " + model.WksId + "] [ParmName: " + model.ParmName + "] [ParmValue: " + model.ParmValue + "]");
                    }
                }
            });
        }

        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal: O'Brien
            // becomes O''Brien. Null stays null.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 排片路由插入或更新
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string insertOrUpdateData(LaminatRequest model)
        {
            string result = "";

            try
            {
                // One batch either updates the row whose workorder matches or inserts a new one.
                // Every value goes through `EscapeSqlValue`; a null becomes '' in the text,
                // because C# string concatenation treats null as empty.
                string sqlText = @"if EXISTS(SELECT 1 from  mes_main.[dbo].[config_laminat_branching] WHERE  [workorder] = '" + EscapeSqlValue(model.workorder) + @"'  )
UPDATE mes_main.[dbo].[config_laminat_branching] SET [areacode] = '" + EscapeSqlValue(model.areacode) + @"', [areaName] = '" + EscapeSqlValue(model.areaName) + @"', [linecode] =  '" + EscapeSqlValue(model.linecode) + @"', [linename] =  '" + EscapeSqlValue(model.lineName) + @"' WHERE [workorder] = '" + EscapeSqlValue(model.workorder) + @"';
else
INSERT INTO mes_main.[dbo].[config_laminat_branching]([workorder], [areacode], [areaName], [linecode], [linename]) VALUES ( '" + EscapeSqlValue(model.workorder) + @"',  '" + EscapeSqlValue(model.areacode) + @"',  '" + EscapeSqlValue(model.areaName) + @"',  '" + EscapeSqlValue(model.linecode) + @"',  '" + EscapeSqlValue(model.lineName) + @"'); ";

                // The return is treated as a row count: below 1 means neither the UPDATE nor the
                // INSERT branch changed a row.
                if (_configLaminatBranching.ExecuteSql(sqlText) < 1)
                {
                    return "数据录入失败";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = "执行异常";
            }

            return result;
        }

        /// <summary>
        /// Upserts a destination row keyed on workorder, with the same pattern as
        /// `insertOrUpdateData` plus a destination column. The SQL names
        /// `config_laminat_dividing_line` directly and runs through the `_configLaminatBranching`
        /// object.
        /// </summary>
        public string insertOrUpdateLaminatDestinationData(LaminatDestinationRequest model)
        {
            string result = "";

            try
            {
                string sqlText = @"if EXISTS(SELECT 1 from  mes_main.[dbo].[config_laminat_dividing_line] WHERE  [workorder] = '" + EscapeSqlValue(model.workorder) + @"'  )
UPDATE mes_main.[dbo].[config_laminat_dividing_line] SET [areacode] = '" + EscapeSqlValue(model.areacode) + @"', [areaName] = '" + EscapeSqlValue(model.areaName) + @"', [linecode] =  '" + EscapeSqlValue(model.linecode) + @"', [linename] =  '" + EscapeSqlValue(model.lineName) + @"', [destination] =  '" + EscapeSqlValue(model.destination) + @"' WHERE [workorder] = '" + EscapeSqlValue(model.workorder) + @"';
else
INSERT INTO mes_main.[dbo].[config_laminat_dividing_line]([workorder], [areacode], [areaName], [linecode], [linename], [destination]) VALUES ( '" + EscapeSqlValue(model.workorder) + @"',  '" + EscapeSqlValue(model.areacode) + @"',  '" + EscapeSqlValue(model.areaName) + @"',  '" + EscapeSqlValue(model.linecode) + @"',  '" + EscapeSqlValue(model.lineName) + @"', '" + EscapeSqlValue(model.destination) + @"'); ";

                if (_configLaminatBranching.ExecuteSql(sqlText) < 1)
                {
                    return "数据录入失败";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = "执行异常";
            }

            return result;
        }

        /// <summary>
        /// 删除排片路由配置
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeletelaminatData(LaminatRequest model)
        {
            string result = "";

            try
            {
                // Every row with a matching workorder is deleted; the WHERE clause has no other
                // condition.
                string sqlText = @" delete from  mes_main.[dbo].[config_laminat_branching] WHERE [workorder] = '" + EscapeSqlValue(model.workorder) + @"'  ";

                // Zero affected rows cannot tell a failure from a row that was already gone, so
                // one message covers both.
                if (_configLaminatBranching.ExecuteSql(sqlText) < 1)
                {
                    return "数据删除失败或者数据已被删除";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = "执行异常";
            }

            return result;
        }

        /// <summary>
        /// Deletes destination rows by workorder, running SQL that names
        /// `config_laminat_dividing_line` through the `_configLaminatBranching` object.
        /// </summary>
        public string DeleteLaminatDestinationSetting(LaminatDestinationRequest model)
        {
            string result = "";

            try
            {
                string sqlText = @" delete from  mes_main.[dbo].[config_laminat_dividing_line] WHERE [workorder] = '" + EscapeSqlValue(model.workorder) + @"'  ";

                if (_configLaminatBranching.ExecuteSql(sqlText) < 1)
                {
                    return "数据删除失败或者数据已被删除";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = "执行异常";
            }

            return result;
        }

        /// <summary>
        /// 获取排片路由配置列表
        /// </summary>
        /// <returns></returns>
        public List<config_laminat_branching> GetLaminatList()
        {
            List<config_laminat_branching> list = new List<config_laminat_branching>();

            try
            {
                // On exception the list stays empty, so an error and an empty table look the same
                // to the caller.
                list = _configLaminatBranching.GetAllList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// 获取排片去向配置列表
        /// </summary>
        /// <returns></returns>
        public List<config_laminat_dividing_line> GetLaminatDestinationList()
        {
            List<config_laminat_dividing_line> list = new List<config_laminat_dividing_line>();

            try
            {
                // Reads every column of every row with no filter or ordering, mapped onto
                // `config_laminat_dividing_line` by `Query<T>`.
                string sqlText = @" select * from  mes_main.[dbo].[config_laminat_dividing_line] ";

               var entityList = _configLaminatBranching.Query<config_laminat_dividing_line>(sqlText);

                // The query result is materialized here, inside the try block, so errors raised
                // while reading rows are still caught.
                list = entityList.ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// 更新设备参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateEquipmentParam(UpdateEquipmentParamModel model)
        {
            string result = "";

            UpdateEquipmentParamModelValidator validator = new UpdateEquipmentParamModelValidator();
            ValidationResult validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }

            try
            {
                // An update needs an existing `EqpId`/`ParaName` row; otherwise "数据不存在" is
                // returned and the repository update is not called.
                if (!_dfEquipmentParamRepository.GetEquipmentParamUnique(
                    model.EqpId,
                    model.ParaName).Any())
                {
                    return Lang.Str("数据不存在");
                }

                return _dfEquipmentParamRepository.UpdateEquipmentParam(model) ? "" : Lang.Str("更新失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.Str("执行异常");
            }

            return result;
        }

        /// <summary>
        /// 删除设备参数
        /// </summary> 
        /// <param name="eqpId"></param> 
        /// <param name="paramName"></param>
        /// <returns></returns>
        public string DeleteEquipmentParam(string eqpId, string paramName)
        {
            string result = "";

            // Only `eqpId` is checked for empty. `paramName` goes to the lookup and delete exactly
            // as given.
            if (string.IsNullOrEmpty(eqpId))
            {
                return Lang.Str("未选择参数");
            }

            try
            {
                // The existence check and the delete use the same pair of values, so the delete
                // runs only when a matching row was found.
                if (!_dfEquipmentParamRepository.GetEquipmentParamUnique(eqpId, paramName).Any())
                {
                    return Lang.Str("数据不存在");
                }

                return _dfEquipmentParamRepository.DeleteEquipmentParam(eqpId, paramName) ? "" : Lang.Str("删除失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.Str("执行异常");
            }

            return result;
        }

        /// <summary>
        /// 获取班次类型列表
        /// </summary>
        /// <param name="shiftType"></param>
        /// <returns></returns>
        public List<df_shift_type> GetShiftTypeList(int shiftType)
        {
            List<df_shift_type> list = new List<df_shift_type>();

            try
            {
                // The filter value is passed straight through; on exception an empty list is
                // returned.
                list = _dfShiftTypeRepository.GetShiftTypeList(shiftType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// Same fallback pattern as `GetShiftTypeList`, but the repository call takes no filter.
        /// </summary>
        public List<df_shift_type> GetShiftList()
        {
            List<df_shift_type> list = new List<df_shift_type>();

            try
            {
                list = _dfShiftTypeRepository.GetShiftList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// This takes `shiftType` as a string, unlike the int overloads, and returns untyped
        /// objects from the repository as they are.
        /// </summary>
        public List<object> GetShiftTypeShowList(string shiftType)
        {
            List<object> list = new List<object>();

            try
            {
                list = _dfShiftTypeRepository.GetShiftTypeShowList(shiftType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// 获取班次类型时间列表
        /// </summary>
        /// <param name="shiftType"></param>
        /// <returns></returns>
        public List<df_shift_type> GetShiftTypeTimeList(int shiftType)
        {
            List<df_shift_type> list = new List<df_shift_type>();

            try
            {
                // Calls the same repository method with the same argument as `GetShiftTypeList`,
                // so both return the same rows.
                list = _dfShiftTypeRepository.GetShiftTypeList(shiftType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// 更新班次时间
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateShiftType(UpdateShiftTimeModel model)
        {
            string result = "";

            // Validation runs before the existence check, so a malformed model never reaches a
            // repository.
            UpdateShiftTimeModelValidator validator = new UpdateShiftTimeModelValidator();
            ValidationResult validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }

            try
            {
                // Existence is checked only by `ShiftType`. Any row of that type counts as
                // present.
                if (!_dfShiftTypeRepository.GetShiftTypeList(model.ShiftType).Any())
                {
                    return Lang.Str("数据不存在");
                }

                return _dfShiftTypeRepository.UpdateShiftType(model) ? "" : Lang.Str("修改失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                result = Lang.Str("执行异常");
            }

            return result;
        }

        /// <summary>
        /// 批量更新用户班次
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateUserShift(UpdateSelectionModel model)
        {
            UpdateSelectionModelValidator validator = new UpdateSelectionModelValidator();
            ValidationResult validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }

            // `ToList` copies the names, so an empty selection is caught here with "未选择用户" (no
            // user selected).
            var data = model.UserNameList.ToList();
            if (!data.Any())
            {
                return Lang.Str("未选择用户");
            }

            var result = new List<string>();

            // Each user gets its own try/catch, so one failing name only adds a message and the
            // loop goes on to the rest.
            foreach (string userName in data)
            {
                try
                {
                    // A missing user adds a message; the flow then continues to the switch for the
                    // same name.
                    if (_dfUserRepository.GetUserByName(userName) == null)
                    {
                        result.Add("【用户：" + userName + "】不存在");
                    }

                    // `Type` picks which user field changes: 车间 (workshop) and 站点 (station) pass
                    // `ChangeCode` and `ChangeDesc`, while 部门 (department) and 班次 (shift) pass
                    // only `ChangeCode`.
                    switch (model.Type)
                    {
                        case "车间":
                            if (!_dfUserRepository.UpdateUserShiftArea(model.ChangeCode, model.ChangeDesc, userName))
                            {
                                result.Add(Lang.Str("【用户：【{0}】】1更新失败", userName));
                            }
                            break;
                        case "部门":
                            if (!_dfUserRepository.UpdateUserShiftDepartment(model.ChangeCode, userName))
                            {
                                result.Add(Lang.Str("【用户：【{0}】】1更新失败", userName));
                            }
                            break;
                        case "站点":
                            if (!_dfUserRepository.UpdateUserShiftStation(model.ChangeCode, model.ChangeDesc, userName))
                            {
                                result.Add(Lang.Str("【用户：【{0}】】1更新失败", userName));
                            }
                            break;
                        case "班次":
                            if (!_dfUserRepository.UpdateUserShift(model.ChangeCode, userName))
                            {
                                result.Add(Lang.Str("【用户：【{0}】】1更新失败", userName));
                            }
                            break;
                        // An unrecognised `Type` adds a failure message for every user and updates
                        // nothing.
                        default:
                            result.Add(Lang.Str("【用户：【{0}】】1更新失败", userName));
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    // The exception is logged per user, and only that user's name goes into the
                    // returned text.
                    result.Add(Lang.Str("【用户：【{0}】】更新异常", userName));
                }
            }

            // All messages are joined with commas: no messages gives "", which callers read as
            // success. Two failures give "m1,m2".
            return String.Join(",", result);
        }
        /// <summary>
        /// 获取分片记录产线
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        public List<separator_lines> GetSeparatorLineList(string areaCode)
        {
            List<separator_lines> list = new List<separator_lines>();

            try
            {
                // `areaCode` goes to the repository unchecked; any exception yields an empty list.
                list = _separatorLineRepository.GetSeparatorLineList(areaCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }
        /// <summary>
        /// 获取分片记录工单号
        /// </summary>
        /// <returns></returns>
        public List<wo_mfg> GetWoOrderForSeparator(string areaCode)
        {
            List<wo_mfg> list = new List<wo_mfg>();
            try
            {
                // On exception the empty list is returned, so a failed lookup looks like an area
                // with no work orders.
                list = _workOrderRepository.GetWoOrderForSeparator(areaCode);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }
        /// <summary>
        /// 获取分片记录状态
        /// </summary>
        /// <returns></returns>
        public List<object> GetStatusForSeparator()
        {
            List<object> list = new List<object>();
            try
            {
                // Returns untyped rows from the repository, or an empty list on exception.
                list = _assemblyStatusRepository.GetStatusForSeparator();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }
        /// <summary>
        /// 获取分片记录效率列表
        /// </summary>
        /// <returns></returns>
        public List<config_finalgrade> GetElForSeparator(string workOrder,string type)
        {
            List<config_finalgrade> list = new List<config_finalgrade>();
            try
            {
                // Both `workOrder` and `type` pass through unchanged; filtering happens in the
                // repository.
                list = _configFinalGradeRepository.GetElForSeparator(workOrder,type);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }
        
        /// <summary>
        /// 获取分片记录色差列表
        /// </summary>
        /// <returns></returns>
        public List<df_source> GetColorForSeparator()
        {
            List<df_source> list = new List<df_source>();
            try
            {
                // Takes no parameters; an exception gives an empty list.
                list = _dfSourceRepository.GetColorForSeparator();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }
        /// <summary>
        /// 片源分拣维护的色差列表(电池片)
        /// </summary>
        /// <returns></returns>
        public List<df_source> GetColorForCell()
        {
            List<df_source> list = new List<df_source>();
            try
            {
                // Same fallback as `GetColorForSeparator`, but it calls the repository's
                // cell-specific query.
                list = _dfSourceRepository.GetColorForCell();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }
        /// <summary>
        /// 获取分片记录电流列表
        /// </summary>
        /// <returns></returns>
        public List<config_power_current> GetCurrentForSeparator(string workOrder)
        {
            List<config_power_current> list = new List<config_power_current>();
            try
            {
                // `workOrder` passes through unchanged; an exception gives an empty list.
                list = _configPowerCurrentRepository.GetCurrentForSeparator( workOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }
        /// <summary>
        /// 获取分片记录档位列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetPowerForSeparator(string workOrder)
        {
            List<object> list = new List<object>();
            try
            {
                // Untyped rows from the power repository, or an empty list on exception.
                list = _configPowerRepository.GetPowerForSeparator(workOrder);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }
        /// <summary>
        /// 获取分片记录分拣位置列表
        /// </summary>
        /// <returns></returns>
        public List<separator_positions> GetPositionsList(string lineId)
        {
            List<separator_positions> list = new List<separator_positions>();
            try
            {
                // `lineId` goes to the repository as given; an exception gives an empty list.
                list = _separatorPositionsRepository.GetPositionsList(lineId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// 获取分片记录默认分拣位置和分拣位置列表
        /// </summary>
        /// <returns></returns>
        public GetDefaultPositionAndList GetDefaultPositionAndList(string area,string lineId)
        {
            // On exception the caller gets this freshly constructed object instead of null.
            GetDefaultPositionAndList list = new GetDefaultPositionAndList();
            try
            {
                list = _separatorPositionsRepository.GetDefaultPositionAndList(area,lineId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            return list;
        }

        /// <summary>
        /// 修改分片记录默认分拣位置
        /// </summary>
        /// <returns></returns>
        public string UpdateDefaultPosition(string area,string line,string position)
        {
            try
            {
                // The repository call returns nothing checked here, so success means only that no
                // exception was thrown.
                _separatorPositionsRepository.UpdateDefaultPosition(area,line,position);

                return "";
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);

                // Unlike the other write methods, the raw exception message is returned to the
                // caller instead of a localized generic text.
                return ex.Message;
            }
        }
    }
}

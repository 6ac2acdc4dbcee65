/*
 * Maintains manufacturing configuration: defect types, OQC process groups and their ordered
 * process steps, Q-time constraints per work order and per station type, final grade mappings, and
 * mark label templates. Most write methods follow one pattern: run a validator and return its
 * first error, check through a repository that a record exists or is not a duplicate, perform the
 * write, and return an empty string on success or a message from Lang.KH2 on failure. Exceptions
 * are logged with message and stack trace and turned into a generic execution-error message, while
 * read methods log and return an empty list. Only SaveProcess and DeleteFinalGrade open a
 * transaction on the shared _unitOfWork, so their several repository calls commit or roll back
 * together; every other write is a single repository call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.ISystem;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.System
{
    public partial class SystemSettingService : ISystemSettingService
    {
    /// <summary>
    /// 修改不良代码
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public string UpdateDefectType(UpdateDefectTypeModel model)
    {
      // Returns an empty string on success; otherwise the first validation error, the
      // update-failure text, or the execution-error text after a logged exception.
      string res = string.Empty;
      var validator = new UpdateDefectTypeModelValidator();
      var result = validator.Validate(model);
      // Only the first failing rule is reported, so a model with two invalid fields yields just
      // one message.
      if (result.IsValid == false)
      {
        return result.Errors[0].ErrorMessage;
      }
      try
      {
        // The repository's boolean alone decides between success (empty string) and the
        // update-failure text.
        return _configDefectTypeRepository.UpdateDefectType(model) ? string.Empty : Lang.KH2(130753, "更新失败");
      }
      catch (Exception e)
      {
        // The exception is logged with message and stack trace, and the caller receives only the
        // generic execution-error text.
        _logger.LogError(e, e.Message + "--" + e.StackTrace);
        res = Lang.KH2(130666, "执行异常");
      }
      return res;
    }
    
    /// <summary>
    /// 更改返修原因/返修动作状态
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public bool ChangeDefectType(ChangeDefectTypeModel model)
    {
        // There is no validation or exception handling here, so the repository's result and any
        // exception it throws go straight to the caller.
        return _configDefectTypeRepository.ChangeDefectType(model);
    }
      
    /// <summary>
    /// 更改修改线工位上下架状态
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public bool ChangeProcessMakeupStation(ChangeProcessMakeupStationModel model)
    {
        // Same pass-through shape as ChangeDefectType: no validation, no catch, and the
        // repository's boolean is returned unchanged.
        return _processGroupRepository.ChangeProcessMakeupStation(model);
    }
    /// <summary>
    /// 获取OQC流程组(1-查询组,2-分流组)
    /// </summary>
    /// <returns></returns>
    public List<config_process_group> GetGroupList(int flag)
    {
        // Starting with an empty list means a repository exception, logged below, still yields an
        // empty list rather than null.
        List<config_process_group> res = new List<config_process_group>();
        try
        {
            res = _processGroupRepository.GetGroupList(flag);
        }
        catch (Exception e)
        {
            _logger.LogError(e, e.Message + "--" + e.StackTrace);
        }
        return res;
    }

    /// <summary>
    /// 添加OQC流程
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public string AddProcessGroup(AddProcessGroupModel model, out int id)
    {
      // Returns an empty string on success, together with the new group's key through id.
      string res = string.Empty;
      // The out parameter is set to 0 first because it must be assigned on every path, including
      // the validation-failure and exception returns.
      id = 0;
      var validator = new AddProcessGroupModelValidator();
      var result = validator.Validate(model);
      if (result.IsValid == false)
      {
        return result.Errors[0].ErrorMessage;
      }
      try
      {
        // New groups are always created active (active_flag = 1); the code comes from model.Code
        // and the description from model.Desc.
        config_process_group info = new config_process_group()
        {
          process_group_code = model.Code,
          descriptions = model.Desc,
          active_flag = 1
        };
        // AddData's return is treated as the new key: 42 gives id 42 and an empty string, while 0
        // gives id 0 and the failure text.
        id = _processGroupRepository.AddData(info);
        return id > 0 ? string.Empty : Lang.KH2(132388, "执行失败");
      }
      catch (Exception e)
      {
        _logger.LogError(e, e.Message + "--" + e.StackTrace);
        res = Lang.KH2(130666, "执行异常");
      }
      return res;
        }
        /// <summary>
        /// 修改OQC流程
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateProcessGroup(UpdateProcessGroupModel model)
        {
            // Two preconditions are checked in order before updating: the group must exist, and it
            // must already contain at least one process. A missing group therefore reports that
            // first.
            string res = string.Empty;
            var validator = new UpdateProcessGroupModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            try
            {
                var data = _processGroupRepository.GetGroupListById(model.Id);
                if (!data.Any()) return Lang.KH2(132586, "流程组不存在");
                // Processes are looked up with the same model.Id that identified the group, so an
                // existing group with no processes is rejected with the "no process in group"
                // message.
                var process = _cfgProcessRepository.GetProcessListByGroupId(model.Id);
                if (!process.Any()) return Lang.KH2(132585, "组内无流程，无法更新");
                return _processGroupRepository.UpdateProcessGroup(model) ? string.Empty : Lang.KH2(131909, "更新失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }

        /// <summary>
        /// 根据查询组获取流程列表
        /// </summary>
        /// <param name="processGroupId"></param>
        /// <returns></returns>
        public List<object> GetProcess(int processGroupId)
        {
            // An exception is logged and answered with an empty list, so callers cannot tell a
            // failure from a group without processes.
            List<object> res = new List<object>();
            try
            {
                res = _cfgProcessRepository.GetProcessList(processGroupId);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return res;
        }

        /// <summary>
        /// 保存流程
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string SaveProcess(SaveProcessModel model)
        {
            // Replaces a group's entire process list: existing processes are deleted and the
            // submitted ones inserted inside one transaction, so a failure at any step also undoes
            // the delete.
            var res = string.Empty;
            var validator = new SaveProcessModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }

            try
            {
                // The transaction begins before the lookup and delete so that a later failed
                // insert can roll them back.
                _unitOfWork.BeginTran();
                var processList = _cfgProcessRepository.GetProcessListByGroupId(model.GroupId);
                // The delete runs only when processes exist, so a group that has none is not
                // reported as a delete failure.
                if (processList.Any())
                {
                    var isDel = _cfgProcessRepository.DeleteProcess(model.GroupId);
                    if (isDel == false)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(131733, "删除流程失败");
                    } 
                }

                // DataList is materialised once. When it is empty, the group is left without
                // processes and its group row is updated instead; the failure text refers to
                // marking it not activated.
                var list = model.DataList.ToList();
                if (list.Any() == false)
                {
                    var resPG = _processGroupRepository.UpdateProcessGroupById(model.GroupId);
                    if (resPG == false)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132587, "更新未激活失败");
                    }
                }
                // An empty list skips this loop and goes straight to commit, so clearing a group
                // commits the delete and the group update.
                foreach (var item in list)
                {
                    // GroupId is narrowed to short for process_group_id, so it must fit in the
                    // short range to match the group. process_idx takes item.Sort, which keeps the
                    // submitted order.
                    var cfgProcess = new config_process()
                    {
                        process_group_id = (short)model.GroupId,
                        process_code = item.Code,
                        process_idx = item.Sort
                    };
                    var resInsert = _cfgProcessRepository.AddData(cfgProcess);
                    // Any insert returning zero or less rolls back the whole transaction,
                    // including the earlier delete, and ends the save at that item.
                    if (resInsert <= 0)
                    {
                        _unitOfWork.RollBackTran();
                        return Lang.KH2(132507, "数据插入失败");
                    }
            }
            // Commit is reached only after every insert succeeded; res is still empty here, so the
            // method returns an empty string.
            _unitOfWork.CommitTran();
              
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
                // Rollback in the catch undoes whatever part of the delete, group update or
                // inserts ran before the exception.
                _unitOfWork.RollBackTran();
            }
            return res;
        }
        /// <summary>
        /// 获取QTime阶段
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        public List<wo_mfg> GetQTimeWo(string areaCode)
        {
            // Work orders for the given area come from GetWoOrderByTime; an exception is logged
            // and answered with an empty list.
            List<wo_mfg> res = new List<wo_mfg>();
            try
            {
                res = _workOrderRepository.GetWoOrderByTime(areaCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return res;
        }
        /// <summary>
        /// 根据工单查询工单站点卡控
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<object> GetWoControllerList(SearchQTimeModel model)
        {
            // The whole search model is handed to the repository, which applies its filters; an
            // exception yields an empty list.
            var res = new List<object>();
            try
            {

                res = _cfgTimeCnstrntByWoRepository.GetWoControllerList(model);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return res;
        }
        /// <summary>
        /// 根据区域代码查询站点卡控
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        public List<object> GetComprehensiveList(string areaCode)
        {
            // Station-type constraints are filtered only by area code; an exception is logged and
            // answered with an empty list.
            var res = new List<object>();
            try
            {

                res = _cfgTimeCnstrntByWksTypeRepository.GetComprehensiveList(areaCode);
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return res;
        }

        /// <summary>
        /// 添加工单站点卡控
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddWoController(AddQTimeWoModel model)
        {
            // Adds a Q-time constraint for one work order. It rejects the request when the
            // repository already returns any constraint matching the model, then inserts the new
            // row.
            string res = string.Empty;
            var validator = new AddQTimeWoModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            // The duplicate check runs after validation, before the entity is built; any match at
            // all (Count not zero) returns the already-exists message.
            var workerCon = _cfgTimeCnstrntByWoRepository.GetWoControllerListByAreaCode(model);
            if (workerCon.Count != 0)
            {
                return Lang.KH2(131736, "该站点卡控已存在");
            }

            try
            {
                // Maps WorkerOrder to workorder, WksCode to wks_type, Relation to constraint_type,
                // Time to constraint_time and IsOk to active_flag. Unlike process groups, the
                // active flag is taken from the caller.
                cfg_time_cnstrnt_by_wo CfgTimeCnstrntByWo = new cfg_time_cnstrnt_by_wo
                {
                    workorder = model.WorkerOrder,
                    wks_type = model.WksCode,
                    constraint_type = model.Relation,
                    constraint_time = model.Time,
                    time_last = model.TimeLast,
                    uom = model.Uom,
                    active_flag = model.IsOk,
                    comments = model.Comments
                };
                // AddData above zero counts as success; zero or less returns the add-failure text.
                return _cfgTimeCnstrntByWoRepository.AddData(CfgTimeCnstrntByWo) > 0 ? string.Empty : Lang.KH2(132362, "新增失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }
        /// <summary>
        /// 添加站点卡控
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddWksController(AddQTimeWksModel model)
        {
            // Same flow as AddWoController, but the constraint belongs to a station type within an
            // area instead of a work order.
            string res = string.Empty;
            var validator = new AddQTimeWksModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            // Duplicates are detected by the pair of area code and station code, so the same
            // station code may exist once in each area.
            var workerCon =
                _cfgTimeCnstrntByWksTypeRepository.GetComprehensiveList(model.AreaCode, model.WksCode);
            if (workerCon.Count != 0)
            {
                return Lang.KH2(131736, "该站点卡控已存在");
            }

            try
            {
                // Fields map as in AddWoController, with area_code added and no work order.
                cfg_time_cnstrnt_by_wkstype CfgTimeCnstrntByWksType = new cfg_time_cnstrnt_by_wkstype
                {
                    wks_type = model.WksCode,
                    constraint_type = model.Relation,
                    constraint_time = model.Time,
                    time_last = model.TimeLast,
                    uom = model.Uom,
                    active_flag = model.IsOk,
                    comments = model.Comments,
                    area_code = model.AreaCode
                };
                return _cfgTimeCnstrntByWksTypeRepository.AddData(CfgTimeCnstrntByWksType) > 0 ? string.Empty : Lang.KH2(132362, "新增失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }
        /// <summary>
        /// 修改工单站点卡控
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateWoController(UpdateQTimeWoModel model)
        {
            // The record is found by work order plus station code before the update, so a missing
            // pair returns "no data found" instead of a failed update.
            string res = string.Empty;
            var validator = new UpdateQTimeWoModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            try
            {
                var isCheck = _cfgTimeCnstrntByWoRepository.GetWoControllerListByWks(model.WorkerOrder,
                    model.WksCode);
                if (!isCheck.Any())
                {
                    return Lang.KH2(132588, "获取不到数据");
                }

                // The repository's boolean decides between an empty string and the modify-failure
                // text.
                return _cfgTimeCnstrntByWoRepository.UpdateWoController(model) ? string.Empty : Lang.KH2(132365, "修改失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }
        /// <summary>
        /// 修改工站卡控
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateWksController(UpdateQTimeWksModel model)
        {
            // Mirrors UpdateWoController, with existence keyed by area code plus station code.
            string res = string.Empty;
            var validator = new UpdateQTimeWksModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            try
            {
                var isCheck = _cfgTimeCnstrntByWksTypeRepository.GetWksControllerListByWks(model.AreaCode,
                    model.WksCode);
                if (!isCheck.Any())
                {
                    return Lang.KH2(132588, "获取不到数据");
                }

                return _cfgTimeCnstrntByWksTypeRepository.UpdateWksController(model) ? string.Empty : Lang.KH2(132365, "修改失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }
        /// <summary>
        /// 删除工单站点卡控
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteWoController(DeleteQTimeWoModel model)
        {
            // Deletion requires an existing constraint for the work order and station code;
            // otherwise "no data found" is returned before any delete is attempted.
            string res = string.Empty;
            var validator = new DeleteQTimeWoModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            try
            {
                var isCheck = _cfgTimeCnstrntByWoRepository.GetWoControllerListByWks(model.WorkerOrder, model.WksCode);
                if (!isCheck.Any())
                {
                    return Lang.KH2(132588, "获取不到数据");
                }

                return _cfgTimeCnstrntByWoRepository.DeleteWoController(model) ? string.Empty : Lang.KH2(131747, "删除失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }
        /// <summary>
        /// 删除站点卡控
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteWksController(DeleteQTimeWksModel model)
        {
            // Mirrors DeleteWoController, with existence keyed by area code plus station code.
            string res = string.Empty;
            var validator = new DeleteQTimeWksModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            try
            {
                var isCheck =
                    _cfgTimeCnstrntByWksTypeRepository.GetWksControllerListByWks(model.AreaCode, model.WksCode);
                if (!isCheck.Any())
                {
                    return Lang.KH2(132588, "获取不到数据");
                }

                return _cfgTimeCnstrntByWksTypeRepository.DeleteWksController(model) ? string.Empty : Lang.KH2(131747, "删除失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }
        /// <summary>
        /// 获取最终评级列表
        /// </summary>
        /// <returns></returns>
        public List<object> GetFinalGradeList()
        {
            // An exception is logged and answered with an empty list.
            List<object> res = new List<object>();
            try
            {
                res = _configFinalGradeRepository.GetFinalGradeList();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return res;
        }

        /// <summary>
        /// 添加最终评级
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddFinalGrade(AddFinalGradeModel model)
        {
            // Adds a mapping from customer, EL grade and exterior grade to a final grade and its
            // code.
            string res = string.Empty;
            var validator = new AddFinalGradeModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            // Uniqueness covers customer, EL grade and exterior grade only, so adding customer A
            // with EL X and exterior Y again is rejected even when the final grade differs.
            if (_configFinalGradeRepository.QueryList(s => s.customer == model.Customer &&
                                                       s.el_grade == model.ElGrade &&
                                                       s.exterior_grade == model.ExGrade).Count > 0)
            {
                return Lang.KH2(131740, "该设置已存在，请勿重复添加");
            }
            try
            {
                // The final grade and its code are stored as given; only the three key fields take
                // part in the duplicate check.
                config_finalgrade cf = new config_finalgrade
                {
                    customer = model.Customer,
                    el_grade = model.ElGrade,
                    exterior_grade = model.ExGrade,
                    final_grade = model.FinalGrade,
                    final_gradecode = model.FinalGradeCode
                };
                return _configFinalGradeRepository.AddData(cf) > 0 ? string.Empty : Lang.KH2(131988, "新增失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }

        /// <summary>
        /// 修改最终评级
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateFinalGrade(AddFinalGradeModel model)
        {
            // Reuses the add validator, so updates must satisfy the same rules as new mappings.
            string res = string.Empty;
            var validator = new AddFinalGradeModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            try
            {
                // Looks the record up by the same three key fields; the argument order here is
                // customer, exterior grade, EL grade.
                var grade = _configFinalGradeRepository.GetCheckUnique(model.Customer,
                            model.ExGrade, model.ElGrade);
                if (!grade.Any())
                {
                    return Lang.KH2(131741, "没有数据");
                }
                return _configFinalGradeRepository.UpdateFinalGrade(model) ? string.Empty : Lang.KH2(132365, "修改失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }

        /// <summary>
        /// 删除最终评级
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DeleteFinalGrade(DeleteGradeModel model)
        {
            // Deletes a final grade mapping unless it is in use; the lookup, usage check and
            // delete share one transaction.
            string res = string.Empty;
            var validator = new DeleteGradeModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            try
            {
              // The transaction opens before the existence check, so every early return below
              // rolls it back first.
              _unitOfWork.BeginTran();
              var grade = _configFinalGradeRepository.GetCheckUnique(model.Customer,
                            model.ExGrade, model.ElGrade);
              if (!grade.Any())
              {
                _unitOfWork.RollBackTran();
                return Lang.KH2(131741, "没有数据");
              }
              // Usage is judged only by customer: each work order returned for model.Customer is
              // checked, and the first with any assembly status record stops the delete.
              var orderInfos = _workOrderInfoRepository.GetOptionCheck(model.Customer);
              if (orderInfos.Any())
              {
                foreach (var item in orderInfos)
                {
                  var workOrder = item.workorder;
                  var assemblyStatus = _assemblyStatusRepository.GetAssemblyStatusByWorkOrder(workOrder);
                  if (assemblyStatus.Any())
                  {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(132590, "已被使用，无法删除");
                  }
                }
              }
              // Commit follows the delete whichever boolean it returns; that boolean then selects
              // the empty string or the delete-failure text.
              var deleted = _configFinalGradeRepository.DeleteFinalGrade(model);
              _unitOfWork.CommitTran();
              return deleted ? string.Empty : Lang.KH2(131747, "删除失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
                // Rollback in the catch undoes whatever part of the transaction ran before the
                // exception.
                _unitOfWork.RollBackTran();
            }

            return res;
        }
        /// <summary>
        /// 查询标签模板
        /// </summary>
        /// <returns></returns>
        public List<object> GetMarkLabel()
        {
            // An exception is logged and answered with an empty list.
            var res = new List<object>();
            try
            {
                res = _configMarkLabelsRepository.GetMarkLabelList();
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
            }

            return res;
        }
        /// <summary>
        /// 新增标签模板
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string AddMarkLabel(AddMarkLabelModel model)
        {
            // Adds a label template keyed by model.Id. New templates always start active
            // (active_flag = 1); station_type comes from Type and data_type from DataType.
            var res = string.Empty;
            var validator = new AddMarkLabelModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }

            // An existing template with the same id blocks the insert, and this check runs after
            // validation and before the try.
            if (_configMarkLabelsRepository.GetMarkLabelUnique(model.Id).Any())
            {
                return "数据已存在";
            }

            try
            {

                config_marklabels cm = new config_marklabels
                {
                    marklabel_id = model.Id,
                    marklabel_desc = model.Desc,
                    station_type = model.Type,
                    workorder = model.WorkOrder,
                    active_flag = 1,
                    data_type = model.DataType
                };
                // AddData above zero counts as success; otherwise the add-failure text is
                // returned.
                return _configMarkLabelsRepository.AddData(cm) > 0 ? string.Empty : Lang.KH2(132362, "新增失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }
        /// <summary>
        /// 更新标签模板
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateMarkLabel(UpdateMarkLabelModel model)
        {
            // The template must already exist under model.Id, or "data does not exist" is returned
            // before any update.
            var res = string.Empty;
            var validator = new UpdateMarkLabelModelValidator();
            var result = validator.Validate(model);
            if (result.IsValid == false)
            {
                return result.Errors[0].ErrorMessage;
            }
            try
            {
                var isCheckUnique = _configMarkLabelsRepository.GetMarkLabelUnique(model.Id);
                if (!isCheckUnique.Any())
                {
                    return Lang.KH2(131743, "数据不存在");
                }

                return _configMarkLabelsRepository.UpdateMarkLabel(model) ? string.Empty : "更新失败";
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }

            return res;
        }
        /// <summary>
        /// 更改模板状态
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string ChangeMarkLabel(UpdateMarkLabelStatusModel model)
        {
            // No validator runs here. The template is loaded by marklabel_id, only its active_flag
            // is changed, and the whole entity is saved back.
            var res = string.Empty;
            try
            {
                var entity = _configMarkLabelsRepository.QuerySingle(t => t.marklabel_id == model.Id);
                if (entity == null)
                {
                    // model.Id fills the {0} placeholder, so the caller sees which template id was
                    // not found.
                    return Lang.KH2(131744, "未找到对应模板，模板id:【{0}】", model.Id);
                }

                // Any value in ActivityFlag is copied as given; no range is checked here.
                entity.active_flag = model.ActivityFlag;
                return _configMarkLabelsRepository.UpdateSingle(entity) ? string.Empty : Lang.KH2(131645, "更新失败");
            }
            catch (Exception e)
            {
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666, "执行异常");
            }
            return res;
        }

    }
}

/*
 * Reads, saves and deletes records that hold min/max bounds for Pmax, TempEnv, FF, ISC and VOC,
 * keyed by work order and gear, by passing each call on to the injected repository. Save checks
 * required fields and bound order first, then updates a matching record or inserts a new one. Each
 * public method catches any exception, logs it and returns a fallback value instead of throwing.
 * Save and Delete return an empty string on success and a message on failure.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.MesMain;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using System.Linq.Expressions;



namespace WebMes_L8.Application.Services.Service.WorkOrder
{
    public class IvUploadControlService : IIvUploadControlService
    {
        private readonly ILogger<IvUploadControlService> _logger;
        private readonly IIvUploadControlRepository _ivUploadControlRepository;


        public IvUploadControlService(
            ILogger<IvUploadControlService> logger,
            IIvUploadControlRepository ivUploadControlRepository)
        {
            _logger = logger;
            _ivUploadControlRepository = ivUploadControlRepository;
        }

        public List<object> GetList(string workOrder)
        {
            try
            {
                return _ivUploadControlRepository.GetListByWorkOrder(workOrder);
            }
            catch (Exception ex)
            {
                // The catch returns an empty list, so a failed query looks the same to callers as
                // a work order with no rows.
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return new List<object>();
            }
        }

        public string Save(SaveIvUploadControlModel model)
        {
            try
            {
                // Checks run in order and the first failure is returned. Work order comes before
                // gear, then each range.
                if (string.IsNullOrEmpty(model.WorkOrder)) return Lang.First2(131916, "工单不能为空");
                
                if (string.IsNullOrEmpty(model.Gear)) return Lang.First2(20878, "功率档位不能为空");

                // The ?? chain stops at the first non-null message. If both Pmax and FF are
                // inverted, only the Pmax message comes back.
                var rangeErr =
                    CheckRange("Pmax", model.PmaxMin, model.PmaxMax) ??
                    CheckRange("TempEnv", model.TempEnvMin, model.TempEnvMax) ??
                    CheckRange("FF", model.FFMin, model.FFMax) ??
                    CheckRange("ISC", model.ISCMin, model.ISCMax) ??
                    CheckRange("VOC", model.VOCMin, model.VOCMax);
                if (rangeErr != null) return rangeErr;

                var now = DateTime.Now;
                // The match is first looked up by Id. Only when that finds nothing and the Id is
                // unset (<= 0) does it fall back to work order plus gear. For example, Id 0 with a
                // pair that is already stored updates that row instead of adding a duplicate. An
                // Id above 0 that matches nothing falls through and inserts a new row.
                var exists = _ivUploadControlRepository.QuerySingle(it => it.Id == model.Id);
                if (exists == null && model.Id <= 0)
                    exists = _ivUploadControlRepository.GetByWorkOrderAndGear(model.WorkOrder, model.Gear);

                if (exists != null)
                {
                    // WorkOrder is not overwritten on update, so an existing record keeps its
                    // original work order.
                    exists.Gear = model.Gear;
                    exists.PmaxMin = model.PmaxMin;
                    exists.PmaxMax = model.PmaxMax;
                    exists.TempEnvMin = model.TempEnvMin;
                    exists.TempEnvMax = model.TempEnvMax;
                    exists.FFMin = model.FFMin;
                    exists.FFMax = model.FFMax;
                    exists.ISCMin = model.ISCMin;
                    exists.ISCMax = model.ISCMax;
                    exists.VOCMin = model.VOCMin;
                    exists.VOCMax = model.VOCMax;
                    exists.UpdateTime = now;
                    exists.UpdateUser = model.UserName;
                    // Success means the repository reported a result above zero.
                    return _ivUploadControlRepository.Update(exists) > 0 ? "" : Lang.First2(131909, "更新失败");
                }
                else
                {
                    var entity = new IvUploadControl
                    {
                        WorkOrder = model.WorkOrder,
                        Gear = model.Gear,
                        PmaxMin = model.PmaxMin,
                        PmaxMax = model.PmaxMax,
                        TempEnvMin = model.TempEnvMin,
                        TempEnvMax = model.TempEnvMax,
                        FFMin = model.FFMin,
                        FFMax = model.FFMax,
                        ISCMin = model.ISCMin,
                        ISCMax = model.ISCMax,
                        VOCMin = model.VOCMin,
                        VOCMax = model.VOCMax,
                        CreateTime = now,
                        CreateUser = model.UserName,
                    };
                    var id = _ivUploadControlRepository.Add(entity);
                    if (id <= 0) return Lang.First2(130605, "新增失败");
                    // Copies entity.Id back into the caller's model so the caller can tell which
                    // record it just saved.
                    model.Id = entity.Id;
                    return "";
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Lang.First2(130666, "执行异常");
            }
        }

        /// <summary>
        /// Returns an empty string only when the repository reports a result above zero.
        /// </summary>
        public string Delete(int id)
        {
            try
            {
                var ok = _ivUploadControlRepository.Delete(id);
                return ok > 0 ? "" : Lang.First2(131747, "删除失败");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                return Lang.First2(130666, "执行异常");
            }
        }

        /// <summary>
        /// Returns null when the bounds are acceptable. The check only applies when both bounds are
        /// set: min 5 with max 3 returns the message with the name filled in, equal bounds pass,
        /// and a missing bound skips the check.
        /// </summary>
        private string CheckRange(string name, decimal? min, decimal? max)
        {
            if (min.HasValue && max.HasValue)
            {
                var a = min.Value;
                var b = max.Value;
                if (a > b) return Lang.First2(21536, "{0}下限不可大于上限，请重新设置", new[] { name });
            }
            return null;
        }
    }
}

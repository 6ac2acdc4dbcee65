/*
 * Manages barcode ranges that tie a workstation to a slice of a work order's serial numbers, hands
 * out the next serial from the active range, and records print requests and print logs. Ranges are
 * checked by CheckNumberIsVaild against assembly_status rows, ordered by their numeric waterCode,
 * and stored as ConfigVirtualId records where Status 1 marks the active one. Adding, editing or
 * switching on a range first resets the workstation's Status 1 ranges to 0 through
 * DisableOtherConfig before the new state is saved. GetNewNumberByMachine reads the active range
 * and the latest write detail not marked 3 to pick the next serial, and LineReturn later marks
 * that detail as succeeded or failed. The string-returning methods use a null or empty value for
 * success and message text for failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.ISystem;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public class VirtualIdService : IVirtualIdService
    {
        private readonly Microsoft.Extensions.Logging.ILogger<WeldingService> _logger;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IVirtualIdRepository _virtualIdRepository;
        private readonly IVirtualIdWriteDetailRepository _virtualIdWriteDetailRepository;
        private readonly WebMes_L8.Infrastructure.Interfaces.IWorkOrder.IWorkOrderRepository _workOrderRepository;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;

        public VirtualIdService(
            Microsoft.Extensions.Logging.ILogger<WeldingService> logger,
            IAssemblyStatusRepository assemblyStatusRepository,
            IVirtualIdRepository virtualIdRepository,
            IVirtualIdWriteDetailRepository virtualIdWriteDetailRepository,
            WebMes_L8.Infrastructure.Interfaces.IWorkOrder.IWorkOrderRepository workOrderRepository,
            IConfigWorkStationRepository configWorkStationRepository
        )
        {
            _logger = logger;
            _assemblyStatusRepository = assemblyStatusRepository;
            _virtualIdRepository = virtualIdRepository;
            _virtualIdWriteDetailRepository = virtualIdWriteDetailRepository;
            _workOrderRepository = workOrderRepository;
            _configWorkStationRepository = configWorkStationRepository;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit between quotes in the SQL text built by
        /// QueryVirtualIdConfig and GetNewNumberByMachine, e.g. O'B becomes O''B; null passes
        /// through as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>检查基础信息是否正确</summary>
        /// <returns>null时正常，不为null是错误信息</returns>
        public string CheckNumberIsVaild(VirtualCheckRequestModel model)
        {
            // Discards the resolved start and end rows and returns only the message, null when the
            // range is valid.
            return CheckNumberIsVaild(model, out _, out _);
        }

        /// <summary>检查基础信息是否正确</summary>
        /// <returns>null时正常，不为null是错误信息</returns>
        public string CheckNumberIsVaild(VirtualCheckRequestModel model, out assembly_status startNbr, out assembly_status endNbr, string ignoreKey = "")
        {
            // Cleared first so a caller sees null rows whenever validation stops before the
            // lookups below.
            startNbr = endNbr = null;

            if (model.StartNumber.IsEmpty()) return Lang.KH2(131311, "请输入起始条码");
            if (model.EndNumber.IsEmpty()) return Lang.KH2(131312, "请输入终止条码");

            // 获取起始条码和终止条码的实体
            startNbr = _assemblyStatusRepository.QuerySingle(a => a.serial_nbr == model.StartNumber);
            endNbr = _assemblyStatusRepository.QuerySingle(a => a.serial_nbr == model.EndNumber);

            // 显示错误
            string msg = string.Empty;
            // Both invalid-barcode messages can be joined into one, and a trailing '、' is trimmed
            // before returning; the work-order check below runs only once both rows exist, since
            // it reads their workorder.
            if (startNbr == null) msg += Lang.KH2(20716, "起始条码无效"); 
            if (endNbr == null) msg += Lang.KH2(20717, "终止条码无效");
            if (msg.NotEmpty()) return msg.TrimEnd('、');

            // 判断工单
            if (model.WorkOrder != startNbr.workorder) msg += Lang.KH2(20718, "起始条码不在该工单范围内");
            if (model.WorkOrder != endNbr.workorder) msg += Lang.KH2(20719, "终止条码不在该工单范围内");
            if (msg.NotEmpty()) return msg.TrimEnd('、');

            // 判断起始条码是否小于终止条码
            if (Convert.ToInt64(startNbr.waterCode) > Convert.ToInt64(endNbr.waterCode)) return Lang.KH2(132227, "起始条码不能大于终止条码");

            // 判断是否在其他区间
            var allConfig = _virtualIdRepository.QueryConfigByWorkOrder(model.WorkOrder);
            // When editing, ignoreKey removes the range being edited so it cannot clash with its
            // own stored bounds.
            if (ignoreKey.NotEmpty())
            {
                allConfig = allConfig.Where(a => !a.Key.Equals(ignoreKey)).ToArray();
            }
            if (allConfig.Length > 0)
            {
                foreach (var work in allConfig)
                {
                    if (work.WorkOrder != model.WorkOrder) continue;
                    // An endpoint clashes when it lies inside an existing range, bounds included:
                    // with an existing range of waterCode 100 to 200, a new start of 200 is
                    // rejected and 201 is accepted.
                    if (Convert.ToUInt64(startNbr.waterCode) >= Convert.ToUInt64(work.StartWaterCode) && Convert.ToUInt64(startNbr.waterCode) <= Convert.ToUInt64(work.EndWaterCode))
                        return Lang.KH2(132228, "起始条码已在被使用区间，区间：【{0}】~【{1}】", work.StartNumber, work.EndNumber);
                    if (Convert.ToUInt64(endNbr.waterCode) >= Convert.ToUInt64(work.StartWaterCode) && Convert.ToUInt64(endNbr.waterCode) <= Convert.ToUInt64(work.EndWaterCode))
                        return Lang.KH2(132229, "终止条码条码已在被使用区间，区间：【{0}】~【{1}】", work.StartNumber, work.EndNumber);
                }
            }
            return null;
        }
        /// <summary>
        /// Each config that QueryConfig returns for the workstation with Status 1 is set to 0 and
        /// saved with its own Update call.
        /// </summary>
        public void DisableOtherConfig(string wksId, string workOrder)
        {
            var configs = _virtualIdRepository.QueryConfig(wksId).Where(a => a.Status == 1).ToArray();
            foreach (var item in configs)
            {
                item.Status = 0;
                _virtualIdRepository.Update(item);
            }
        }
        /// <summary>
        /// Validates first, then fills the record from the resolved assembly_status rows, so stored
        /// numbers and water codes come from the database rather than the request; prefix and
        /// suffix come from the start row only. Older active ranges are reset before the insert,
        /// whose result is returned as the error text.
        /// </summary>
        public string AddVirtualIdConfig(VirtualIdConfigAddModel addModel)
        {
            string errorMsg = CheckNumberIsVaild(addModel, out assembly_status startNbr, out assembly_status endNbr);
            if (errorMsg.NotEmpty()) return errorMsg;
            var model = new ConfigVirtualId
            {
                WksId = addModel.WkdId,
                WorkOrder = addModel.WorkOrder,
                StartNumber = startNbr.serial_nbr,
                StartWaterCode = startNbr.waterCode,
                suffix = startNbr.suffix,
                prefix = startNbr.prefix,
                EndNumber = endNbr.serial_nbr,
                EndWaterCode = endNbr.waterCode,
                Status = 1
            };
            // 将旧记录置为0
            DisableOtherConfig(model.WksId, model.WorkOrder);
            return _virtualIdRepository.Insert(model);
        }
        public VirtualIdConfigModel QueryVirtualIdConfig(VirtualIdConfigQueryModel model)
        {
            // LastWriteNumber stays empty when no range exists or nothing has been written under
            // it.
            var result = new VirtualIdConfigModel { Area = model.Area, Line = model.Line, WkdId = model.WksId, LastWriteNumber = "" };

            var config = _virtualIdRepository.QueryConfigSingle(model.WksId, model.WorkOrder);

            // 没有传入工单时，查询配置工单，否则查询传入工单
            if (model.WorkOrder.IsEmpty())
                result.WorkOrder = config == null ? "" : config.WorkOrder;
            else
                result.WorkOrder = model.WorkOrder;

            // 查询工单
            dynamic res1 = _workOrderRepository.GetWoInfo(result.WorkOrder).FirstOrDefault();
            // Fields of the dynamic row bind at run time; with no matching work order, WorkType
            // and NumberCount stay unset.
            if (res1 != null)
            {
                result.WorkType = res1.workorder_type_desc;
                result.NumberCount = res1.plan_qty;
            }

            // A stored config wins: its WorkOrder overwrites the one chosen above.
            if (config != null)
            {
                result.Key = config.Key;
                result.StartNumber = config.StartNumber;
                result.EndNumber = config.EndNumber;
                result.Status = config.Status;
                result.WorkOrder = config.WorkOrder;

                // 获取最后写入那一条条码
                var lastWriteNbr = _virtualIdWriteDetailRepository.QueryDetialByConfigKey(config.Key).OrderByDescending(a => a.WriteStamp).FirstOrDefault();
                // The newest write is chosen by the highest WriteStamp.
                if (lastWriteNbr != null && lastWriteNbr.Key.NotEmpty())
                    result.LastWriteNumber = lastWriteNbr.Number;
            }
            else
            {
                // 新添加一条时，默认添加工单的第一条和最后一条的一小部分
                var sql = $@"select * from ( select top 1 * from assembly_status where workorder='{SqlText(result.WorkOrder)}' order by waterCode) a
                                 UNION ALL
                                 select* from(select top 1 * from assembly_status where workorder = '{SqlText(result.WorkOrder)}' order by waterCode desc) b";
                // The union yields at most two rows, the lowest and highest waterCode of the work
                // order; when the work order has one row, it appears twice.
                var firstAndLastSerials = _assemblyStatusRepository.Query<assembly_status>(sql).ToList();
                if (firstAndLastSerials.Count > 0)//当配置机台信息时 条码从配置记录的条码继续
                {
                    string sqlconfig = $"select top 1 * from mes_main.dbo.config_virtualId where _flag = 1 and workorder = '{SqlText(result.WorkOrder)}' ORDER BY end_water_code DESC ";
                    var virid = _virtualIdRepository.Query<ConfigVirtualId>(sqlconfig).ToList().FirstOrDefault();
                    // The continuation point is the largest end_water_code among configs flagged 1
                    // for this work order on any workstation, or "0" when there is none.
                    var lastWaterCode = virid == null ? "0" : virid.EndWaterCode;
                    //获取范围内的条码
                    firstAndLastSerials = firstAndLastSerials.Where(a => (!a.waterCode.IsEmpty()) && long.Parse(a.waterCode) > long.Parse(lastWaterCode)).OrderBy(a => a.waterCode).ToList();
                    // Only rows past that point remain. Example: first waterCode 1, last 500,
                    // highest configured end 200 leaves only the last row, so the suggested start
                    // and end are both that serial; with a configured end of 500 nothing remains
                    // and the exception is thrown.
                    if (firstAndLastSerials.Count == 0)
                    {
                        throw new Exception($"工单：{result.WorkOrder}条码已被其他机台号绑定完");
                    }
                    if (firstAndLastSerials.Count > 0)
                    {
                        result.StartNumber = firstAndLastSerials.FirstOrDefault().serial_nbr;
                        result.EndNumber = firstAndLastSerials.LastOrDefault().serial_nbr;
                    }
                }
            }

            return result;
        }
        public string EditVirtualIdConfig(VirtualIdConfigEditModel editModel)
        {
            // An unknown key falls back to creating a new range from the same request.
            var config = _virtualIdRepository.Get<ConfigVirtualId>(editModel.Key, 1);
            if (config == null) return AddVirtualIdConfig(editModel);
            var msg = CheckNumberIsVaild(editModel, out assembly_status startNbr, out assembly_status endNbr, config.Key);
            if (msg.IsEmpty()) // 索引起始条码并判断生成的起始条码和终止条码是否可用
            {
                // Only numbers and water codes are replaced; WksId, WorkOrder, prefix and suffix
                // keep their stored values.
                config.StartNumber = startNbr.serial_nbr;
                config.StartWaterCode = startNbr.waterCode;
                config.EndNumber = endNbr.serial_nbr;
                config.EndWaterCode = endNbr.waterCode;
                // The reset must run before Status is set and saved, because it also resets this
                // record when it is active; the Update then re-activates it.
                DisableOtherConfig(config.WksId, config.WorkOrder);
                config.Status = 1;
                return _virtualIdRepository.Update(config);
            }

            return msg;
        }
        public string ChangeVirtualIdConfig(VirtualIdChangeModel model)
        {
            var single = _virtualIdRepository.Get<ConfigVirtualId>(model.Key, 1);
            if (single == null) return Lang.KH2(131316, "查询不到该记录");

            // The reset runs before the update, so switching on leaves this record as the
            // workstation's active one; for status 0 the reset has already switched off the
            // workstation's active ranges, including this one if it was active, and "" is returned
            // without saving single.
            single.Status = model.Status;
            //关闭条码生成，
            DisableOtherConfig(single.WksId, single.WorkOrder);
            if (model.Status == 0)
                return "";
            return _virtualIdRepository.Update(single);

        }
        public List<NumberListResponse> NumberQuery(NumberQueryModel model)
        {
            // Missing times default to a window from stamp 0 to now; DateTime.Parse throws on
            // unreadable time text.
            long begin = 0L; // 转换时间
            long end = DateTime.Now.Stamp(true);
            var result = new List<NumberListResponse>();
            if (model.BeginTime.NotEmpty()) begin = DateTime.Parse(model.BeginTime).Stamp(true);
            if (model.EndTime.NotEmpty()) end = DateTime.Parse(model.EndTime).Stamp(true);
            // 查询条码
            int seq = 0;
            var data = _virtualIdWriteDetailRepository.QueryDetialByWriteTime(begin, end, model.Number);
            // Results are listed newest first and numbered from 1 in that order.
            foreach (var item in data.OrderByDescending(s => s.WriteDate))
            {
                result.Add(new NumberListResponse
                {
                    seq = ++seq,
                    Key = item.Key,
                    Number = item.Number,
                    WorkOrder = item.workorder,
                    WriteTime = item.WriteTime
                });
            }
            return result;
        }
        public SerialLineGet GetNewNumberByMachine(string wksId)
        {
            // Each outcome inserts a write-detail record: WriteResults 3 with the message on every
            // rejection, otherwise 1 with the serial until LineReturn sets 2 or 3.
            var data = new VirtualIdWriteDetail { WriteStamp = DateTime.Now.Stamp(true), WriteResults = 1 };
            var result = new SerialLineGet();
            #region 校验生码条件

            var wks = _configWorkStationRepository.GetWorkStationUnique(wksId);
            if (wks.Count < 1)
            {
                result.msg = $"机台编号{wksId}在MES中不存在";
                data.WriteResults = 3; data.Msg = result.msg;
                _virtualIdWriteDetailRepository.Insert(data);
                return result;
            }
            var forUpdate = wks.First();
            // The first Status 1 config of the workstation is used.
            var config = _virtualIdRepository.QueryConfig(wksId).ToList().FindAll(a => a.Status == 1).FirstOrDefault();
            if (config == null)
            {
                result.msg = $"对应机台号{wksId}未配置条码区间或者配置信息未锁定";
                data.WriteResults = 3; data.Msg = result.msg;
                _virtualIdWriteDetailRepository.Insert(data);
                return result;
            }
            // 获取最新的条码记录 用来查询是否条码生成已经达到最大值
            string strSql = $"select top 1 * from mes_main.dbo.virtualId_write_detail where _flag = 1 and write_results!=3 and config_key = '{SqlText(config.Key)}' ORDER BY write_stamp DESC ";
            var detail = _virtualIdWriteDetailRepository.Query<VirtualIdWriteDetail>(strSql).FirstOrDefault();
            string lastWaterCode = "0";
            if (detail != null && detail.Key.NotEmpty())
                lastWaterCode = detail.WaterCode;
            else
                lastWaterCode = (Convert.ToInt64(config.StartWaterCode) - 1).ToString();
            // Once the last written water code reaches the range end, the range is used up. With no
            // earlier record the lookup starts just before the config's start water code.
            if (Convert.ToInt64(lastWaterCode) >= Convert.ToInt64(config.EndWaterCode))
            {
                result.msg = $"机台编号{wksId}生码已经结束";
                data.WriteResults = 3; data.Msg = result.msg;
                _virtualIdWriteDetailRepository.Insert(data);
                return result;
            }
            #endregion
            // The lookup is relative to the position and the range's work order; null means the
            // work order has no serial after that position.
            var nextNbr = _assemblyStatusRepository.GetNextSerialNbrByWaterCode(lastWaterCode, config.WorkOrder);

            if (nextNbr == null)
            {
                result.msg = $"工单号{config.WorkOrder}没有最新条码";
                data.WriteResults = 3; data.Msg = result.msg;
                _virtualIdWriteDetailRepository.Insert(data);
                return result;
            }
            data.ConfigKey = config.Key;
            data.Number = nextNbr.serial_nbr;
            data.WaterCode = nextNbr.waterCode;
            // A non-empty insert result means the record was not saved, and no serial is handed to
            // the caller.
            if (_virtualIdWriteDetailRepository.Insert(data).NotEmpty())
            {
                result.msg = "条码记录写入失败";
                return result;
            };
            result.serialNbr = nextNbr.serial_nbr;
            // The record key is returned so the caller can report the outcome through LineReturn.
            result.key = data.Key;
            return result;
        }
        public string LineReturn(string key, string result)
        {
            var single = _virtualIdWriteDetailRepository.Get<VirtualIdWriteDetail>(key, 1);
            if (single == null) return "未获取到组件的写入记录";

            // A null or empty result marks success as 2; any text marks failure as 3 and is kept
            // as Msg.
            single.WriteResults = string.IsNullOrEmpty(result) ? 2 : 3;
            single.Msg = result;
            single.Updated = DateTime.Now.Stamp(true);
            return _virtualIdWriteDetailRepository.Update(single, true);
        }
        public VirtualIdWriteDetail[] LatestWriteDetail(string wksId, long after = 0)
        {
            if (wksId.IsEmpty()) return new VirtualIdWriteDetail[0];
            // An after of 0 returns nothing rather than all records. Otherwise after is passed as
            // the begin with an end of 0, and only stamps strictly greater are kept, so a record
            // stamped exactly at after is dropped.
            if (after == 0) return new VirtualIdWriteDetail[0];
            return WritedDetail(wksId, after, 0).Where(x => x.WriteStamp > after).ToArray();
        }
        public VirtualIdWriteDetail[] WritedDetail(string wksId, long begin = 0, long end = 0)
        {
            if (wksId.IsEmpty()) return new VirtualIdWriteDetail[0];
            return _virtualIdRepository.QueryWriteDetailByWksId(wksId, begin, end);
        }
        public string RequestPrint(string ip, string username, string wksId, string code)
        {
            var flag = 1L;
            // A request missing the workstation or the code is still inserted, flagged 3 instead
            // of 1.
            if (wksId.IsEmpty() || code.IsEmpty())
            {
                flag = 3;
            }
            var serial_nbr = code;
            var data = new VirtualIdPrintRequest
            {
                Flag = flag,
                ip = ip,
                username = username,
                wks_id = wksId,
                code = code,
                serial_nbr = serial_nbr,
            };
            return _virtualIdRepository.Insert(data);
        }
        public VirtualIdPrintRequest[] DispatchPrint(string areaCode, string lineId, string wksId, long after)
        {
            // An after of 0 returns nothing rather than dispatching every request.
            if (after == 0) return new VirtualIdPrintRequest[0];
            return _virtualIdRepository.DispatchPrint(areaCode, lineId, wksId, after);
        }
        public string ExecutePrint(string ip, string username, string code, string serialNbr)
        {
            if (code.IsEmpty() && serialNbr.IsEmpty()) return Lang.KH2(132232, "没有指定要打印的内容");
            // serialNbr falls back to code, so the log always carries the printed value in
            // serial_nbr.
            if (serialNbr.IsEmpty()) serialNbr = code;
            var data = new VirtualIdPrintLog
            {
                ip = ip,
                username = username,
                code = code,
                serial_nbr = serialNbr
            };
            return _virtualIdRepository.Insert(data);
        }
    }
}

/*
 * Binds a contiguous range of a work order's barcodes, ordered by water code, to a workstation,
 * then hands those barcodes out one at a time. Adding or editing a range checks it with
 * CheckNumberIsVaild, then sets every active config of the workstation to Status 0 before saving
 * its own config with Status 1, which is what GetNewNumberByMachine looks for.
 * GetNewNumberByMachine resumes after the last write detail of that config not marked 3 and stores
 * a write-detail row for each attempt, failures included. LineReturn later marks the issued row 2
 * or 3 from the line's reply. Print requests and print logs are stored through the virtual ID
 * repository.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using Util;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IPersonnel;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Repositories.Manufacture;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public class VirtualIdService : IVirtualIdService
    {
        private readonly ILogger<WeldingService> _logger;
        private readonly IAssemblyStatusRepository _assemblyStatusRepository;
        private readonly IVirtualIdRepository _virtualIdRepository;
        private readonly IVirtualIdWriteDetailRepository _virtualIdWriteDetailRepository;
        private readonly IWorkOrderRepository _workOrderRepository;
        private readonly IConfigWorkStationRepository _configWorkStationRepository;

        public VirtualIdService(ILogger<WeldingService> logger,IAssemblyStatusRepository assemblyStatusRepository, IVirtualIdRepository virtualIdRepository, IVirtualIdWriteDetailRepository virtualIdWriteDetailRepository, IWorkOrderRepository workOrderRepository,IConfigWorkStationRepository configWorkStationRepository)
        {
            _logger = logger;
            _assemblyStatusRepository = assemblyStatusRepository;
            _virtualIdRepository = virtualIdRepository;
            _virtualIdWriteDetailRepository = virtualIdWriteDetailRepository;
            _workOrderRepository = workOrderRepository;
            _configWorkStationRepository = configWorkStationRepository;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a single-quoted T-SQL literal,
        /// e.g. ab'c becomes ab''c; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Discards the barcode records found during validation and keeps only the message; null
        /// means the range passed.
        /// </summary>
        public string CheckNumberIsVaild(VirtualCheckRequestModel model)
        {
            return CheckNumberIsVaild(model, out _, out _);
        }

        /// <summary>
        /// Runs its checks in this order: both numbers given, both exist in assembly_status, both
        /// belong to model.WorkOrder, start not above end, no overlap with another config of the
        /// work order. The first failing stage returns its localized message and null means valid.
        /// ignoreKey drops one config from the overlap check, so an edited config is not compared
        /// against itself.
        /// </summary>
        public string CheckNumberIsVaild(VirtualCheckRequestModel model, out assembly_status startNbr, out assembly_status endNbr, string ignoreKey = "")
        {
            // The out parameters must be assigned before the early returns; after the lookups they
            // hold whatever was found, even when a later check fails.
            startNbr = endNbr = null;

            if (model.StartNumber.IsEmpty())
            {
                return Lang.KH2(131311, "请输入起始条码");
            }
            if (model.EndNumber.IsEmpty())
            {
                return Lang.KH2(131312, "请输入终止条码");
            }

            //校验条码是否存在
            startNbr = _assemblyStatusRepository.QuerySingle(a => a.serial_nbr == model.StartNumber);
            // Both endpoints are looked up before anything is reported, so the messages for a
            // missing start and a missing end can be combined into one string.
            endNbr = _assemblyStatusRepository.QuerySingle(a => a.serial_nbr == model.EndNumber);
            var msg = string.Empty;
            if (startNbr == null)
            {
                msg += Lang.KH2(20716, "起始条码无效");
            }
            if (endNbr == null)
            {
                msg += Lang.KH2(20717, "终止条码无效");
            }
            if (msg.NotEmpty())
            {
                // Both messages are appended into one string; TrimEnd removes a trailing '、'
                // separator if the localized text ends with one.
                return msg.TrimEnd('、');
            }

            //校验条码是否属于当前工单
            if (model.WorkOrder != startNbr.workorder)
            {
                msg += Lang.KH2(20718, "起始条码不在该工单范围内");
            }
            if (model.WorkOrder != endNbr.workorder)
            {
                msg += Lang.KH2(20719, "终止条码不在该工单范围内");
            }
            if (msg.NotEmpty())
            {
                return msg.TrimEnd('、');
            }

            //校验起始条码是否大于等于终止条码
            if (Convert.ToInt64(startNbr.waterCode) > Convert.ToInt64(endNbr.waterCode))
            {
                // Water codes are compared as Int64, so leading zeros do not count: start "0099"
                // against end "100" is 99 ≤ 100 and passes. Equal codes are allowed and give a
                // one-barcode range.
                return Lang.KH2(132227, "起始条码不能大于终止条码");
            }

            //校验条码区间是是否被别的工单占用
            var configs = _virtualIdRepository.QueryConfigByWorkOrder(model.WorkOrder);
            if (ignoreKey.NotEmpty())
            {
                // Used by EditVirtualIdConfig to leave the config being edited out of the overlap
                // check.
                configs = configs.Where(a => a.Key.Equals(ignoreKey) == false).ToArray();
            }
            if (configs.Length > 0)
            {
                foreach (var config in configs)
                {
                    if (config.WorkOrder == model.WorkOrder)
                    {
                        // An endpoint is in use when it falls inside an existing range, bounds
                        // included. For example, with an existing range of 100–200, a new start of
                        // 150 or 200 is rejected with message 132228.
                        if (Convert.ToUInt64(startNbr.waterCode) >= Convert.ToUInt64(config.StartWaterCode) && Convert.ToUInt64(startNbr.waterCode) <= Convert.ToUInt64(config.EndWaterCode))
                        {
                            return Lang.KH2(132228, "起始条码已在被使用区间，区间：【{0}】~【{1}】", config.StartNumber, config.EndNumber);
                        }
                        else if (Convert.ToUInt64(endNbr.waterCode) >= Convert.ToUInt64(config.StartWaterCode) && Convert.ToUInt64(endNbr.waterCode) <= Convert.ToUInt64(config.EndWaterCode))
                        {
                            return Lang.KH2(132229, "终止条码条码已在被使用区间，区间：【{0}】~【{1}】", config.StartNumber, config.EndNumber);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Filters by workstation only and writes one update per active config. Callers run it
        /// before saving their own config with Status 1, so that config is the active entry
        /// GetNewNumberByMachine finds.
        /// </summary>
        public void DisableOtherConfig(string wksId, string workOrder)
        {
            var configAll = _virtualIdRepository.QueryConfig(wksId);
            foreach (var config in configAll.Where(a => a.Status == 1).ToArray())
            {
                config.Status = 0;
                _virtualIdRepository.Update<ConfigVirtualId>(config);
            }
        }

        /// <summary>
        /// Prefix and suffix come from the start barcode's record. The repository's Insert returns
        /// a string that GetNewNumberByMachine treats as an error when it is not empty.
        /// </summary>
        public string AddVirtualIdConfig(VirtualIdConfigAddModel addModel)
        {
            var msg = CheckNumberIsVaild(addModel, out assembly_status startNbr, out assembly_status endNbr);
            if (msg.NotEmpty())
            {
                return msg;
            }

            var config = new ConfigVirtualId
            {
                WksId = addModel.WkdId,
                WorkOrder = addModel.WorkOrder,
                StartNumber = startNbr.serial_nbr,
                StartWaterCode = startNbr.waterCode,
                suffix = startNbr.suffix,
                prefix = startNbr.prefix,
                EndNumber = endNbr.serial_nbr,
                EndWaterCode = endNbr.waterCode,
                Status = 1, // 默认选中
            };
            // Runs before the insert so the new config is not among the ones being disabled.
            DisableOtherConfig(config.WksId, config.WorkOrder);
            return _virtualIdRepository.Insert(config);
        }

        /// <summary>
        /// Returns the workstation's stored config when there is one. Otherwise it proposes a range
        /// made of the work order's barcodes that lie above every water code already configured for
        /// it.
        /// </summary>
        public VirtualIdConfigModel QueryVirtualIdConfig(VirtualIdConfigQueryModel model)
        {
            var ret = new VirtualIdConfigModel
            {
                Area = model.Area,
                Line = model.Line,
                WkdId = model.WksId,
                LastWriteNumber = "",
            };

            //取配置记录
            var config = _virtualIdRepository.QueryConfigSingle(model.WksId, model.WorkOrder);

            //取工单口令
            if (model.WorkOrder.IsEmpty())
            {
                // With no work order in the request, the stored config's work order is used, or an
                // empty string when there is none.
                ret.WorkOrder = config == null ? "" : config.WorkOrder;
            }
            else
            {
                ret.WorkOrder = model.WorkOrder;
            }

            //取列表码范围和工单类型
            var wo = _workOrderRepository.GetWoInfo(ret.WorkOrder).FirstOrDefault();
            if (wo != null)
            {
                ret.WorkType = wo.workorder_type_desc;
                // The work order's planned quantity is reported as the number count.
                ret.NumberCount= wo.plan_qty;
            }

            //取历史最后写入记录
            if (config != null)
            {
                ret.Key = config.Key;
                ret.StartNumber = config.StartNumber;
                ret.EndNumber = config.EndNumber;
                ret.Status = config.Status;
                // A stored config's work order replaces the one chosen above.
                ret.WorkOrder = config.WorkOrder;

                // 配置码历史记录
                var last = _virtualIdWriteDetailRepository.QueryDetialByConfigKey(config.Key).OrderByDescending(a => a.WriteStamp).FirstOrDefault();
                if (last != null && last.Key.NotEmpty())
                {
                    ret.LastWriteNumber = last.Number;
                }
            }
            else
            {
                // 取工单首尾条码
                var workOrder = EscapeSql(ret.WorkOrder);
                // UNION ALL of two top-1 queries yields at most two rows: the first and the last
                // barcode of the work order by waterCode ordering.
                var sql = "select * from ( select top 1 * from assembly_status where workorder='" + workOrder + "' order by waterCode) a\r\n"
                    + "                                 UNION ALL\r\n"
                    + "                                 select* from(select top 1 * from assembly_status where workorder = '" + workOrder + "' order by waterCode desc) b";
                var numbers = _assemblyStatusRepository.Query<assembly_status>(sql).ToList();
                if (numbers.Count > 0)
                {
                    // 取该工单已配置的最大水号
                    var lastSql = "select top 1 * from mes_main.dbo.config_virtualId where _flag = 1 and workorder = '" + workOrder + "' ORDER BY end_water_code DESC ";
                    var lastConfig = _virtualIdRepository.Query<ConfigVirtualId>(lastSql).ToList().FirstOrDefault();
                    // "0" when nothing is configured yet, so every row with a positive water code
                    // passes the filter below.
                    var lastWaterCode = lastConfig == null ? "0" : lastConfig.EndWaterCode;
                    // With no earlier config and rows of water codes 1 and 500, both remain and
                    // the proposal is 1 to 500. If the highest configured end is 500 or more, both
                    // rows are dropped and the exception below is thrown.
                    numbers = numbers.Where(a => !a.waterCode.IsEmpty() && long.Parse(a.waterCode) > long.Parse(lastWaterCode)).OrderBy(a => a.waterCode).ToList();
                    if (numbers.Count == 0)
                    {
                        // Thrown rather than returned as a message, unlike the other outcomes of
                        // this method.
                        throw new Exception("工单：" + ret.WorkOrder + "条码已被其他机台号绑定完");
                    }
                    ret.StartNumber = numbers.FirstOrDefault().serial_nbr;
                    ret.EndNumber = numbers.LastOrDefault().serial_nbr;
                }
            }

            return ret;
        }

        public string EditVirtualIdConfig(VirtualIdConfigEditModel editModel)
        {
            // When no record matches the key, the edit model is handed to AddVirtualIdConfig and
            // saved as a new config.
            var config = _virtualIdRepository.Get<ConfigVirtualId>(editModel.Key, 1); // 找到当前配置记录
            if (config == null)
            {
                return AddVirtualIdConfig(editModel);
            }

            // The config's own key is ignored in the overlap check, so keeping the same range
            // passes.
            var msg = CheckNumberIsVaild(editModel, out assembly_status startNbr, out assembly_status endNbr, config.Key);
            if (msg.IsEmpty())
            {
                config.StartNumber = startNbr.serial_nbr;
                config.StartWaterCode = startNbr.waterCode;
                config.EndNumber = endNbr.serial_nbr;
                config.EndWaterCode = endNbr.waterCode;
                // Saving an edit always makes the config the active one again.
                config.Status = 1;
                DisableOtherConfig(config.WksId, config.WorkOrder);
                return _virtualIdRepository.Update(config);
            }

            return msg;
        }

        /// <summary>
        /// Changes a config's Status after first setting every active config of its workstation to
        /// 0.
        /// </summary>
        public string ChangeVirtualIdConfig(VirtualIdChangeModel model)
        {
            var config = _virtualIdRepository.Get<ConfigVirtualId>(model.Key, 1);
            if (config == null)
            {
                return Lang.KH2(131316, "查询不到该记录");
            }

            config.Status = model.Status;
            DisableOtherConfig(config.WksId,config.WorkOrder);
            if (model.Status == 0)
            {
                // With Status 0 the loaded config is not updated; DisableOtherConfig has already
                // set it to 0 if it was active.
                return "";
            }

            return _virtualIdRepository.Update(config);
        }

        /// <summary>
        /// The time window defaults to 0 through now. DateTime.Parse throws on text it cannot read.
        /// </summary>
        public List<NumberListResponse> NumberQuery(NumberQueryModel model)
        {
            var begin = 0L;
            var end = DateTime.Now.Stamp();
            var result = new List<NumberListResponse>();

            if (model.BeginTime.NotEmpty())
            {
                begin = DateTime.Parse(model.BeginTime).Stamp();
            }

            if (model.EndTime.NotEmpty())
            {
                end = DateTime.Parse(model.EndTime).Stamp();
            }

            var data = _virtualIdWriteDetailRepository.QueryDetialByWriteTime(begin, end,model.Number);
            var seq = 0;
            // Rows are numbered from 1 in descending WriteDate order.
            foreach (var detail in data.OrderByDescending(s => s.WriteDate))
            {
                result.Add(new NumberListResponse
                {
                    seq = ++seq,
                    Key = detail.Key,
                    Number = detail.Number,
                    WorkOrder = detail.workorder,
                    WriteTime = detail.WriteTime,
                });
            }

            return result;
        }


        /// <summary>
        /// WriteResults uses these codes here: 1 while in progress, 3 when a step fails, with the
        /// message stored, and 2 once LineReturn reports success. Each early exit still inserts the
        /// detail row.
        /// </summary>
        public SerialLineGet GetNewNumberByMachine(string wksId)
        {
            var detail = new VirtualIdWriteDetail
            {
                WriteStamp = DateTime.Now.Stamp(),
                WriteResults = 1, //默认写入失败
            };
            var result = new SerialLineGet();
            var wks = _configWorkStationRepository.GetWorkStationUnique(wksId);

            //查机台
            if (wks.Count < 1)
            {
                result.msg = "机台编号" + wksId + "在MES中不存在";
                detail.WriteResults = 3;
                detail.Msg = result.msg;
                _virtualIdWriteDetailRepository.Insert(detail);
                return result;
            }

            //找当前机台在配置列表码范围中的工单
            var config = _virtualIdRepository.QueryConfig(wksId).ToList().Find(a => a.Status == 1) ;
            if (config == null)
            {
                result.msg = "对应机台号" + wksId + "未配置条码区间或者配置信息未锁定";
                detail.WriteResults = 3;
                detail.Msg = result.msg;
                _virtualIdWriteDetailRepository.Insert(detail);
                return result;
            }
            
            // 找最后一次写入的水号；
            var sql = "select top 1 * from mes_main.dbo.virtualId_write_detail where _flag = 1 and write_results!=3 and config_key = '" + EscapeSql(config.Key) + "' ORDER BY write_stamp DESC ";
            var last = _virtualIdWriteDetailRepository.Query<VirtualIdWriteDetail>(sql).FirstOrDefault();
            // With no earlier row the search starts just below the config's start water code, so
            // the config's start code is handed out first.
            var waterCode = (Convert.ToInt64(config.StartWaterCode) - 1).ToString();
            if (last != null && last.Key.NotEmpty())
            {
                // For example, with StartWaterCode 100 and EndWaterCode 102, the first call
                // searches after 99. Later calls search after the last issued code, and once 102
                // has been issued the check below ends generation.
                waterCode = last.WaterCode;
            }
            
            // Generation stops once the last issued water code reaches the config's end water
            // code. Both sides are compared as Int64, so leading zeros do not matter.
            if (Convert.ToInt64(waterCode) >= Convert.ToInt64(config.EndWaterCode))
            {
                result.msg = "机台编号" + wksId + "生码已经结束";
                detail.WriteResults = 3;
                detail.Msg = result.msg;
                _virtualIdWriteDetailRepository.Insert(detail);
                return result;
            }

            // 取下一个列表码
            var next = _assemblyStatusRepository.GetNextSerialNbrByWaterCode(waterCode, config.WorkOrder);
            if (next == null)
            {
                result.msg = "工单号" + config.WorkOrder + "没有最新条码";
                detail.WriteResults = 3;
                detail.Msg = result.msg;
                _virtualIdWriteDetailRepository.Insert(detail);
                return result;
            }
            // Only this path sets ConfigKey, so the failure rows above carry no config key.
            detail.ConfigKey = config.Key;
            detail.Number = next.serial_nbr;
            detail.WaterCode = next.waterCode;

            //保存下发记录
            if (_virtualIdWriteDetailRepository.Insert(detail).NotEmpty() )
            {
                result.msg = "条码记录写入失败";
                return result;
            }
            result.serialNbr = next.serial_nbr;
            // The key is handed to the line so it can report the outcome through LineReturn.
            result.key = detail.Key;

            return result;
        }

        /// <summary>
        /// An empty result means success (2); any text means failure (3) and is stored as Msg.
        /// Because GetNewNumberByMachine skips rows marked 3, its next call searches from the
        /// previous row and issues the same barcode again.
        /// </summary>
        public string LineReturn(string key, string result)
        {
            var detail = _virtualIdWriteDetailRepository.Get<VirtualIdWriteDetail>(key, 1);
            if (detail == null)
            {
                return "未获取到组件的写入记录";
            }

            detail.WriteResults = string.IsNullOrEmpty(result) ? 2 : 3;
            detail.Msg = result;
            detail.Updated = DateTime.Now.Stamp();
            return _virtualIdWriteDetailRepository.Update(detail);

        }

        /// <summary>
        /// Returns nothing when the workstation is empty or after is 0. Otherwise after is passed
        /// as the begin bound and rows stamped exactly at after are dropped.
        /// </summary>
        public VirtualIdWriteDetail[] LatestWriteDetail(string wksId, long after = 0)
        {
            if (wksId.IsEmpty())
            {
                return new VirtualIdWriteDetail[0];
            }

            if (after == 0)
            {
                return new VirtualIdWriteDetail[0];
            }

            return WritedDetail(wksId, after).Where(x => x.WriteStamp > after).ToArray();
        }

        /// <summary>
        /// Zero bounds are passed to the repository unchanged; results are sorted newest first.
        /// </summary>
        public VirtualIdWriteDetail[] WritedDetail(string wksId, long begin =0,long end = 0)
        {
            if (wksId.IsEmpty())
            {
                return new VirtualIdWriteDetail[0];
            }
            return _virtualIdRepository.QueryWriteDetailByWksId(wksId,begin,end, Sort.Desc);
        }

        /// <summary>
        /// The request is stored with Flag 1, or with Flag 3 when the workstation or code is
        /// missing. The serial number is set to the code.
        /// </summary>
        public string RequestPrint(string ip, string username, string wksId, string code)
        {
            var flag = 1L;
            if (wksId.IsEmpty() || code.IsEmpty())
            {
                flag = 3L;
            }

            var serialNbr = code;
            var request = new VirtualIdPrintRequest
            {
                Flag = flag,
                ip = ip,
                username = username,
                wks_id = wksId,
                code = code,
                serial_nbr = serialNbr,
            };
            return _virtualIdRepository.Insert(request);
        }

        /// <summary>
        /// An after value of 0 returns an empty array without querying.
        /// </summary>
        public VirtualIdPrintRequest[] DispatchPrint(string areaCode, string lineId, string wksId, long after)
        {
            if (after == 0)
                return new VirtualIdPrintRequest[0];

            return _virtualIdRepository.DispatchPrint(areaCode, lineId, wksId, after);
        }

        /// <summary>
        /// At least one of code or serialNbr is required, and serialNbr falls back to code when
        /// empty.
        /// </summary>
        public string ExecutePrint(string ip, string username, string code, string serialNbr)
        {
            if (code.IsEmpty() && serialNbr.IsEmpty() )
            {
                return Lang.KH2(132232, "没有指定要打印的内容");
            }

            if (serialNbr.IsEmpty())
            {
                serialNbr = code;
            }

            var log = new VirtualIdPrintLog
            {
                ip = ip,
                username = username,
                code = code,
                serial_nbr = serialNbr,
            };
            return _virtualIdRepository.Insert(log);
        }

    }
}

/*
 * Serves production-line equipment in three ways: it builds a nameplate module record for a
 * finished serial, records one string EL inspection pass with its defects, and writes separator
 * request and pack-position logs. GetPrintInfoZY validates the serial through a chain of
 * repository lookups and throws on the first missing piece, then passes the assembled data to
 * DravafenService. SetStrandELDefects resolves the station, area, line and shift, then writes the
 * defect rows and a visit row through the unit of work; it returns an empty string on success or a
 * message text. The separator methods build SQL text from values passed through EscapeSqlText and
 * write log rows through repositories, and AddSeparatorLog hands full piles to PackFullPosition
 * before logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Dravafen;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Domain.ViewModel;
using System.Linq.Expressions;
using WebMes_L8.Infrastructure.unitOfWork;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        /// <summary>
        /// 根据组件条码获取铭牌信息
        /// </summary>
        /// <param name="serialNbr">组件条码</param>
        /// <returns></returns>
        public DravafenModule GetPrintInfoZY(string serialNbr)
        {
            SerInfo serPowerInfo = new SerInfo();

            // The checks run in order and each one throws an Exception carrying the user-facing
            // reason, so the first failing check decides what the caller sees.
            if (string.IsNullOrEmpty(serialNbr))
                throw new Exception(Lang.KH2(0x5001, "未检测到条码信息"));
            var serialInfo = _iAssemblyStatusRepository.QuerySingle(x => x.serial_nbr == serialNbr);
            if (serialInfo == null)
                throw new Exception("组件未生码！");

            #region 获取功率与电流档
            // A returned object with a non-empty ErrorMsg is treated as a failure just like a null
            // result.
            serPowerInfo = _contractPackService.GetSerialPowerGrade(serialNbr);
            if (serPowerInfo == null) throw new Exception("组件功率、电流档获取异常");
            if (!string.IsNullOrEmpty(serPowerInfo.ErrorMsg)) throw new Exception(serPowerInfo.ErrorMsg);

            // v_power_grade is text, and Convert.ToInt16 on it throws FormatException for
            // non-numeric text and OverflowException above 32767.
            serialInfo.power_grade = Convert.ToInt16(serPowerInfo.v_power_grade);
            #endregion

            var list = _normalGearRepository.GetWorkOrder(serialInfo.workorder);
            if (list.Count == 0)
                throw new Exception("组件条码:" + serialInfo.serial_nbr + ",工单不存在");
            // Only the first work-order row is used, and as dynamic, so workOrder.customer is
            // resolved at runtime.
            dynamic workOrder = list.FirstOrDefault();
            // The module must already have an EL grade and no pallet number, meaning it is tested
            // but not yet packed.
            if (string.IsNullOrEmpty(serialInfo.el_grade))
            {
                throw new Exception("组件条码:" + serialInfo.serial_nbr + ",EL未测试");
            }
            if (!string.IsNullOrEmpty(serialInfo.pallet_nbr))
            {
                throw new Exception("组件条码:" + serialInfo.serial_nbr + ",已包装");
            }
            //匹配最终等级
            List<config_finalgrade> finalgradeList = _configFinalGradeRepository.GetCheckUnique(workOrder.customer, serialInfo.exterior_grade, serialInfo.el_grade);
            // The final grade comes from the first rule matching the customer, exterior grade and
            // EL grade; with no match, final_grade keeps its stored value.
            if (finalgradeList.Count() > 0)
            {
                serialInfo.final_grade = finalgradeList.First().final_gradecode;
            }
            //获取工单属性信息
            var result = _woAttributeDataRepository.GetAttributeDataByWo(serialInfo.workorder);
            // Six attribute codes are required, and Find returns null for a missing one, so the
            // message names the first attribute that is absent. The full attribute list is passed
            // on to AddModule.
            if (result.Find(x => x.Code == "auth_info").IsNull())
                throw new Exception("工单:" + serialInfo.workorder + "认证信息未维护");
            if (result.Find(x => x.Code == "base_area").IsNull())
                throw new Exception("工单:" + serialInfo.workorder + "基地未维护");
            if (result.Find(x => x.Code == "order_type").IsNull())
                throw new Exception("工单:" + serialInfo.workorder + "订单类型未维护");
            if (result.Find(x => x.Code == "power_tolerance").IsNull())
                throw new Exception("工单:" + serialInfo.workorder + "功率公差未维护");
            if (result.Find(x => x.Code == "standard_work_temp").IsNull())
                throw new Exception("工单:" + serialInfo.workorder + "标准工作温度未维护");
            if (result.Find(x => x.Code == "voc_isc_tolerance").IsNull())
                throw new Exception("工单:" + serialInfo.workorder + "开路电压和短路电流公差未维护");


            #region 获取铭牌打印信息
            NameplatePowerGradeConfig nameplatePowerGradeConfig = new NameplatePowerGradeConfig();
            // The nameplate config must match the work order and both the power grade and the
            // current grade from the contract pack service.
            nameplatePowerGradeConfig = _nameplatePowerGradeConfigRepository.QuerySingle(x =>
                        x.workorder == serialInfo.workorder && x.power_grade == serPowerInfo.v_power_grade && x.current_grade == serPowerInfo.v_current_grade);
            if (nameplatePowerGradeConfig == null)
                throw new Exception("铭牌打印参数获取为空，请先进行配置");
            // The "***" placeholder in the family code is filled with the power grade, e.g.
            // "ABC-***-X" with grade "450" gives "ABC-450-X"; a code without the placeholder is
            // copied as is.
            if (serPowerInfo.v_family_code.Contains("***"))
            {
                nameplatePowerGradeConfig.family_code = serPowerInfo.v_family_code.Replace("***", serPowerInfo.v_power_grade);
            }
            else
            {
                nameplatePowerGradeConfig.family_code = serPowerInfo.v_family_code;
            }
            #endregion

            // When ModuleRequired is false the caller gets an empty DravafenModule rather than
            // null. The using block disposes the service after either return.
            using (DravafenService dravafenService = new DravafenService())
            {
                bool isuse = dravafenService.ModuleRequired(serialInfo.serial_nbr);
                if (isuse)
                {
                    return dravafenService.AddModule(serialInfo, nameplatePowerGradeConfig, result.ToArray());
                }
                return new DravafenModule();
            }
        }
        /// <summary>
        /// 电池串端面检查
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public string SetStrandELDefects(StrandELDefectsRequest request)
        {
            // Failures are reported as message strings rather than exceptions; an empty string
            // returned at the end means success.
            if (string.IsNullOrEmpty(request.equipKey))
            {
                return "入参机台号缺失";
            }
            var station = _configWorkStationRepository.QueryList(s => s.wks_id == request.equipKey)
                    ?.FirstOrDefault();
            if (station == null)
            {
                return "机台号未获取到，请确认MES中config_workstation表是否含有wks_id=" + request.equipKey;
            }
            // A missing pass time defaults to the server's local time in "yyyy-MM-dd HH:mm:ss".
            if (string.IsNullOrEmpty(request.passTime))
            {
                request.passTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }
            var defectTypes = _configDefectTypeRepository.GetDefectTypeList();
            // Area and line may be null; the visit row then stores null names through the ?.
            // accesses below.
            var area = _areaRepository.QuerySingle(s => s.area_code == station.area_code);
            var line = _dfLinesRepository.QuerySingle(s => s.line_id == station.line_id);

            var DfShiftTypes = _dfShiftTypeRepository.QueryList(s => s.active_flag == 1);

            string createTeam = string.Empty;
            string shiftType = string.Empty;
            // now is captured once, so every shift-window comparison below uses the same instant.
            DateTime now = DateTime.Now;
            if (!string.IsNullOrEmpty(request.attribute3))
            {
                var DfShiftTypeModel = DfShiftTypes.Find(s => s.descriptions == request.attribute3);
                if (DfShiftTypeModel == null)
                {
                    return "班组未获取到，请确认MES中df_shift_type表是否含有descriptions=" + request.attribute3;
                }
                shiftType = DfShiftTypeModel.shift_type.ToString();
                // For an overnight shift the first window runs from yesterday's shift_time to
                // today's end_time. With shift 20:00 to 08:00, a pass at 03:00 on day D falls
                // between D-1 20:00 and D 08:00, so createTeam becomes D-1 00:00:00. Start bounds
                // are exclusive and end bounds inclusive, so 08:00 matches and 20:00 does not.
                if (DfShiftTypeModel.is_nextday != null && DfShiftTypeModel.is_nextday.Value)
                {
                    // shift_time and end_time get ":00" appended, so they are expected as "HH:mm"
                    // text for Convert.ToDateTime to parse.
                    DateTime date1 = Convert.ToDateTime(now.AddDays(-1).ToString("yyyy-MM-dd ") + DfShiftTypeModel.shift_time + ":00");
                    DateTime date2 = Convert.ToDateTime(now.ToString("yyyy-MM-dd ") + DfShiftTypeModel.end_time + ":00");
                    if (date1 < now && now <= date2)
                    {
                        createTeam = now.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00";
                    }
                    // Overnight shift, second window: it starts today and ends tomorrow. A pass at
                    // 22:00 on day D belongs to day D. If neither window matches, createTeam stays
                    // empty while shiftType is already set.
                    DateTime date3 = Convert.ToDateTime(now.ToString("yyyy-MM-dd ") + DfShiftTypeModel.shift_time + ":00");
                    DateTime date4 = Convert.ToDateTime(now.AddDays(1).ToString("yyyy-MM-dd ") + DfShiftTypeModel.end_time + ":00");
                    if (date3 < now && now <= date4)
                    {
                        createTeam = now.ToString("yyyy-MM-dd") + " 00:00:00";
                    }
                }
                else
                {
                    // A same-day shift uses today for both bounds; with 08:00 to 20:00, a pass at
                    // 12:00 on day D gives createTeam D 00:00:00.
                    DateTime date1 = Convert.ToDateTime(now.ToString("yyyy-MM-dd ") + DfShiftTypeModel.shift_time + ":00");
                    DateTime date2 = Convert.ToDateTime(now.ToString("yyyy-MM-dd ") + DfShiftTypeModel.end_time + ":00");
                    if (date1 < now && now <= date2)
                    {
                        createTeam = now.ToString("yyyy-MM-dd") + " 00:00:00";
                    }
                }
            }
            else
            {
                // With no shift name given, the first active shift whose window contains now wins.
                // If none matches, shiftType and createTeam both stay empty.
                foreach (df_shift_type item in DfShiftTypes)
                {
                    if (item.is_nextday != null && item.is_nextday.Value)
                    {
                        DateTime date1 = Convert.ToDateTime(now.AddDays(-1).ToString("yyyy-MM-dd ") + item.shift_time + ":00");
                        DateTime date2 = Convert.ToDateTime(now.ToString("yyyy-MM-dd ") + item.end_time + ":00");
                        if (date1 < now && now <= date2)
                        {
                            shiftType = item.shift_type.ToString();
                            createTeam = now.AddDays(-1).ToString("yyyy-MM-dd") + " 00:00:00";
                            break;
                        }
                        DateTime date3 = Convert.ToDateTime(now.ToString("yyyy-MM-dd ") + item.shift_time + ":00");
                        DateTime date4 = Convert.ToDateTime(now.AddDays(1).ToString("yyyy-MM-dd ") + item.end_time + ":00");
                        if (date3 < now && now <= date4)
                        {
                            shiftType = item.shift_type.ToString();
                            createTeam = now.ToString("yyyy-MM-dd") + " 00:00:00";
                            break;
                        }
                    }
                    else
                    {
                        DateTime date1 = Convert.ToDateTime(now.ToString("yyyy-MM-dd ") + item.shift_time + ":00");
                        DateTime date2 = Convert.ToDateTime(now.ToString("yyyy-MM-dd ") + item.end_time + ":00");
                        if (date1 < now && now <= date2)
                        {
                            shiftType = item.shift_type.ToString();
                            createTeam = now.ToString("yyyy-MM-dd") + " 00:00:00";
                            break;

                        }
                    }

                }
            }
            // This try starts after the shift lookup, so a parse failure in Convert.ToDateTime
            // above propagates to the caller instead of being returned as a message.
            try
            {
                // The same aiid keys the visit row and is stored as visitId on each defect row,
                // which links the defects to this pass.
                var aiid = Guid.NewGuid().ToString();
                var strandVisit = new Strandel_trace_workstation_visit()
                {
                    aiid = aiid,
                    strandCode = request.virtulBarcode,  //串编码
                    create_data = request.passTime,  //创建日期
                    virtulBarcode = request.attribute1, //虚拟等级
                    wks_id = request.equipKey,
                    areaId = station.area_code,
                    status = request.aiResult.ToUpper() == "OK" ? 0 : 1,
                    areaName = area?.descriptions,
                    lineId = station.line_id,
                    lineName = line?.descriptions,
                    createTeam = createTeam,
                    createDay = createTeam,
                    shifttype_id = shiftType,
                    picture = request.attribute2,//图片字符串
                };


                // transData is JSON text, so Count() counts its characters and an empty string
                // means no defect data was sent.
                if (request.aiResult != "OK" && request.transData.Count() == 0)
                {
                    return "请传入不良数据transData";
                }
                var ellist = new List<StrandELDefects>();
                if (request.aiResult.ToUpper() != "OK" && request.transData.Count() > 0)
                {
                    // Each entry's Reason_Detail must equal a defect_type_desc exactly; the first
                    // unmatched entry returns a message before anything is saved.
                    var resons = JsonConvert.DeserializeObject<List<GetResonDetail>>(request.transData);
                    foreach (var data in resons)
                    {
                        var defectCode = defectTypes.Find(s => s.defect_type_desc == data.Reason_Detail)?.defect_type_id;
                        if (defectCode == null)
                        {
                            return "请确认MES中config_defect_type表中是否存在defect_type_name=" + data.Reason_Detail;
                        }
                        // Each defect row gets its own key, and its create_data is the current
                        // time rather than passTime.
                        var model = new StrandELDefects()
                        {
                            aiid = TextUtility.Key(),
                            strandCode = request.virtulBarcode, //串编码
                            create_data = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),  //创建日期
                            defect_type_id = defectCode != null ? defectCode.ToString() : null,
                            defect_type = data.Reason_Detail,
                            defect_position = data.Cell_Location, //缺陷位置
                            visitId = aiid,
                        };
                        ellist.Add(model);
                    }
                }
                // The defect rows and the visit row are written in one transaction, so a failed
                // insert of either rolls back both. The defect rows are written only when at least
                // one defect was parsed; the visit row is written for every pass, OK ones too.
                var saved = _unitOfWork.InTran(() =>
                {
                    if (ellist.Count > 0)
                    {
                        if (!_strandELDefectsRepository.AddList(ellist))
                        {
                            return false;
                        }
                    }
                    if (!_strandelTraceWorkstationVisitRepository.Saveable(strandVisit))
                    {

                        return false;
                    }

                    return true;
                });
                // A false result from the transaction becomes the generic "保存失败" message.
                if (!saved)
                {
                    return "保存失败";
                }
            }
            catch (Exception ex)
            {
                return ex.Message.ToString();
            }

            return "";
        }
        /// <summary>
        /// Returns pos only when the configured profile equals profile and the area of UseLine in
        /// separator_lines equals areacode; otherwise it returns "10". If the line row is missing,
        /// area_code is null, so a null areacode still returns pos.
        /// </summary>
        public string ChangePositon(string profile, string UseLine, string areacode, string pos)
        {
            string profile1 = Config.Profile;
            string lineSql = " select * from mes_level2_iface.dbo.separator_lines where line_id = '" + EscapeSqlText(UseLine) + "'";
            var separatorLine = _separatorRuleSettingRepository.Query<separator_lines>(lineSql).FirstOrDefault();
            if (profile1 == profile && areacode == separatorLine?.area_code)
            {
                return pos;
            }
            else
            {
                return "10";
            }
        }
        public bool AddSeparatorRequset(separator_request_log log)
        {
            // Text columns use N'...' literals for Unicode, while pack_seq and pack_pallet are
            // written as NULL. A null field makes EscapeSqlText return null, which concatenates as
            // empty text, so the column receives '' rather than NULL.
            var execSql = "INSERT INTO mes_level2_iface.[dbo].[separator_request_log]([serial_nbr], [line_id], [return_value], [request_time], [error_msg], [rule_string], [pack_seq], [pack_pallet], [request_body]) VALUES (\r\n            N'" + EscapeSqlText(log.serial_nbr) + "', N'" + EscapeSqlText(log.line_id) + "', '" + EscapeSqlText(log.return_value) + "', '" + EscapeSqlText(log.request_time) + "', N'" + EscapeSqlText(log.error_msg) + "', N'" + EscapeSqlText(log.rule_string) + "', NULL, NULL, N'" + EscapeSqlText(log.request_body) + "');";
            // The SQL text is JSON-serialized before logging, so it appears quoted with its line
            // breaks escaped.
            this._logger.LogInformation(DateTime.Now.ToString() + ",日志:" + JsonConvert.SerializeObject(execSql));
            // Success means the insert affected at least one row.
            return _separatorRrequestLogRepository.ExecuteSql(execSql) > 0;
        }
        public bool AddSeparatorRequsetAll(separator_request_log log)
        {
            // Addlog reports failure as error text, so a non-empty string yields false.
            var error = _separatorRrequestLogRepository.Addlog(log);

            if (error != "" && error.NotNull())
            {
                return false;
            }
            return true;
        }
        public bool AddSeparatorLog(PackDetailResult model, string serialNbr, string line, string rule_string, List<Position> fullPosition, string msg)
        {
            // pack_seq defaults to one more than the pile's quantity in fullPosition, e.g.
            // quantity 4 gives 5; a position not found there gives 1.
            var pilePosition = fullPosition.Find(s => s.position == model.sep_pos);
            string error = string.Empty;
            separator_pack_log log = new separator_pack_log()
            {
                aiid = TextUtility.Key(),
                serial_nbr = serialNbr,
                line_id = line,
                return_value = model.sep_pos,
                rule_string = rule_string,
                pack_seq = pilePosition != null ? pilePosition.quantity + 1 : 1,
                request_time = DateTime.Now.Lucid(),
                error_msg = msg,
                flag = 1,
            };

            // With graded packaging, full piles are handed to PackFullPosition first, and pack_seq
            // is then derived from the open log rows in the database.
            if (Config.GradedPackaging)
            {
                List<Position> lstIsFull = new List<Position>();
                // By default the full piles are those the caller flagged isfull. The "quadaro"
                // profile replaces them with a database count: distinct serials with flag 1 and no
                // pallet per position, full when that count equals full_qty of an active position,
                // e.g. 30 of 30.
                lstIsFull = fullPosition.FindAll(s => s.isfull);
                if (Config.Profile == "quadaro")
                {
                    string sql = @" select b.return_value as position,b.qty as quantity,case when a.full_qty = b.qty then 'true' else 'false' end isfull from mes_level2_iface.[dbo].[separator_positions] a
left join 
(select count(DISTINCT serial_nbr) as qty,return_value,line_id from mes_level2_iface.dbo.separator_pack_log 
where flag = '1' and (pack_pallet is null or pack_pallet = '') GROUP BY return_value,line_id) b
on a.line_id = b.line_id and a.return_value = b.return_value
where b.return_value is not null and a.active_flag = '1' and b.line_id = '" + EscapeSqlText(line) + "'";
                    lstIsFull = _separatorPacklogRepository.Query<Position>(sql).ToList().FindAll(s => s.isfull);
                }
                foreach (var fullPile in lstIsFull)
                {
                    PackFullPosition(fullPile, line);
                }
                // This query counts the open rows for this line and position: flag 1 and an empty
                // or null pack_pallet.
                string strWhere = " select * from mes_level2_iface.dbo.separator_pack_log where (pack_pallet is null or pack_pallet='' ) and line_id='" + EscapeSqlText(line) + "' and return_value ='" + EscapeSqlText(model.sep_pos) + "' and flag = 1 ";
                var lst = this._separatorPacklogRepository.Query<separator_pack_log>(strWhere);
                var posModle = fullPosition.Find(s => s.position == model.sep_pos);
                // With no open rows, pack_seq is 1. If the open count equals the caller's
                // quantity, the value from the initializer stays, e.g. 7 rows give 8. Otherwise it
                // is count + 1, e.g. 3 rows give 4. A position missing from fullPosition makes the
                // equality false and takes the last branch.
                if (lst.Count() == 0)
                {
                    log.pack_seq = 1;
                    error = _separatorPacklogRepository.Addlog(log);
                }
                else if (lst.Count() == posModle?.quantity)
                {
                    error = _separatorPacklogRepository.Addlog(log);
                }
                else
                {
                    log.pack_seq = lst.Count() + 1;
                    error = _separatorPacklogRepository.Addlog(log);
                }
            }
            else
            {
                // Without graded packaging, the pack_seq set in the initializer is stored
                // unchanged.
                error = _separatorPacklogRepository.Addlog(log);
            }

            if (error.IsEmpty() || error.IsNull())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; a null value returns null.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return value?.ToString()?.Replace("'", "''");
        }
    }
}

/*
 * Checks station requests against MES assembly and workstation records, writes their outcomes to
 * log tables, and stores or reads back dh defect and review data for a serial number.
 * SerialCodeCheck runs its validation and then inserts one wks_SerialSecurityCode_Log row, marked
 * NG when validation failed. SerialCodeAndNameplatedetectionCheck stops at its first failed check
 * and writes no row. ImportDhDefects, ImportNowDHJVid and ImportDHvisit turn requests into rows
 * and pass them to _qcVisitRepository. GetDhDects and GetDhDectsInfo go from a serial number to
 * its vid, then to review and defect rows, and stop at the first condition that blocks a defect
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Repositories.Produce;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService: IELTestDataService
    {

        /// <summary>
        /// 多版本三码-检查参数
        /// </summary>
        /// <param name="serialCodeCheck"></param>
        /// <returns></returns>
        private string SerialCodeCheck_CheckParameters(MoreCodeCheck serialCodeCheck)
        {
            // The checks run in a fixed order, and only the first failing one produces a message,
            // so a request with several problems reports just the earliest.
            if (string.IsNullOrEmpty(serialCodeCheck.wks_id))
            {
                return Lang.First2(41034, "未指定机台号。");
            }

            // The ?. handles a null result from QueryList, which then counts as a missing
            // workstation just like an empty one.
            if (_configWorkStationRepository.QueryList(s => s.wks_id == serialCodeCheck.wks_id)?.FirstOrDefault() == null)
            {
                return Lang.First2(41035, "机台号【{0}】不存在。", serialCodeCheck.wks_id);
            }

            // Only the first serial number is looked up in assembly status below; the second and
            // third entries are logged but never checked against MES.
            if (serialCodeCheck.serialNbrs.Count() == 0)
            {
                return Lang.First2(41036, "未指定组件序列号。");
            }

            // A null first serial number is queried as the empty string instead of failing here.
            var sn = serialCodeCheck.serialNbrs.FirstOrDefault().serialNbr ?? "";
            if (_iAssemblyStatusRepository.QueryList(s => s.serial_nbr == sn)?.FirstOrDefault() == null)
            {
                return Lang.First2(41037, "组件序列号【{0}】在 MES 中不存在。", sn);
            }

            // Uniqueness is checked only when a security code is supplied and the profile is
            // neither of the two named ones. Any earlier log row with the same code rejects the
            // request. Both check methods log the security code, including on attempts marked NG,
            // so such rows count too.
            if (serialCodeCheck.SecurityCode.NotEmpty())
            {
                if (Config.Profile != "天津英利" && Config.Profile != "taltevel")
                {
                    ///防伪码唯一性判断
                    if (_wksSerialSecurityCodeLogRepository.QueryList(x => x.SecurityCode == serialCodeCheck.SecurityCode).ToList().Count() > 0)
                    {
                        return Lang.First2(41038, "防伪码已绑定组件，请勿重复绑定。三码验证数据记录失败！");
                    }
                }
            }


            // Null tells SerialCodeCheck that every check passed.
            return null;
        }


        /// <summary>
        /// Validation failures do not stop the insert. The attempt is logged either way, and only
        /// the insert decides the return value, so a rejected request still returns an empty string
        /// to the caller.
        /// </summary>
        public String SerialCodeCheck(MoreCodeCheck serialCodeCheck)
        {
            String errorMessage = null;
            try
            {
                errorMessage = SerialCodeCheck_CheckParameters(serialCodeCheck);
            }
            catch (Exception exc)
            {

                // An exception thrown while validating, for example a failed query, becomes the NG
                // message instead of propagating.
                errorMessage = exc.Message;
            }

            // Up to three serial numbers go into positions 0, 1 and 2. ElementAtOrDefault yields
            // null past the end, so with two serials third_serial_nbr becomes "", and serials
            // beyond the third are not stored.
            wks_SerialSecurityCode_Log log = new wks_SerialSecurityCode_Log()
            {
                serial_nbr = serialCodeCheck.serialNbrs?.ElementAtOrDefault(0)?.serialNbr ?? "",
                SecurityCode = serialCodeCheck.SecurityCode ?? "",
                wks_id = serialCodeCheck.wks_id ?? "",
                create_date = DateTime.Now,
                Operator = "mesadmin",
                second_serial_nbr = serialCodeCheck.serialNbrs?.ElementAtOrDefault(1)?.serialNbr ?? "",
                third_serial_nbr = serialCodeCheck.serialNbrs?.ElementAtOrDefault(2)?.serialNbr ?? "",
                result = serialCodeCheck.result ?? "",
                morecode_message = serialCodeCheck.defectInfo ?? "",

            };
            if (errorMessage.NotEmpty())
            {
                // A failed validation overrides any result the caller sent; otherwise the caller's
                // own result is stored unchanged.
                log.result = "NG";
                log.Message = errorMessage;
            }

            if (!_wksSerialSecurityCodeLogRepository.Insert(log))
            {
                return "三码验证数据记录失败";
            }

            return "";
        }

        /// <summary>
        /// Builds one dh_defects row per defect across all strings, each carrying the request's
        /// vid, serial and station. For example, two strings holding 3 and 1 defects give 4 rows,
        /// and a string with no defects adds none.
        /// </summary>
        public string ImportDhDefects(DhDectsRequest model)
        {
            var ls_dhDefects = new List<dh_defects>();
            string virtual_id = model.virtualid ?? "";
            string wks_id = model.wks_id;
            string serial_nbr = model.serial_nbr ?? "";

            // With no strings, a single placeholder row with empty stringcode and defectname and
            // defectnum 0 is written, so the vid and serial are still recorded.
            if(model.strings.Count > 0)
            {
                foreach (var stringx in model.strings)
                {
                    foreach (var defectx in stringx.defects)
                    {
                        dh_defects dhDefects = new dh_defects();
                        dhDefects.virtual_id = virtual_id;
                        dhDefects.serial_nbr = serial_nbr;
                        dhDefects.wks_id = wks_id;
                        dhDefects.stringcode = stringx.stringcode;
                        dhDefects.defectname = defectx.defectname;
                        dhDefects.defectnum = defectx.defectnum;
                        dhDefects.create_date = DateTime.Now.Lucid();

                        ls_dhDefects.Add(dhDefects);
                    }
                } 
            }
            else
            {
                dh_defects dhDefects = new dh_defects();
                dhDefects.virtual_id = virtual_id;
                dhDefects.serial_nbr = serial_nbr;
                dhDefects.wks_id = wks_id;
                dhDefects.stringcode = "";
                dhDefects.defectname = "";
                dhDefects.defectnum = 0;
                dhDefects.create_date = DateTime.Now.Lucid();

                ls_dhDefects.Add(dhDefects);
            }

            // All rows go to the repository in one call, and a return of zero or less counts as
            // failure. The message names the serial number when one was given and otherwise the
            // vid.
            var inDHQCVisist = this._qcVisitRepository.InDHQCVisist(ls_dhDefects);
            if (inDHQCVisist <= 0)
            {
                if (!String.IsNullOrEmpty(serial_nbr))
                    return "组件序列号" + serial_nbr + "的叠焊不良信息写入失败";
                else
                    return "虚拟id" + virtual_id + "的叠焊不良信息写入失败";
            }

            return "";
        }

        /// <summary>
        /// Records one vid request with the current time. The repository returns error text, empty
        /// meaning success, and that text is appended to the message returned here.
        /// </summary>
        public string ImportNowDHJVid(NowDHJVid model)
        {
            vid_sel_request_log logmodel = new vid_sel_request_log();
            string virtual_id = model.virtualid;
            string wks_id = model.wks_id;

            logmodel.vid = virtual_id;
            logmodel.wks_id = wks_id;
            logmodel.visit_time = DateTime.Now;

            var insertVidReqLog = this._qcVisitRepository.InsertVidRequestLog(logmodel);
            if (String.IsNullOrEmpty(insertVidReqLog) == false)
            {
                return "虚拟ID" + virtual_id + "写入vid_sel_request_log日志表失败+" + insertVidReqLog;
            }

            return "";
        }

        /// <summary>
        /// The review row is passed to the repository unchanged; as above, non-empty text from the
        /// repository means the insert failed.
        /// </summary>
        public string ImportDHvisit(dhqc_visit model)
        {
            var insert_dhqc_visit = this._qcVisitRepository.InsertDHVisit(model);
            if (String.IsNullOrEmpty(insert_dhqc_visit) == false)
            {
                return "虚拟ID" + model.vid + "复判记录写入复判记录表失败+" + insert_dhqc_visit;
            }

            return "";
        }

        public List<df_processes> getProcessList()
        {
            // Delegates straight to the defect-type repository.
            return _configDefectTypeRepository.GetProcessList();
        }

        /// <summary>
        /// Returns defects only when every gate passes in this order: the latest QEL defect is not
        /// MENDED, the serial exists, it has a vid, and no review row exists for that vid. Each
        /// failed gate sets result to false and explains why in errmsg.
        /// </summary>
        public ELDHResponse GetDhDects(string serial_nbr)
        {
            var rsp = new ELDHResponse();
            rsp.serial_nbr = serial_nbr;
            rsp.errmsg = "";
            rsp.virtual_id = "";

            // Single quotes in the serial are doubled so the value stays inside the SQL string
            // literal; a null serial becomes ''.
            string defect_info_sql = @"select top 1 * from mes_main.dbo.defects 
                            where  serial_nbr = '" + (serial_nbr ?? "").Replace("'", "''") + "' and process_code_desc = 'QEL' order by create_date desc";
            var defectLs = this._iAssemblyStatusRepository.Query<defects>(defect_info_sql).ToList();
            if(defectLs.Count > 0)
            {
                // Because the query takes only the top row, this looks at the most recent QEL
                // defect alone. If that row's process_code is MENDED, no defects are shown.
                var mendedResult = defectLs.Find(x => x.process_code == "MENDED");

                if(mendedResult != null)
                {
                    rsp.result = false;
                    rsp.errmsg = "条码【" + serial_nbr + "】已返修无不良显示";
                    return rsp;
                }
            }
            var assemblystatus = this._iAssemblyStatusRepository.QueryList(x => x.serial_nbr == serial_nbr).FirstOrDefault();
            if (assemblystatus == null)
            {
                rsp.result = false;
                rsp.errmsg = "条码【" + serial_nbr + "】未在MES中生码";
                return rsp;
            }
            // The vid is required because dh_defects rows are keyed by virtual_id, not by serial
            // number.
            if (String.IsNullOrEmpty(assemblystatus.vid))
            {
                rsp.result = false;
                rsp.errmsg = "条码【" + serial_nbr + "】未绑定虚拟id";
                return rsp;
            }

            rsp.virtual_id = assemblystatus.vid;

            // Any review row for the vid ends the lookup. errmsg reports the latest review's
            // result, and result is still false.
            string visitInfo_sql = @"select top 1 * from mes_main.dbo.dhqc_visit
            where vid = '" + (rsp.virtual_id ?? "").Replace("'", "''") + "' order by create_date desc";
            var visitLs = this._iAssemblyStatusRepository.Query<dhqc_visit>(visitInfo_sql).ToList();
            if(visitLs.Count > 0)
            {
                rsp.result = false;
                rsp.errmsg = "获取到【" + serial_nbr + "】的叠焊人工复判结果为" + visitLs.FirstOrDefault().result;
                return rsp;
            }

            string dhdects_sql = @"select * from mes_main.dbo.dh_defects 
            where virtual_id = '" + (rsp.virtual_id ?? "").Replace("'", "''") + "'";
            var dhdefectsLs = this._iAssemblyStatusRepository.Query<DHDefects>(dhdects_sql).ToList();
            // An empty defect list is reported as an error rather than returned as an empty array.
            if(dhdefectsLs.Count == 0)
            {
                rsp.result = false;
                rsp.errmsg = "没有获取到【" + serial_nbr + "】的叠焊不良信息";
                return rsp;
            }

            rsp.dhdefects = dhdefectsLs.ToArray();

            return rsp;
        }

        /// <summary>
        /// Differs from GetDhDects in four ways: there is no MENDED check, the review is looked up
        /// by serial_nbr instead of vid, a missing vid is detected only after the review check, and
        /// every exit is written to Apewer.Logger.
        /// </summary>
        public ELDHResponse GetDhDectsInfo(string serial_nbr)
        {
            var rsp = new ELDHResponse();
            rsp.serial_nbr = serial_nbr;
            rsp.errmsg = "";
            rsp.virtual_id = "";
            var assemblystatus = this._iAssemblyStatusRepository.QueryList(x => x.serial_nbr == serial_nbr).FirstOrDefault();
            if (assemblystatus == null)
            {
                Apewer.Logger.Write(this, "条码【" + serial_nbr + "】未在MES中生码");
                rsp.result = false;
                rsp.errmsg = "条码【" + serial_nbr + "】未在MES中生码";
                return rsp;
            }
            // Without a vid, virtual_id stays "" and the empty-vid branch below returns before any
            // defect query runs.
            if (assemblystatus.vid.NotEmpty())
            {
                rsp.virtual_id = assemblystatus.vid;
            }

            string visitInfo_sql = @"select top 1 * from mes_main.dbo.dhqc_visit
            where serial_nbr = '" + (serial_nbr ?? "").Replace("'", "''") + "' order by create_date desc";
            var visitLs = this._iAssemblyStatusRepository.Query<dhqc_visit>(visitInfo_sql).ToList();
            if (visitLs.Count > 0)
            {
                Apewer.Logger.Write(this, "组件序列号【" + serial_nbr + "】的叠焊不良已经返修");
                rsp.result = false;
                rsp.errmsg = "组件序列号【" + serial_nbr + "】的叠焊不良已经返修";
                return rsp;
            }

            // The query text is built before the vid check, but it is only executed after that
            // check has passed.
            string dhdects_sql = @"select * from mes_main.dbo.dh_defects 
            where virtual_id = '" + (rsp.virtual_id ?? "").Replace("'", "''") + "'";

            if (String.IsNullOrEmpty(rsp.virtual_id))
            {
                Apewer.Logger.Write(this, "没有获取到组件序列号【" + serial_nbr + "】的叠焊不良信息，虚拟ID为空");
                rsp.result = false;
                rsp.errmsg = "没有获取到组件序列号【" + serial_nbr + "】的叠焊不良信息，虚拟ID为空";
                return rsp;
            }

            var dhdefectsLs = this._iAssemblyStatusRepository.Query<DHDefects>(dhdects_sql).ToList();
            if (dhdefectsLs.Count == 0)
            {
                Apewer.Logger.Write(this, "没有获取到组件序列号【" + serial_nbr + "】的叠焊不良信息");
                rsp.result = false;
                rsp.errmsg = "没有获取到组件序列号【" + serial_nbr + "】的叠焊不良信息";
                return rsp;
            }

            // The success log includes the fetched defect rows serialized as JSON.
            Apewer.Logger.Write(this, "组件序列号【" + serial_nbr + "】的叠焊不良获取成功", Newtonsoft.Json.JsonConvert.SerializeObject(dhdefectsLs));
            rsp.dhdefects = dhdefectsLs.ToArray();

            return rsp;
        }


        /// <summary>
        /// Validates four optional sections, each only when its isCheck is set, and returns the
        /// first failure without writing any log row. Unlike SerialCodeCheck, there is no
        /// security-code uniqueness check. The single log row then records station, result and
        /// message for all four sections whether or not each was checked.
        /// </summary>
        public string SerialCodeAndNameplatedetectionCheck(SerialCodeAndNameplatedetection serialCodeAndNameplatedetection)
        {
            // Only an exact empty string is rejected here; a null serial goes on to the assembly
            // lookup.
            if ("" == serialCodeAndNameplatedetection.serialNbr)
            {
                return "组件序列号信息传递为空，请检查！";
            }
            var assemblystatus = _iAssemblyStatusRepository.QueryList(s => s.serial_nbr == serialCodeAndNameplatedetection.serialNbr)?.FirstOrDefault();
            if (null == assemblystatus)
            {
                return "入参-组件序列号【" + serialCodeAndNameplatedetection.serialNbr + "】在MES系统中不存在";
            }
            MoreCodeCheck moreCodeCheck = serialCodeAndNameplatedetection.moreCodeCheck;
            if (moreCodeCheck.isCheck)
            {
                if (string.IsNullOrEmpty(moreCodeCheck.wks_id))
                {
                    return "入参机台号缺失";
                }
                if (_configWorkStationRepository.QueryList(s => s.wks_id == moreCodeCheck.wks_id)?.FirstOrDefault() == null)
                {
                    return "机台号未获取到，请确认MES中config_workstation表是否含有wks_id=" + moreCodeCheck.wks_id;
                }
                if (moreCodeCheck.serialNbrs.Count() == 0)
                {
                    return "入参组件序列号缺失";
                }
            }
            Nameplatedetection Nameplatedetection = serialCodeAndNameplatedetection.nameplatedetection;
            if (Nameplatedetection.isCheck)
            {
                if (string.IsNullOrEmpty(Nameplatedetection.wks_id))
                {
                    return "入参机台号缺失";
                }
                if (_configWorkStationRepository.QueryList(s => s.wks_id == Nameplatedetection.wks_id)?.FirstOrDefault() == null)
                {
                    return "机台号未获取到，请确认MES中config_workstation表是否含有wks_id=" + Nameplatedetection.wks_id;
                }
                if (moreCodeCheck.serialNbrs.Count() == 0)
                {
                    return "入参组件序列号缺失";
                }
            }
            Energydetection Energydetection = serialCodeAndNameplatedetection.energydetection;
            if (Energydetection.isCheck)
            {
                if (string.IsNullOrEmpty(Energydetection.wks_id))
                {
                    return "入参机台号缺失";
                }
                if (_configWorkStationRepository.QueryList(s => s.wks_id == Energydetection.wks_id)?.FirstOrDefault() == null)
                {
                    return "机台号未获取到，请确认MES中config_workstation表是否含有wks_id=" + Energydetection.wks_id;
                }
                if (moreCodeCheck.serialNbrs.Count() == 0)
                {
                    return "入参组件序列号缺失";
                }
            }
            Colordetection Colordetection = serialCodeAndNameplatedetection.colordetection;
            if (Colordetection.isCheck)
            {
                if (string.IsNullOrEmpty(Colordetection.wks_id))
                {
                    return "入参机台号缺失";
                }
                if (_configWorkStationRepository.QueryList(s => s.wks_id == Colordetection.wks_id)?.FirstOrDefault() == null)
                {
                    return "机台号未获取到，请确认MES中config_workstation表是否含有wks_id=" + Colordetection.wks_id;
                }
                if (moreCodeCheck.serialNbrs.Count() == 0)
                {
                    return "入参组件序列号缺失";
                }
            }
            // The primary serial comes from the top-level serialNbr, not the moreCodeCheck list.
            // Positions 1 and 2 of that list fill the second and third serial columns.
            wks_SerialSecurityCode_Log log = new wks_SerialSecurityCode_Log()
            {
                serial_nbr = serialCodeAndNameplatedetection.serialNbr ?? "",
                SecurityCode = moreCodeCheck.SecurityCode ?? "",
                wks_id = moreCodeCheck.wks_id ?? "",
                create_date = DateTime.Now,
                Operator = "mesadmin",
                second_serial_nbr = moreCodeCheck.serialNbrs?.ElementAtOrDefault(1)?.serialNbr ?? "",
                third_serial_nbr = moreCodeCheck.serialNbrs?.ElementAtOrDefault(2)?.serialNbr ?? "",
                result = moreCodeCheck.result ?? "",
                morecode_message = moreCodeCheck.defectInfo ?? "",
                nameplate_wks_id = Nameplatedetection.wks_id ?? "",
                nameplate_result = Nameplatedetection.result ?? "",
                nameplate_messsage = Nameplatedetection.defectInfo ?? "",

                energy_wks_id = Energydetection.wks_id ?? "",
                energy_result = Energydetection.result ?? "",
                energy_messsage = Energydetection.defectInfo ?? "",

                color_wks_id = Colordetection.wks_id ?? "",
                color_result = Colordetection.result ?? "",
                color_messsage = Colordetection.defectInfo ?? "",



            };

            if (!_wksSerialSecurityCodeLogRepository.Insert(log))
            {
                return "三码验证数据记录失败";
            }
            return "";
        }



        /// <summary>
        /// A null request throws, while an empty sn returns a message. Every string field is copied
        /// with null turned into "".
        /// </summary>
        public string RfidBurnLog(RfidBurnLog request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            if (request.sn.IsEmpty())
                return "组件序列号信息传递为空，请检查！";

            // 尝试解析 BurnTime
            DateTime burnTime;
            DateTime now = DateTime.Now;
            // A missing or unparseable burnTime is replaced by the same now used for api_time, so
            // in that case both timestamps are equal.
            if (!DateTime.TryParse(request.burnTime, out burnTime))
            {
                burnTime = now;// 如果解析失败，使用 DateTime.Now
            }
            rfid_burn_log log = new rfid_burn_log
            {
               api_time = now,
               burn_time = burnTime,
               success = request.success ?? "" ,
               message = request.message ?? "" ,
               sn = request.sn ?? "" ,
               model = request.model ?? "" ,
               module_country = request.moduleCountry ?? "" ,
               module_manufacturer = request.moduleManufacturer ?? "" ,
               module_date = request.moduleDate ?? "" ,
               cell_country = request.cellCountry ?? "" ,
               cell_manufacturer = request.cellManufacturer ?? "" ,
               cell_date = request.cellDate ?? "" ,
               pmax = request.pmax ?? "" ,
               isc = request.isc ?? "" ,
               voc = request.voc ?? "" ,
               iv = request.iv ?? "" ,
               imp = request.imp ?? "" ,
               vmp = request.vmp ?? "" ,
               ff = request.ff ?? "" ,
               iec_date = request.iecDate ?? "" ,
               iec_lab = request.iecLab ?? "" ,
               bis = request.bis ?? "" ,
               iso = request.iso ?? "" 
            };

            // A false return from Insert is reported with the serial number in the message.
            if (!_rfidBurnLogRepository.Insert(log))
            {
                return "组件序列号" + log.sn + "烧录信息反写失败。";
            }

            return "";
        }

        /// <summary>
        /// Looks up the serial number and writes nothing. An unknown serial sets result to false
        /// with a message; otherwise workorder is taken from the first matching assembly row.
        /// </summary>
        public SerialResponse SerialVerificationLog(SerialRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            SerialResponse response = new SerialResponse();
            response.msg = "";
            response.vid = "";
            response.wks_id = request.wks_id;
            response.serial_nbr = request.serial_nbr;
            var assemblyList = _iAssemblyStatusRepository.GetAssemblyStatusBySerialNal(request.serial_nbr);
            if (assemblyList.Count == 0)
            {
                response.result = false;
                response.msg = "条码:【" + request.serial_nbr + "】在MES中不存在请检查";
                return response;
            }
            response.workorder = assemblyList.First().workorder;
            return response;
        }

    }
}

/*
 * Implements service operations for module test stations: logging security-code and multi-check
 * results, importing stacked-welding defects, vid requests and visit records, reading defects and
 * nameplate parameters for a serial number, logging RFID burns, and finding active areas for a
 * workstation. The write methods insert records through injected repositories, some after checks
 * against assembly_status or config_workstation. They return an empty string on success or an
 * error message otherwise. The query methods instead fill a response object whose result flag and
 * errmsg say why data is missing. Each value concatenated into raw SQL first passes through
 * EscapeSqlLiteral.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.ViewModel.MailModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        /// <summary>
        /// Runs its checks in a fixed order and returns at the first failure. The order is:
        /// workstation id present, workstation exists, serial list non-empty, first serial exists
        /// in assembly_status, then the duplicate security-code check. Only after all of these pass
        /// does it insert one log row. Only the first serial is checked against assembly_status;
        /// the second and third are stored without a lookup.
        /// </summary>
        public string SerialCodeCheck(MoreCodeCheck serialCodeCheck)
        {
            //字符校验
            if (string.IsNullOrEmpty(serialCodeCheck.wks_id)) return "入参机台号缺失";
            //获取机台信息
            var config_workstation = _configWorkStationRepository
                .QueryList(s => s.wks_id == serialCodeCheck.wks_id)?.FirstOrDefault();
            // An id that is present but unknown to config_workstation is rejected here, before any
            // serial-number work is done.
            if (config_workstation == null)
                return "机台号未获取到，请确认MES中config_workstation表是否含有wks_id=" + serialCodeCheck.wks_id;
            
            //字符校验
            if (serialCodeCheck.serialNbrs.Count() == 0) return "入参组件序列号缺失";
            //获取序列号信息
            var assembly_status = _iAssemblyStatusRepository
                .QueryList(s => s.serial_nbr == serialCodeCheck.serialNbrs.FirstOrDefault().serialNbr)?.FirstOrDefault();
                
            // The serial-list count check above guarantees FirstOrDefault returns an element here.
            if (assembly_status == null)
                return "入参-组件序列号【"+serialCodeCheck.serialNbrs.FirstOrDefault().serialNbr+"】在MES系统中不存在";
            
            // The duplicate check runs only when a security code is supplied and the configured
            // profile is neither of the two listed values; under those two profiles a code may be
            // bound more than once.
            if (serialCodeCheck.SecurityCode.NotEmpty() && Config.Profile != "天津英利" && Config.Profile != "taltevel")
            {
                //判断该防伪码是否被写入过
                var SerialSecurityCode_Logs =
                    _wksSerialSecurityCodeLogRepository
                        .QueryList(x => x.SecurityCode == serialCodeCheck.SecurityCode).ToList();
                // Any earlier log row with the same security code blocks the insert, so each code
                // is bound at most once under the checked profiles.
                if (SerialSecurityCode_Logs.Count() > 0) return "防伪码已绑定组件，请勿重复绑定。三码验证数据记录失败！";
            }

            // Up to three serials are stored; ElementAtOrDefault yields null past the end, so with
            // one serial the second and third columns become "".
            var serialCodeCheck_Log = new wks_SerialSecurityCode_Log()
            {
                serial_nbr = serialCodeCheck.serialNbrs[0]?.serialNbr ?? "",
                SecurityCode = serialCodeCheck.SecurityCode ?? "",
                wks_id = serialCodeCheck.wks_id ?? "",
                create_date = DateTime.Now,
                Operator = "mesadmin",
                second_serial_nbr = serialCodeCheck.serialNbrs.ElementAtOrDefault(1)?.serialNbr ?? "",
                third_serial_nbr = serialCodeCheck.serialNbrs.ElementAtOrDefault(2)?.serialNbr ?? "",
                result = serialCodeCheck.result ?? "",
                morecode_message = serialCodeCheck.defectInfo ?? "",
            };

            //写入LOG
            if (!_wksSerialSecurityCodeLogRepository.Insert(serialCodeCheck_Log))
            {
                // A failed insert is reported even though every check passed, so the caller must
                // treat a non-empty string as failure in both cases.
                return "三码验证数据记录失败";
            }

            return "";
        }

        /// <summary>
        /// Flattens the request into one dh_defects row per defect, across all strings, then writes
        /// them in one repository call. Every row shares the request's virtual id and workstation
        /// id and carries its own string code. For example, 2 strings with 3 and 1 defects give 4
        /// rows.
        /// </summary>
        public string ImportDhDefects(DhDectsRequest model)
        {
            var Dhdefects = new List<dh_defects>();
            var virid = model.virtualid;
            var wksid = model.wks_id;
            foreach (var stringinfo in model.strings)
            {
                foreach (var defect in stringinfo.defects)
                {
                    var dhdefect = new dh_defects();
                    dhdefect.virtual_id = virid;
                    dhdefect.wks_id = wksid;
                    dhdefect.stringcode = stringinfo.stringcode;
                    dhdefect.defectname = defect.defectname;
                    dhdefect.defectnum = defect.defectnum;
                    // The timestamp is taken inside the loop, so rows in one batch can differ
                    // slightly in create_date.
                    dhdefect.create_date = DateTime.Now.Lucid();
                    Dhdefects.Add(dhdefect);
                }
            }

            // A return value of zero or less from the batch write is treated as failure, and the
            // message names the virtual id.
            if (_qcVisitRepository.InDHQCVisist(Dhdefects) <= 0)
            {
                return "虚拟id" + virid + "的叠焊不良信息写入失败";
            }

            return "";
        }

        /// <summary>
        /// Records that a virtual id was requested at a workstation, stamped with the current time.
        /// The repository returns an error text, and a non-empty text means the write failed.
        /// </summary>
        public string ImportNowDHJVid(NowDHJVid model)
        {
            var vid_sel_request_log = new vid_sel_request_log();
            var virid = model.virtualid;
            var wksid = model.wks_id;
            vid_sel_request_log.vid = virid;
            vid_sel_request_log.wks_id = wksid;
            vid_sel_request_log.visit_time = DateTime.Now;
            var message = _qcVisitRepository.InsertVidRequestLog(vid_sel_request_log);//写入日志
            // The repository's own message is appended after the fixed text so the caller sees
            // both.
            if (message.NotEmpty()) return "虚拟ID" + virid + "写入vid_sel_request_log日志表失败+" + message;
            return "";
        }

        /// <summary>
        /// Passes the visit record straight to the repository without validation and turns a
        /// non-empty repository message into an error that names the record's vid.
        /// </summary>
        public string ImportDHvisit(dhqc_visit model)
        {
            var message = _qcVisitRepository.InsertDHVisit(model);//写入复判记录
            if (message.NotEmpty()) return "虚拟ID" + model.vid + "复判记录写入复判记录表失败+" + message;
            return "";
        }

        /// <summary>
        /// Returns the process list from the defect-type repository unchanged.
        /// </summary>
        public List<df_processes> getProcessList()
        {
            return _configDefectTypeRepository.GetProcessList();
        }

        /// <summary>
        /// Builds the stacked-welding defect response for one serial. Each early return sets result
        /// to false and explains the reason in errmsg. In order, it stops on: a repaired QEL
        /// defect, a serial missing from assembly_status, a serial with no virtual id, or an
        /// existing manual re-judgement visit for that vid. Otherwise it returns every dh_defects
        /// row stored under the vid.
        /// </summary>
        public ELDHResponse GetDhDects(string serial_nbr)
        {
            // errmsg and virtual_id start as "" so callers never see null even on an early return.
            var response = new ELDHResponse();
            response.serial_nbr = serial_nbr;
            response.errmsg = "";
            response.virtual_id = "";

            // Only the newest QEL defect row for the serial is read, because of top 1 ordered by
            // create_date descending.
            var select_latest_not_mended_bademsql = @"select top 1 * from mes_main.dbo.defects 
                            where  serial_nbr = '" + EscapeSqlLiteral(serial_nbr) +
                                                    "' and process_code_desc = 'QEL' order by create_date desc";
            var not_mended_bades =
                _iAssemblyStatusRepository.Query<defects>(select_latest_not_mended_bademsql, false).ToList();
            //如果存在判定已返修
            if (not_mended_bades.Count != 0)
            {
                // With at most one row, this asks whether the latest QEL defect is marked MENDED;
                // older rows do not matter.
                if (not_mended_bades.Find(x => x.process_code == "MENDED") != null)
                {
                    response.result = false;
                    response.errmsg = "条码【" + serial_nbr + "】已返修无不良显示";
                    return response;
                }
            }

            var assembly_status = _iAssemblyStatusRepository
                .QueryList(x => x.serial_nbr == serial_nbr).FirstOrDefault();
            if (assembly_status == null)
            {
                response.result = false;
                response.errmsg = "条码【" + serial_nbr + "】未在MES中生码";
                return response;
            }

            if (assembly_status.vid.IsEmpty())
            {
                response.result = false;
                response.errmsg = "条码【" + serial_nbr + "】未绑定虚拟id";
                return response;
            }

            // virtual_id is set before the remaining checks, so the later failure responses still
            // carry it.
            response.virtual_id = assembly_status.vid;
            var select_latest_dhqc_visit = @"select top 1 * from mes_main.dbo.dhqc_visit
            where vid = '" + EscapeSqlLiteral(response.virtual_id) + "' order by create_date desc";
            var dhqc_visits = _iAssemblyStatusRepository.Query<dhqc_visit>(select_latest_dhqc_visit, false).ToList();
            // An existing re-judgement takes precedence over raw defects; its latest result goes
            // into errmsg and no defects are returned.
            if (dhqc_visits.Count != 0)
            {
                response.result = false;
                response.errmsg = "获取到【" + serial_nbr + "】的叠焊人工复判结果为" + dhqc_visits.FirstOrDefault().result;
                return response;
            }

            var select_dhdefects = @"select * from mes_main.dbo.dh_defects 
            where virtual_id = '" + EscapeSqlLiteral(response.virtual_id) + "'";
            var dh_defects = _iAssemblyStatusRepository.Query<DHDefects>(select_dhdefects, false).ToList();
            // A vid with no stored defects is reported as a failure rather than as an empty
            // success.
            if (dh_defects.Count == 0)
            {
                response.result = false;
                response.errmsg = "没有获取到【" + serial_nbr + "】的叠焊不良信息";
                return response;
            }

            response.dhdefects = dh_defects.ToArray();
            return response;
        }

        /// <summary>
        /// 组件序列号信息检查同时写入三码MES反馈表
        /// </summary>
        /// <param name="serialCodeAndNameplatedetection"></param>
        /// <returns></returns>
        public string SerialCodeAndNameplatedetectionCheck(SerialCodeAndNameplatedetection serialCodeAndNameplatedetection)
        {
            //字符校验
            if (serialCodeAndNameplatedetection.serialNbr == "") return "组件序列号信息传递为空，请检查！";
            
            //获取序列号信息
            var assembly_status = _iAssemblyStatusRepository
                .QueryList(s => s.serial_nbr == serialCodeAndNameplatedetection.serialNbr)?.FirstOrDefault();
            
            // Every later section depends on the serial existing, so this lookup runs before any
            // section's checks.
            if (assembly_status == null)
                return "入参-组件序列号【"+serialCodeAndNameplatedetection.serialNbr+"】在MES系统中不存在";
            //三码检测
            var moreCodeCheck = serialCodeAndNameplatedetection.moreCodeCheck;
            // Each of the four sections is validated only when its isCheck flag is set; a disabled
            // section is skipped but still written to the log below. Unlike SerialCodeCheck, there
            // is no duplicate security-code check here.
            if (moreCodeCheck.isCheck)
            {
                //字符校验
                if (string.IsNullOrEmpty(moreCodeCheck.wks_id)) return "入参机台号缺失";
                //获取机台信息
                var config_workstation = _configWorkStationRepository
                    .QueryList(s => s.wks_id == moreCodeCheck.wks_id)?.FirstOrDefault();
                // An id that is present but unknown to config_workstation is rejected, and the
                // message names the missing wks_id.
                if (config_workstation == null)
                    return "机台号未获取到，请确认MES中config_workstation表是否含有wks_id=" + moreCodeCheck.wks_id;
                
                //字符校验
                if (moreCodeCheck.serialNbrs.Count() == 0) return "入参组件序列号缺失";
                
            }
            //铭牌检测
            var nameplatedetection = serialCodeAndNameplatedetection.nameplatedetection;
            // Same workstation validation as the section above, applied to the nameplate section's
            // own wks_id.
            if (nameplatedetection.isCheck)
            {
                //字符校验
                if (string.IsNullOrEmpty(nameplatedetection.wks_id)) return "入参机台号缺失";
                //获取机台信息
                var config_workstation = _configWorkStationRepository
                    .QueryList(s => s.wks_id == nameplatedetection.wks_id)?.FirstOrDefault();
                if (config_workstation == null)
                    return "机台号未获取到，请确认MES中config_workstation表是否含有wks_id=" 
                           + nameplatedetection.wks_id;
                
                //字符校验
                if (moreCodeCheck.serialNbrs.Count() == 0) return "入参组件序列号缺失";
                
            }
            //能效检测
            var energydetection = serialCodeAndNameplatedetection.energydetection;
            // Same workstation validation, applied to the energy-efficiency section's wks_id.
            if (energydetection.isCheck)
            {
                //字符校验
                if (string.IsNullOrEmpty(energydetection.wks_id)) return "入参机台号缺失";
                //获取机台信息
                var config_workstation = _configWorkStationRepository
                    .QueryList(s => s.wks_id == energydetection.wks_id)?.FirstOrDefault();
                if (config_workstation == null)
                    return "机台号未获取到，请确认MES中config_workstation表是否含有wks_id=" + energydetection.wks_id;
                
                //字符校验
                if (moreCodeCheck.serialNbrs.Count() == 0) return "入参组件序列号缺失";
            }
            //色差检测
            var colordetection = serialCodeAndNameplatedetection.colordetection;
            // Same workstation validation, applied to the colour-difference section's wks_id.
            if (colordetection.isCheck)
            {
                //字符校验
                if (string.IsNullOrEmpty(colordetection.wks_id)) return "入参机台号缺失";
                //获取机台信息
                var config_workstation = _configWorkStationRepository
                    .QueryList(s => s.wks_id == colordetection.wks_id)?.FirstOrDefault();
                if (config_workstation == null)
                    return "机台号未获取到，请确认MES中config_workstation表是否含有wks_id=" + colordetection.wks_id;
                
                //字符校验
                if (moreCodeCheck.serialNbrs.Count() == 0) return "入参组件序列号缺失";
            }

            // One row holds all four sections' workstation, result and message fields. Null fields
            // become "" so every column gets a value even for sections that were not checked.
            var serialCodeCheck_Log = new wks_SerialSecurityCode_Log()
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
                nameplate_wks_id = nameplatedetection.wks_id ?? "",
                nameplate_result = nameplatedetection.result ?? "",
                nameplate_messsage = nameplatedetection.defectInfo ?? "",
                energy_wks_id = energydetection.wks_id ?? "",
                energy_result = energydetection.result ?? "",
                energy_messsage = energydetection.defectInfo ?? "",
                color_wks_id = colordetection.wks_id ?? "",
                color_result = colordetection.result ?? "",
                color_messsage = colordetection.defectInfo ?? ""
            };

            //写入LOG
            if (!_wksSerialSecurityCodeLogRepository.Insert(serialCodeCheck_Log))
            {
                // Reached only after all enabled sections passed validation; the caller sees the
                // same failure text as SerialCodeCheck.
                return "三码验证数据记录失败";
            }

            return "";
        }

        
        /// <summary>
        /// ca63烧录记录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public string RfidBurnLog(RfidBurnLog request)
        {
            // A null request is a programming error and throws, while an empty serial is an input
            // error and returns a message.
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (request.sn.IsEmpty())
            {
                return "组件序列号信息传递为空，请检查！";
            }

            // currentTime is read once, so api_time and a fallback burn_time are identical.
            var burnTime = DateTime.MinValue;
            var currentTime = DateTime.Now;
            // An unparseable or missing burnTime does not reject the record; for example, "abc"
            // makes burn_time equal the API call time.
            if (!DateTime.TryParse(request.burnTime, out burnTime))
            {
                burnTime = currentTime;
            }

            // Every string field is coalesced to "" so no column is written as null.
            var rfIdBurnLog = new rfid_burn_log()
            {
                api_time = currentTime,
                burn_time = burnTime,
                success = request.success ?? "",
                message = request.message ?? "",
                sn = request.sn ?? "",
                model = request.model ?? "",
                module_country = request.moduleCountry ?? "",
                module_manufacturer = request.moduleManufacturer ?? "",
                module_date = request.moduleDate ?? "",
                cell_country = request.cellCountry ?? "",
                cell_manufacturer = request.cellManufacturer ?? "",
                cell_date = request.cellDate ?? "",
                pmax = request.pmax ?? "",
                isc = request.isc ?? "",
                voc = request.voc ?? "",
                iv = request.iv ?? "",
                imp = request.imp ?? "",
                vmp = request.vmp ?? "",
                ff = request.ff ?? "",
                iec_date = request.iecDate ?? "",
                iec_lab = request.iecLab ?? "",
                bis = request.bis ?? "",
                iso = request.iso ?? ""
            };

            if (_rfidBurnLogRepository.Insert(rfIdBurnLog))
            {
                return "";
            }

            // The message uses the stored sn, which is non-empty here because of the check above.
            return "组件序列号" + rfIdBurnLog.sn + "烧录信息反写失败。";
        }

        /// <summary>
        /// Gathers the data a nameplate check needs for one serial: its final grade, its product's
        /// nameplate parameter rows, and its energy-efficiency rows. The lookups run in sequence,
        /// and each failure returns result false with a reason. Missing efficiency rows are the
        /// exception: they return result true with a warning.
        /// </summary>
        public NamplatecheckResponse GetNamplatecheck(NamplatecheckRequest request)
        {
            if(request == null)throw new ArgumentNullException(nameof(request));
            var response = new NamplatecheckResponse();
            response.serial_nbr = request.serial_nbr;
            response.errmsg = "";
            var assembly_status = _iAssemblyStatusRepository
                .QueryList(x => x.serial_nbr == request.serial_nbr).FirstOrDefault();
            if (assembly_status == null)
            {
                response.result = false;
                response.errmsg = "条码【" + request.serial_nbr + "】在MES中不存在,未生码";
                return response;
            }

            // final_grade is set before the product lookups, so it is present in the later failure
            // responses too.
            response.final_grade = assembly_status.final_grade;


            // The product row is reached through the serial's product_code; only its first match
            // is used.
            var select_configproducts = @"select b.* from mes_main.dbo.assembly_status a
                         inner join mes_main.dbo.config_products b
                         on a.product_code = b.product_code
                         where a.serial_nbr = '" + EscapeSqlLiteral(request.serial_nbr) + "'";
            var configproducts = _iAssemblyStatusRepository
                .Query<config_products>(select_configproducts, false)?.FirstOrDefault();
            if (configproducts.IsNull())
            {
                response.result = false;
                response.errmsg = "条码【" + request.serial_nbr + "】的产品信息不存在";
                return response;
            }

            // A null grade result is a failure, but a result with an ErrorMsg is not; it only
            // leaves power at "0".
            var serInfo = _contractPackService.GetSerialPowerGrade(request.serial_nbr);
            if (serInfo == null)
            {
                response.result = false;
                response.errmsg = "条码【" + request.serial_nbr + "】获取功率电流档位异常请检查";
                return response;
            }
            var power = "0";
            // Power stays "0" when the grade service reports an error, so the lookups below then
            // search for power "0".
            if (string.IsNullOrEmpty(serInfo.ErrorMsg))power = serInfo.v_power_grade;

            //尺寸去掉mm及其后的内容
            if (configproducts.mod_spec_desc.Contains("mm"))
            {
                // Keeps only the text before the first "mm"; for example "2278*1134*30mm frame"
                // becomes "2278*1134*30". The shortened value is used both as the search key and
                // in the error message below.
                var specParts = configproducts.mod_spec_desc.Split("mm", StringSplitOptions.None);
                if (specParts.Length != 0)
                {
                    configproducts.mod_spec_desc = specParts[0];
                }
            }
            
            //根据对应条件搜索nameplay_check表中的数据
            var nameplate_checks =
                _nameplateCheckRepository.ListNameplateCheckByFamilyPower(configproducts.family_code,
                    configproducts.mod_spec_desc, power);
            // No rows for this family, size and power combination is a failure, and the message
            // names all three keys.
            if (nameplate_checks.Length == 0)
            {
                response.result = false;
                response.errmsg = "标签【" + configproducts.family_code + "】--功率【" +
                                  power + "】--尺寸【" + configproducts.mod_spec_desc + "】的铭牌参数不存在请先维护";
                return response;
            }

            response.nameplate_check = nameplate_checks;
            
            //根据文档规则来确定nx_parameter表中的标签名称字段
            //L8项目先按照铭牌规则来确定
            var nxFamilyCode = configproducts.family_code.Replace("***", power.ToString());
            var nxdatas = _nameplateCheckRepository.Listnxdata(nxFamilyCode);
            if (nxdatas.Length == 0)
            {
                // Missing efficiency data still counts as success, so callers must read errmsg
                // even when result is true.
                response.result = true;
                response.nx_parameter = nxdatas;
                response.errmsg = "标签【" + nxFamilyCode + "】的能效参数不存在请及时维护";
                return response;
            }

            response.nx_parameter = nxdatas;


            return response;
        }

        /// <summary>
        /// Returns the active areas linked to the workstations whose icb_ecode matches, or an empty
        /// list for an empty input. The active_flag filter on the joined table drops workstations
        /// with no matching area, because their area columns are NULL.
        /// </summary>
        public List<df_areas> GetAreaByIcb(string wks)
        {
            if (wks.IsEmpty())
            {
                return new List<df_areas>();
            }
            
            string sql = @"
select b.*
from mes_main.dbo.config_workstation a
left join mes_main.dbo.df_areas b on a.area_code = b.area_code
where b.active_flag = 1 and a.icb_ecode = '" + EscapeSqlLiteral(wks) + @"'
";
            return _iAssemblyStatusRepository.Query<df_areas>(sql, false).ToList();
        }
        
        
        /// <summary>
        /// Same as GetAreaByIcb, but matches on the workstation's wks_id.
        /// </summary>
        public List<df_areas> GetAreaByWksId(string wks)
        {
            if (wks.IsEmpty())
            {
                return new List<df_areas>();
            }
            
            string sql = @"
select b.*
from mes_main.dbo.config_workstation a
left join mes_main.dbo.df_areas b on a.area_code = b.area_code
where b.active_flag = 1 and a.wks_id = '" + EscapeSqlLiteral(wks) + @"'
";
            return _iAssemblyStatusRepository.Query<df_areas>(sql, false).ToList();
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside its quoted SQL literal; for example A'B
        /// becomes A''B. A null input returns null, which string concatenation turns into an empty
        /// literal.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }
        
    }
}

/*
 * Picks separator film and adhesive positions, diaphragm materials and material codes from rule
 * tables, and turns OCR text from separator capacity tests into YD9860_Data records.
 * GetGearInspectionInfo and GetGearInspectionInfoNew both collect the same chain of records for a
 * separator: assembly serial, latest PVM result, latest security-code log, optional YD9860 data, a
 * passed ICT record and scheme data. They then pick a Ruler_SeparatorRuleSetting, first by
 * temperature gear and then by a position rule whose fields match or are wildcards.
 * FromBatteryFormation calls GetGearInspectionInfoNew and checks clamped voltage differences
 * against the chosen rule's bounds. FromYD9860DataPont runs SegmentationMethod checks in a fixed
 * order on text that each step may rewrite. All methods share _context, and the SQL helpers use
 * Dapper.
 */
using AutoMapper;
using Dapper;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Helper;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Core.TypeHelper;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Persistence;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        #region 特殊物料配置修改
        /// <summary>
        /// Returns 1 or 2 when the serial's assembly_code is one of the two codes in the CASE. Any
        /// other code yields SQL NULL and so null. A serial with no assembly_serial row also gives
        /// null, because FirstOrDefault on an empty result returns the default.
        /// </summary>
        public int? SpecialMaterialByAssSN(string SeparatorSN)
        {
            //查询隔膜物料  
            string sqlstr = @"SELECT  CASE WHEN assembly_code ='X082009600' THEN '1' 
                                    WHEN assembly_code ='X072129516' THEN '2' 
                                      END special_material  FROM  assembly_serial WITH (NOLOCK)  where serial_number = @SeparatorSN";
            var type = DapperHelper.Query<int?>(sqlstr, new { SeparatorSN }).FirstOrDefault();

            return type;
        }

        /// <summary>
        /// Overwrites Separater_Diaphragm_Material on each rule in data that has a
        /// ruler_separator_setting row with the same setting_id, the given type_id and a non-null
        /// material. Rules without such a row keep their value. The caller's list objects are
        /// changed in place and nothing is returned.
        /// </summary>
        public void SpecialMaterialSep(SeparatorType type, List<Ruler_SeparatorRuleSetting> data, assembly_status serial, dynamic batterydata, PVM_Data pvm_data, wks_SerialSecurityCode_Log detectionCheckList)
        {
            // Only rows with a diaphragm material are loaded, so a setting without a material can
            // never overwrite a rule.
            var readerListSql = @"SELECT
                                    setting_id,
                                    type,
                                    only_mark,
                                    separater_diaphragm_material 
                                FROM
                                    ruler_separator_setting WITH (NOLOCK) 
                                WHERE
                                    type_id = @type_id and separater_diaphragm_material is not null";

            // Opens the EF connection so the Dapper query below runs on the context's own
            // connection. Nothing in this method closes it again.
            _context.Database.OpenConnection();
            // Dapper's untyped QueryAsync returns dynamic rows, so setting_id, type and the
            // material column are resolved by name at run time. Blocking on Result waits for the
            // rows before the loop starts.
            var result = _context.Database.GetDbConnection().QueryAsync(readerListSql, new { type_id = (int)type });
            var SpecilData = result.Result.ToList();
            foreach (var s in data)
            {
                // When several setting rows share one setting_id, only the first returned row is
                // used for that rule.
                var item = SpecilData.Where(x => x.setting_id == s.id).FirstOrDefault();
                if (item != null)
                {
                    // The chain is checked in order and the first true branch sets the material.
                    // Types 1, 2, 3 and 4 need an exact match on one field. Type 5 also accepts
                    // "其它" or an empty rule value, for colour, power grade, current grade and ny
                    // result in that order. Types 7 to 10 compare against detectionCheckList.
                    // Example: type 5 with batterydata null, serial set and the rule's Power_grade
                    // "其它" skips the colour branch and takes the power-grade type-5 branch.
                    if (item.type == 3 && batterydata != null && s.Battery_Color == batterydata.attr_valuecode)
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 5 && batterydata != null && (s.Battery_Color == batterydata.attr_valuecode || s.Battery_Color == "其它" || s.Battery_Color.IsEmpty()))
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 4 && serial is not null && s.Power_grade == serial.power_grade?.ToString())
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 5 && serial is not null && (s.Power_grade == serial.power_grade?.ToString() || s.Power_grade == "其它" || s.Power_grade.IsEmpty()))
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 1 && serial is not null && s.Current_grade == serial.current_grade)
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 5 && serial is not null && (s.Current_grade == serial.current_grade || s.Current_grade == "其它" || s.Current_grade.IsEmpty()))
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }

                    else if (item.type == 2 && pvm_data is not null && s.ny_result == pvm_data.result)
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 5 && pvm_data is not null && (s.ny_result == pvm_data.result || s.ny_result == "其它" || s.ny_result.IsEmpty()))
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 7 && detectionCheckList is not null && s.MoreCode_Check == detectionCheckList.result)
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 7 && detectionCheckList is not null && (s.MoreCode_Check == detectionCheckList.result || s.MoreCode_Check == "其它" || s.MoreCode_Check.IsEmpty()))
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 8 && detectionCheckList is not null && s.Nameplate_detection == detectionCheckList.nameplate_result)
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 8 && detectionCheckList is not null && (s.Nameplate_detection == detectionCheckList.nameplate_result || s.Nameplate_detection == "其它" || s.Nameplate_detection.IsEmpty()))
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 9 && detectionCheckList is not null && s.Energy_detection == detectionCheckList.energy_result)
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 9 && detectionCheckList is not null && (s.Energy_detection == detectionCheckList.energy_result || s.Energy_detection == "其它" || s.Energy_detection.IsEmpty()))
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 10 && detectionCheckList is not null && s.Color_detection == detectionCheckList.color_result)
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                    else if (item.type == 10 && detectionCheckList is not null && (s.Color_detection == detectionCheckList.color_result || s.Color_detection == "其它" || s.Color_detection.IsEmpty()))
                    {
                        s.Separater_Diaphragm_Material = item.separater_diaphragm_material;
                    }
                }
            }
        }
        #endregion

        #region 绝缘胶分段贴放规则
        /// <summary>
        /// Reads the serial's id_3725_ele_weight in a subquery and uses it as param_code to fetch
        /// enter_electrolyte_distance from item_packet. The result is null when the serial or the
        /// packet row is missing. The gear-inspection methods turn this distance into a temperature
        /// grade.
        /// </summary>
        public int? AutoSecondInsulationRuleByAssSN(string SeparatorSN)
        {
            string sqlstr = @" SELECT enter_electrolyte_distance FROM item_packet WITH (NOLOCK) 
                                WHERE param_code = (SELECT  id_3725_ele_weight weight_id FROM  assembly_serial 
                                WITH (NOLOCK) WHERE  serial_number = @SeparatorSN) ";
            var rest = DapperHelper.Query<int?>(sqlstr, new { SeparatorSN }).FirstOrDefault();
     
            return rest;
        }
        /// <summary>
        /// Returns section_count from the first pvm_data row for the code whose test_dt is later
        /// than the joined user's begin_dt. The WHERE on b.begin_dt drops rows with no joined user,
        /// because comparing with NULL is never true. The query has no ORDER BY, so when several
        /// rows qualify, the database decides which one comes first.
        /// </summary>
        public int? AutoSecondInsulationRuleByBatterySN(string BatteySn)
        {
            string sqlstr = @" SELECT a.section_count FROM pvm_data a WITH (NOLOCK) 
                                LEFT JOIN sys_user b WITH(NOLOCK) ON a.code=b.user_code 
                                WHERE a.test_dt>b.begin_dt AND a.code=@BatteySn";
            var rest = DapperHelper.Query<int?>(sqlstr, new { BatteySn }).FirstOrDefault();

            return rest;
        }

        #endregion

        #region 来料产品特性码管控IQC管控规则

        /// <summary>
        /// Returns an empty string for any input without reading the database.
        /// </summary>
        public string IQCinspectionByAssSN(string SeparatorSN)
        {

            return String.Empty;
        }


        #endregion

        #region 来料档位贴检知
        /// <summary>
        /// Resolves one separator from PVMSN and collects its related records. It then returns the
        /// film positions of the matching rule, or null with a reason in message. The ref
        /// parameters carry results back to the caller: SeparatorSN, the chosen rule in NYSetting,
        /// and separator_id, the separator_positions id derived from the rule. SeparatorSN is set
        /// as soon as the assembly record is found, so the caller can see it even when a later
        /// check fails.
        /// </summary>
        public List<Position> GetGearInspectionInfo(string PVMSN, string BATTERYPOS,ref long separator_id,ref string SeparatorSN, ref object NYSetting, ref string message)
        {
            dynamic batterydata = null;
            Separator item = null;
            // Matches every separator whose equeue_code occurs inside PVMSN. For example, PVMSN
            // "AB12" matches both "B1" and "AB12", and two such hits end in the "not unique"
            // message below.
            var SeparatorInfoList = _context.separator.Where(x => PVMSN.Contains(x.equeue_code)).OrderBy(x => x.test_dt).ToList();
            if (SeparatorInfoList.Count() == 0)
            {
                message = $"未找到底槽:{PVMSN}分容信息";
                return null;
            }
            if (SeparatorInfoList.Count() > 1)
            {
                message = $"底槽:{PVMSN}分容数据不唯一";
                return null;
            }
            item = SeparatorInfoList.FirstOrDefault();
            assembly_serial serial = _context.assembly_serial.Where(x => x.serial_number == item.serial_number).FirstOrDefault();
            if (serial == null)
            {
                message = $"未找到隔膜:{item.serial_number}组装信息";
                return null;
            }
            SeparatorSN = item.serial_number;
            // Uses the newest PVM row by id that has a non-empty result for the separator's code.
            // Its result and step_no drive both rule matching and the scheme lookup.
            PVM_Data pvm_data = _context.PVM_Data.Where(x => x.result != null && x.code == item.code && x.result != "").OrderByDescending(x => x.id).FirstOrDefault();
            if (pvm_data == null)
            {
                message = $"未找到隔膜:{item.serial_number}电池信息";
                return null;
            }
            // The newest security-code log by createdt supplies result, nameplate_result,
            // energy_result and color_result for rule matching. Without it the method stops.
            wks_SerialSecurityCode_Log detectionCheckList = _context.wks_SerialSecurityCode_Log.Where(x => x.serial_number == item.serial_number).OrderByDescending(x => x.createdt).FirstOrDefault();
            if (detectionCheckList == null) { message = $"未找到隔膜:{item.serial_number}MORE码检知信息";  return null; }
            // YD9860 data is optional. When it is absent, yd_data?.result is null in the rule
            // filter, so only rules with an empty or "其它" ny_result pass that clause.
            YD9860_Data yd_data = _context.YD9860_Data.Where(x => x.Separatorcode == item.serial_number).OrderByDescending(x => x.Uploaddt).FirstOrDefault();
            // Requires at least one passed ICT record that names the PVM code as either powerCID2
            // or RbCID2.
            if (!_context.ICT_aa_Data.Any(a => (a.powerCID2 == pvm_data.code || a.RbCID2== pvm_data.code) && a.IsPassed == true ))
            {
                message = $"底槽ICT_aa_Data表没有隔膜:{SeparatorSN}的测试数据！";
                return null;
            }
            // When the scheme data is a list, its last element becomes batterydata. Otherwise the
            // object itself is used. If no scheme data comes back and there is no error text,
            // batterydata stays null.
            TestDataTaskService SchemeBinding = new TestDataTaskService();

            (object SchemeData, string errmessage) = SchemeBinding.GetSchemeDataNew(item.serial_number, pvm_data.step_no, _context, item.equeue_code);

            if (!string.IsNullOrWhiteSpace(errmessage))
            {
                message = errmessage;
                return null;
            }
            else if (SchemeData is not null)
            {
                List<object> SchemeLists = SchemeData as List<object>;
                if (SchemeLists != null)
                {
                    batterydata = SchemeLists.LastOrDefault();
                }
                else
                {
                    batterydata = SchemeData;
                }
            }
            dynamic tempGrade = null;
            // Loads all position slots into memory, because both separator_id lookups below filter
            // this list repeatedly.
            var positionSeperatorList = _context.separator_positions.ToList();//所有隔膜位置配置信息
            object  ln_posList = BATTERYPOS;
            // BATTERYPOS is split on commas, and only its first token is used to pick the slot in
            // the temperature-gear branch.
            var poscode = ln_posList.ToString().Split(",");
            // The temperature-gear path runs only when at least one Temp_Gear rule exists.
            // Otherwise tempGrade stays null and only position rules can match below.
            if(_context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear ).Any())
            {
                // A null distance turns into an empty string through Nullable ToString. Then none
                // of the branches below match and tempGrade stays null.
                string electrolyte_Dist = AutoSecondInsulationRuleByAssSN(item.serial_number).ToString();
                // Maps the electrolyte distance to a grade string. For example, 70 gives "2" and
                // 75 gives "5"; any other distance leaves tempGrade null.
                if(electrolyte_Dist == "58")
                {
                    tempGrade = "1";
                }
                else if (electrolyte_Dist == "70")
                {
                    tempGrade = "2";
                }
                else if (electrolyte_Dist == "80")
                {
                    tempGrade = "3";
                }
                else if (electrolyte_Dist == "90")
                {
                    tempGrade = "4";
                }
                else if (electrolyte_Dist == "75")
                {
                    tempGrade = "5";
                }

                // Becomes true only for an exact Temp_Gear match. That exact match is the only
                // case that returns early with the rule's own position list.
                bool specialTempInfo =false;
                // AsEnumerable moves the comparison into memory, because tempGrade is dynamic. An
                // exact grade match is tried first. Only when it fails is a rule with "其它" or an
                // empty Temp_Gear accepted.
                if (_context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear).AsEnumerable().Where(s => s.Temp_Gear == tempGrade).Any())
                {
                    specialTempInfo = true;
                    NYSetting  = _context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear).AsEnumerable().Where(s => s.Temp_Gear == tempGrade).FirstOrDefault();
                }
                else if(_context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear).AsEnumerable().Where(s => s.Temp_Gear == tempGrade || s.Temp_Gear == "其它" || s.Temp_Gear.IsEmpty()).Any())
                {
                    NYSetting = _context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear).AsEnumerable().Where(s => s.Temp_Gear == tempGrade || s.Temp_Gear == "其它" || s.Temp_Gear.IsEmpty()).FirstOrDefault();
                }
                
                // The slot whose separator_pos_id equals the first BATTERYPOS token.
                var co = positionSeperatorList.Where(s => s.separator_pos_id == poscode.FirstOrDefault()).FirstOrDefault();
                // A wildcard Temp_Gear match does not return here. It falls through to the general
                // rule search, which replaces NYSetting later.
                if (specialTempInfo)
                {
                    var positionList = JsonConvert.DeserializeObject<List<Position>>((NYSetting as Ruler_SeparatorRuleSetting).filmposition.ToString());
                    // separator_id is the slot's own position when the rule's film list contains
                    // the slot's return_value. If no position qualifies, FirstOrDefault
                    // returns null and the conversion throws.
                    separator_id = Convert.ToInt64(positionSeperatorList.Where(s => s == co && positionList.Where(p => p.position == s.return_value).Any()).FirstOrDefault().separator_pos_id);
                    return positionList;
                }
                else
                {
                    // NYSetting is a ref parameter, so this check also sees any value the caller
                    // passed in when no Temp_Gear rule matched.
                    if (NYSetting is null)
                    {
                        message = $"未找到隔膜分容数据极柱:{tempGrade}对应的贴胶位置规则";
                        return null;
                    }
                }
            }
            // At least one Temp_Gear or Position rule must exist before the general search.
            if (!_context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear || r.type_id == (int)SeparatorType.Position).Any())
            {
                message = $"未设置隔膜贴胶-档位类型和位置类型规则！";
                return null;
            }

            // Searches all rules in memory and keeps the highest id. A Position rule must pass
            // every clause, and each clause accepts an equal value, "其它" or an empty field.
            // ny_result is tested against both the PVM result and the YD9860 result. Example: a
            // rule with ny_result "OK" passes when both results are "OK", but fails when the
            // YD9860 result is "NG". A Temp_Gear rule passes only on an exact tempGrade match.
            var result = _context.Ruler_SeparatorRuleSetting.AsEnumerable().Where(r =>
            (r.type_id == (int)SeparatorType.Position && (r.Battery_Color == batterydata.attr_valuecode || r.Battery_Color == "其它" ||r.Battery_Color.IsEmpty()) &&
        (r.Power_grade == serial.power_grade.ToString() || r.Power_grade == "其它"|| r.Power_grade.IsEmpty()) &&
        (r.Current_grade == serial.current_grade || r.Current_grade == "其它" || r.Current_grade.IsEmpty()) &&
        (r.ny_result == pvm_data.result || r.ny_result == "其它" || r.ny_result.IsEmpty()) &&
        (r.MoreCode_Check == detectionCheckList.result || r.MoreCode_Check == "其它"|| r.MoreCode_Check.IsEmpty()) &&
        (r.Nameplate_detection == detectionCheckList.nameplate_result || r.Nameplate_detection == "其它" || r.Nameplate_detection.IsEmpty()) &&
        (r.Energy_detection == detectionCheckList.energy_result || r.Energy_detection == "其它" || r.Energy_detection.IsEmpty()) &&
        (r.Color_detection == detectionCheckList.color_result || r.Color_detection == "其它" || r.Color_detection.IsEmpty()) &&
        (r.ny_result == yd_data?.result || r.ny_result == "其它" || r.ny_result.IsEmpty()) 
                )||
         (r.type_id == (int)SeparatorType.Temp_Gear && r.Temp_Gear == tempGrade)
        ).OrderByDescending(r => r.id).FirstOrDefault();
            if (result is null)
            {
                message = $"未找到隔膜分容数据对应的贴胶位置规则";
                return null;
            }
            // The rule chosen here replaces any Temp_Gear wildcard rule stored earlier in
            // NYSetting.
            NYSetting = result;
           
            string ln_posFinal;
            // With no position tokens, any "Position6" text is removed from the film list before
            // it is parsed.
            if (poscode.Length==0)
            {
                ln_posFinal = result.filmposition.ToString().Replace("Position6", "").TrimStart('[').TrimEnd(']');
            }
            else
            {
                // Parses the stored JSON text by hand: it strips the brackets, splits on commas,
                // removes duplicates and then removes the quotes. For example, ["P1","P3","P1"]
                // becomes P1 and P3.
                ln_posFinal = result.filmposition.ToString().TrimStart('[').TrimEnd(']');//去除[]字符
            }
            string[] array = ln_posFinal.Split(",");
            // Distinct runs on the tokens while they still carry their quotes, so two tokens count
            // as duplicates only if their quoting is the same too.
            var distinctList = array.Distinct().ToList();
            //去除‘’字符
            for(int i = 0; i < distinctList.Count; i++)
            {
                distinctList[i] = distinctList[i].TrimStart('\"');
                distinctList[i] = distinctList[i].TrimEnd('\"');
            }
            var positionFilmList = new List<Position>();
            distinctList.ForEach(d => {
                Position positionFilm = new Position();
                positionFilm.position = d;
                positionFilmList.Add(positionFilm);
            });

 
            // An empty list restarts the whole lookup with the same arguments.
            if (distinctList.Count == 0)
            {
                batterydata = null;
                return GetGearInspectionInfo(PVMSN, BATTERYPOS, ref separator_id, ref SeparatorSN, ref NYSetting, ref message);
            }

            object ln_posList2 = result.filmposition.ToString();
            var poscode2 = ln_posList2.ToString().Split(",");

            // separator_id is resolved from the last token of the raw filmposition text. The
            // surrounding quotes and bracket are trimmed from the token before it is compared
            // with separator_pos_id.
            var co2 = positionSeperatorList.Where(s => s.separator_pos_id == poscode2.LastOrDefault().Trim('[', ']', '"', ' ')).FirstOrDefault();
            // Here the film text must be valid JSON for a List of Position, unlike the hand
            // parsing above, which accepts any comma-separated text.
            var positionList2 = JsonConvert.DeserializeObject<List<Position>>(result.filmposition.ToString());
            separator_id = Convert.ToInt64(positionSeperatorList.Where(s => positionList2.Where(s => s.position == co2.return_value).Any()).FirstOrDefault().separator_pos_id);


            // Returns the hand-parsed, de-duplicated list, not the JSON-deserialised one.
            return positionFilmList;
        }
        #endregion

        #region 隔膜分容OK物料物料编码选择
        /// <summary>
        /// Maps a capacity-test NG reason to a source material code. It returns an anonymous object
        /// with Message and Status, and with Data on some paths. Status false also covers the two
        /// routing outcomes, so the caller has to read Message to tell them from errors.
        /// </summary>
        public object GetMaterialCodeByYD9860Data(string yd_resulte)
        {
            if (string.IsNullOrWhiteSpace(yd_resulte))
            {
                return new
                {
                    Message = $"未获取到隔膜分容NG原因！",
                    Status = false
                };
            }
            try
            {
                // Trims a trailing ], changes double quotes to single quotes and keeps the text
                // after the last colon. For example, ["code:B218"] becomes B218 followed by a
                // single quote. Any quote left after the colon stays in the value that is searched
                // for below.
                yd_resulte = yd_resulte.TrimEnd(']').Replace("\"", "'").Split(':').LastOrDefault();
            }
            catch (Exception)
            {
                return new
                {
                    Message = $"隔膜分容NG原因格式有误:{yd_resulte}！",
                    Status = false
                };
            }
            // Without any YD9860 rule, the method succeeds at once and returns a fixed label as
            // Data.
            if (!_context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.YD9860_Data).Any())
            {
                return new
                {
                    Message = $"查询底槽最新OK极柱隔膜条码物料规则！",
                    Status = true,
                    Data = "隔膜条码"
                };
            }
            //超宽
            if (yd_resulte.Contains("B218"))
            {
                // The B218 check runs before the rule lookup, so this routing applies whatever
                // rules exist. Data is the parsed text with its outer single quotes removed.
                return new
                {
                    Message = $"进超宽无孔十字架来料检查区操作",
                    Status = false,
                    Data = yd_resulte.TrimStart('\'').TrimEnd('\'')
                };
            }
            //宽度OK的
            if (yd_resulte == "")
            {
                // An empty parsed value, such as input ending in a colon, is sent to the other
                // inspection area.
                return new
                {
                    Message = $"切高速十字架下料检查区操作",
                    Status = false,
                    Data = yd_resulte.TrimStart('\'').TrimEnd('\'')
                };
            }

            // Substring match on the rule's ny_result, so a rule listing several codes in one
            // field can match any of them. The newest rule wins, and AsNoTracking keeps the row
            // out of the change tracker.
            var result = _context.Ruler_SeparatorRuleSetting.AsNoTracking().Where(r => r.type_id == (int)SeparatorType.YD9860_Data
            && r.ny_result.Contains(yd_resulte)).OrderByDescending(r => r.id).FirstOrDefault();
            if (result is null)
            {
                return new
                {
                    Message = $"未找到隔膜分容OK数据对应的物料物料编码！",
                    Status = false
                };
            }
            return new
            {
                Message = $"成功获取隔膜分容OK数据对应的物料物料编码！",
                Status = true,
                Data = result.Separator_Source_Material
            };
        }
        #endregion

        #region 隔膜分容hi-pot（PC文件）
        /// <summary>
        /// Validates OCR text from a separator capacity test step by step and builds a YD9860_Data
        /// from it. Each stage calls a SegmentationMethod check that may rewrite ocrResult through
        /// ref, then appends caseString, and returns at once with a message on failure. After that,
        /// the out overload of the same check fills a field of data. The order matters, because
        /// every check reads the text as the previous step left it. The result is (true, message,
        /// data) on success and (false, reason, null) otherwise.
        /// </summary>
        public Tuple<bool, string, object> FromYD9860DataPont(string equeueCode, string dataNumber, string Separatorcode, string ocrResult, bool isBay)
        {
            bool Verify;
            List<string> NCReson = new List<string>();
            string Ppoint = string.Empty;
            string NG = string.Empty;
            // Empty or blank OCR text fails before any rule is read.
            if (string.IsNullOrWhiteSpace(ocrResult))
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据。", (object)null);
            }

            YD9860_Data data = new YD9860_Data();
            // Enabled rules ordered by SerialNum, reduced to their distinct file type and
            // delimiter pairs.
            var yd9860DataRuless = _context.Rule_YD9860Data.Where(m => m.Enabled == true).OrderBy(m => m.SerialNum).ToList();
            var fileDelimiterList = yd9860DataRuless.GroupBy(x => new { x.FileTypeName, x.FileDelimiter }).Select(x => x.Key).ToList();
            var flg = false;
            // Stops at the first delimiter that IsTxtDocument accepts. The order follows the first
            // SerialNum of each pair.
            foreach (var item in fileDelimiterList)
            {
                // Separatorcode is cleared only when no delimiter matches; CodeString is then empty
                // and the code comparison below fails unless isBay is set.
                flg = SegmentationMethod.IsTxtDocument(ocrResult, item.FileDelimiter);
                if (flg)
                {
                    break;
                }
            }
            if (!flg) Separatorcode = string.Empty;
            string CodeString = Separatorcode;
            bool success = false;
            // The code read out of the OCR text, compared below with the expected separator code.
            string caseString = SegmentationMethod.IsPerformance(ocrResult);
            if (string.IsNullOrWhiteSpace(caseString))
            {
                return Tuple.Create(false, "OCR完整度检知NG,隔膜分容文件数据格式异常-指定模检查，请重新拍照。", (object)null);
            }
            // When isBay is set, a code mismatch is allowed and parsing goes on.
            success = caseString == CodeString;
            if (success == false && isBay == false)
            {
                return Tuple.Create(false, $"OCR完整度检知NG,OCR拍照隔膜分容测试数据编码[{caseString}]与数据对象条码[{CodeString}]不一致。", (object)null);
            }
            var resultFile = ocrResult.Trim('\r', '\n');
            var testStringArray = resultFile.Split("\n");
            // Splits the first line of the trimmed text on single spaces.
            var testString = testStringArray[0].ToString().Split(" ");
            if (testString.Length <= 0)
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-空格格式校验--为空，请重新拍照。", (object)null);
            }
            // caseString is appended after every stage, so the text grows by one copy per stage.
            // The checks that follow see these copies.
            ocrResult += caseString;
            // Each measurement is read twice: a bool overload first checks the format, and then
            // the out overload reads the value.
            Verify = SegmentationMethod.AVolt(ocrResult);
            if (Verify == false)
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-电压为OL格式不正确，请重新拍照。", (object)null);
            }
            #region 测试数值
            if (SegmentationMethod.AVolt(ocrResult, out double VoltageC))
            {
                data.data = VoltageC;
                data.Voltage = VoltageC;
            }
            #endregion

            Verify = SegmentationMethod.ERes(ref ocrResult);
            ocrResult += caseString;
            if (Verify == false)
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-电阻为OL格式不正确，请重新拍照。", (object)null);
            }
            #region 测试数值
            // BCVoltage is read before the CVolt ref call below, and CVoltage is read after it.
            // Both come from CVolt, taken before and after that call may rewrite the text.
            if (SegmentationMethod.CVolt(ocrResult, out double BCVoltage))
            {
                data.BCVoltage = BCVoltage;
            }            
            #endregion
            Verify = SegmentationMethod.CVolt(ref ocrResult, ref Ppoint);
            ocrResult += caseString;
            if (Verify == false)
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-B~C间的电压为OL格式不正确，请重新拍照。", (object)null);

            }
            #region 测试数值
            if (SegmentationMethod.CVolt(ocrResult, out double CVoltage))
            {
                data.CVoltage = CVoltage;
            }
            #endregion
            Verify = SegmentationMethod.COHM(ref ocrResult);
            ocrResult += caseString;
            if (Verify == false)
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-B~C间的电阻为OL格式不正确，请重新拍照。", (object)null);
            }
            #region 测试数值
            if (SegmentationMethod.COHM(ocrResult, out double BCResistance))
            {
                data.BCResistance = BCResistance;
            }
            #endregion
            Verify = SegmentationMethod.Poc1Volt(ref ocrResult);
            ocrResult += caseString;
            if (Verify == false)
            {

                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-POC1_电压格式不正确，请重新拍照。", (object)null);
            }
            #region 测试数值
            if (SegmentationMethod.Poc1Volt(ocrResult, out double Poc1_Voltage))
            {
                data.Poc1_Voltage = Poc1_Voltage;
            }
            #endregion
            Verify = SegmentationMethod.AOHM(ref ocrResult);
            ocrResult += caseString;
            if (Verify == false)
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-POC1_电阻格式不正确，请重新拍照。", (object)null);
            }
            #region 测试数值
            if (SegmentationMethod.AOHM(ocrResult, out double POCResistance))
            {
                data.POCResistance = POCResistance;
            }
            #endregion


            // Clears the label so the NC voltage step does not reuse a point name from an earlier
            // step.
            Ppoint = string.Empty;
            Verify = SegmentationMethod.NCVolt(ref ocrResult, ref Ppoint);
            ocrResult += caseString;
            if (Verify == false)
            {

                // On failure, the missing marker "*\r\n" is replaced by the point label and a
                // fixed value, and the check is run once more. Only a second failure ends the
                // method.
                if (string.IsNullOrWhiteSpace(Ppoint)) { Ppoint = "NC间的电压"; }
                ocrResult = ocrResult.Replace("*\r\n", $"{Ppoint}107");
                Verify = SegmentationMethod.NCVolt(ref ocrResult);
                ocrResult += caseString;
                if (Verify == false)
                {
                    return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-NC间的电压为OL格式不正确，请重新拍照。", (object)null);
                }
            }
            #region 测试数值
            if (SegmentationMethod.NCVolt(ocrResult, out double NCVoltage))
            {
                data.NCVoltage = NCVoltage;
            }
            #endregion
            Verify = SegmentationMethod.NCOHM(ref ocrResult);
            ocrResult += caseString;
            if (Verify == false)
            {
                // Takes the NG text before the retry rewrites the text, and falls back to a
                // default when there is none. The NGOK call below overwrites it later.
                if (string.IsNullOrWhiteSpace(Ppoint)) { Ppoint = "N-C间的电阻"; }
                NG = SegmentationMethod.OldestNG(ocrResult);
                if (string.IsNullOrWhiteSpace(NG)) { NG = "电阻OL"; }
                ocrResult = ocrResult.Replace("*\r\n", $"{Ppoint}2.07");
                Verify = SegmentationMethod.NCOHM(ref ocrResult);
                ocrResult += caseString;
                if (Verify == false)
                {
                    return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-NC间的电阻为OL格式不正确，请重新拍照。", (object)null);
                }
            }
            #region 测试数值
            if (SegmentationMethod.NCOHM(ocrResult, out double NCResistance))
            {
                data.NCResistance = NCResistance;
            }
            #endregion

            // Clears the label again before the POC2 voltage step.
            Ppoint = string.Empty;
            Verify = SegmentationMethod.Poc2Volt(ref ocrResult, ref Ppoint);
            ocrResult += caseString;
            if (Verify == false)
            {
                if (string.IsNullOrWhiteSpace(Ppoint)) { Ppoint = "POC2的电压"; }
                ocrResult = ocrResult.Replace("*\r\n", $"{Ppoint}74.8");
                Verify = SegmentationMethod.Poc2Volt(ref ocrResult);
                ocrResult += caseString;
                if (Verify == false)
                {
                    return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-POC2_电压格式不正确，请重新拍照。", (object)null);
                }
            }
            #region 测试数值
            if (SegmentationMethod.Poc2Volt(ocrResult, out double Poc2Voltage))
            {
                data.Poc2Voltage = Poc2Voltage;
            }
            #endregion
            // Ppoint is not cleared here, so it still holds what the POC2 voltage step left in it,
            // or that step's fallback label.
            Verify = SegmentationMethod.NOHM(ref ocrResult,ref Ppoint);
            ocrResult += caseString;
            if (Verify == false)
            {
                if (string.IsNullOrWhiteSpace(Ppoint)) { Ppoint = "N-C间的电阻"; }
                NG = SegmentationMethod.OldestNG(ocrResult);
                if (string.IsNullOrWhiteSpace(NG)) { NG = "电阻OL"; }
                ocrResult = ocrResult.Replace("*\r\n", $"{Ppoint}2.07");
                Verify = SegmentationMethod.NOHM(ref ocrResult);
                ocrResult += caseString;
                if (Verify == false)
                {
                    return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-POC1_电阻格式不正确，请重新拍照。", (object)null);
                }
            }
            #region 测试数值
            if (SegmentationMethod.NOHM(ocrResult, out double POC2Resistance))
            {
                data.POC2Resistance = POC2Resistance;
            }
            #endregion

            Verify = SegmentationMethod.NMvolt(ref ocrResult);
            ocrResult += caseString;
            if (Verify == false)
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-N - M间电压，请重新拍照。", (object)null);
            }
            #region 测试数值
            if (SegmentationMethod.NMvolt(ocrResult, out double NMVoltage))
            {
                data.NMVoltage = NMVoltage;
            }
            #endregion
            Verify = SegmentationMethod.NMohm(ref ocrResult);
            ocrResult += caseString;
            if (Verify == false)
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-N - M间 电阻，请重新拍照。", (object)null);
            }
            #region 测试数值
            if (SegmentationMethod.NMohm(ocrResult, out double NMResistance))
            {
                data.NMResistance = NMResistance;
            }
            #endregion

            Verify = SegmentationMethod.MPVolt(ref ocrResult);
            ocrResult += caseString;
            if (Verify == false)
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-M-P间电压，请重新拍照。", (object)null);
            }
            #region 测试数值
            if (SegmentationMethod.MPVolt(ocrResult, out double MPVoltage))
            {
                data.MPVoltage = MPVoltage;
            }
            #endregion
            Verify = SegmentationMethod.MPohm(ref ocrResult);
            ocrResult += caseString;
            if (Verify == false)
            {
                return Tuple.Create(false, "OCR完整度检知NG,缺少隔膜分容测试数据-M - P间电阻，请重新拍照。", (object)null);
            }
            #region 测试数值
            if (SegmentationMethod.MPohm(ocrResult, out double MPResistance))
            {
                data.MPResistance = MPResistance;
            }
            #endregion
            #region 测试数值
            if (SegmentationMethod.AlarmReason(ocrResult, out double AlarmReason))
            {
                data.AlarmReason = AlarmReason;
            }
            #endregion
            #region 开短路测试
            if (SegmentationMethod.Judge(ocrResult, out string ComprehensiveResult))
            {
                data.Judge = ComprehensiveResult;
            }
            #endregion
            // NGOK replaces NG with the text OldestNG finds and passes only when there is no NG
            // text. Any NG set during the retries is therefore lost.
            Verify = NGOK(ref ocrResult,ref NG).Item1;

            #region 开短路测试明细
            if (SegmentationMethod.Wavelationj(ocrResult, out double Wavelation))
            {
                data.Wavelation = Wavelation;
            }
            #endregion
            #region 漏电检测
            if (SegmentationMethod.Leaking(ocrResult, out string LeakingDetection))
            {
                data.LeakingDetection = LeakingDetection;
            }
            #endregion
            #region 超介电检测
            if (SegmentationMethod.Dielectric(ocrResult, out string DielectricDetection))
            {
                data.DielectricDetection = DielectricDetection;
            }
            #endregion
            #region NG总原因
            // Failure reasons are collected only when a total NG reason is found, and DrtReason
            // may rewrite the text as well.
            if (SegmentationMethod.NgReason(ocrResult, out string Ngtotalreasonj))
            {
                data.Ngtotalreasonj = Ngtotalreasonj;
                NCReson = SegmentationMethod.DrtReason(ref ocrResult);
            }
            #endregion
            // The message joins NG and the reasons. For example, NG X with reasons a and b gives
            // "隔膜分容NG:X,不良原因：a,b".
            if (Verify == false)
            {
                if (string.IsNullOrWhiteSpace(NG)) { NG = "不能判断OK/NG"; }
                if (NCReson.Count() > 0) { NG += $",不良原因：{string.Join(',', NCReson)}"; }

                return Tuple.Create(false, $"隔膜分容NG:{NG}", (object)null);
            }
            #region 良品原因
            // The stored code is the expected separator code, or empty when no delimiter matched.
            // It is not the code read from the OCR text.
            data.Separatorcode = CodeString;
            data.equeueCode = equeueCode;
            // The stored result is the processed text, including every appended copy of
            // caseString.
            data.result = ocrResult;
            #endregion
            return Tuple.Create(true, "隔膜分容OK.", (object)data);

            #region NG判断
            // A local function declared after the return. C# allows this because local functions
            // can be placed anywhere in the method body.
            Tuple<bool, string, Object> NGOK(ref string temp, ref string NG)
            {
                NG = SegmentationMethod.OldestNG(temp);
                if (string.IsNullOrWhiteSpace(NG)) { return Tuple.Create(true, string.Empty, (Object)null); } else { return Tuple.Create(false, string.Empty, (Object)null); }
            }
            #endregion
        }
        #endregion

        #region 电池ICT贴胶规则
        /// <summary>
        /// Checks that the two ICT voltage fields pass Poc1Volt in their string form, with the CP
        /// voltage checked before the P voltage. The first failure returns a message built from the
        /// label Poc1Volt sets, or from the fallback label. Success returns a fixed message and no
        /// data.
        /// </summary>
        public Tuple<bool, string, object> ICT_aa_DataPont(ICT_aa_Data data, Separator separator, ref long separator_id, ICT_aa_Data idto)
        {
            bool Verify;
            string sternumber;

            sternumber = string.Empty;
            Verify = SegmentationMethod.Poc1Volt(data.powerCPVoltage1.ToString(), out sternumber);
            if (Verify == false)
            {
                if (string.IsNullOrWhiteSpace(sternumber)) { sternumber = "POC1和POC2间电压"; }
                sternumber = $"{sternumber}集气盘焊接电池数据中电压:{data.powerCPVoltage1}格式句号后有空格，请重传数据。";
                return Tuple.Create(false, sternumber, (object)null);

            }

            sternumber = string.Empty;
            Verify = SegmentationMethod.Poc1Volt(data.powerPVoltage1.ToString(), out sternumber);
            if (Verify == false)
            {
                if (string.IsNullOrWhiteSpace(sternumber)) { sternumber = "POC2和PVoltage间电压"; }
                sternumber = $"{sternumber}集气盘焊接电池数据中电压:{data.powerPVoltage1}格式句号后有空格，请重传数据。";
                return Tuple.Create(false, sternumber, (object)null);
            }
            sternumber = string.Empty;
            return Tuple.Create(true, "集气盘焊接电池OK.", (object)null);
        }
        #endregion
        #region 集气盘ICT贴胶规则
        /// <summary>
        /// Runs the seven-step rule lookup, then checks the battery voltages against the chosen
        /// rule. A lookup message means failure. Null positions with no message give (true, ...).
        /// When positions exist, out-of-range voltages give (false, reason). In-range voltages also
        /// give false, but with a placement instruction and the position list.
        /// </summary>
        public Tuple<bool, string, object> FromBatteryFormation(int AvgRestart, ICT_aa_Data data, Separator separator, ref long separator_id, ICT_aa_Data idto)
        {
            List<string> NCReson = new List<string>();
            // Starts as an empty rule. GetGearInspectionInfoNew replaces it through ref with the
            // rule it selects, and that rule supplies the voltage bounds below.
            Ruler_SeparatorRuleSetting NYSetting = new Ruler_SeparatorRuleSetting();
            (object separatorInfo, string Message) = GetGearInspectionInfoNew(data, separator, idto, ref separator_id, ref NCReson, ref NYSetting);
            if (!string.IsNullOrWhiteSpace(Message))
            {
                return Tuple.Create(false, Message, (object)null);
            }
            if (separatorInfo is not null)
            {
                List<Position> listData = separatorInfo as List<Position>;
                double LCVolt = 0;//主电量
                double RBVolt = 0;//备电量
                double LCVolt1 = 0;//设备读取珍电量
                double RBVolt1 = 0;//设备读取备电量
              
                // The first returned position. It is used in the failure message.
                string Batterycode = listData.FirstOrDefault().position;//地一个位置8位码   
                #region 电池电量判断区域
                //待判定电池
                if (AvgRestart == 1)
                {
                   // AvgRestart 1 and 3 use the power-side readings and 2 uses the Rb readings;
                   // any other value leaves all four differences at zero. Differences up to 0.05
                   // on the first two, or up to 0.1 on the last two, count as zero. For example,
                   // 3.30 minus 3.27 gives 0.03, which becomes 0, while 3.40 minus 3.27 keeps
                   // 0.13.
                   if (data.powerCPVoltage1-data.powerCVoltage1 <= 0.05)
                    {
                        LCVolt = 0.000;
                    }
                    else
                    {
                        LCVolt = data.powerCPVoltage1 - data.powerCVoltage1;
                    }
                    if (data.powerCVoltage1 - data.powerCVoltage2 <= 0.05)
                    {
                        LCVolt1 = 0.000;
                    }
                    else
                    {
                        LCVolt1 = data.powerCVoltage1 - data.powerCVoltage2;
                    }
                    if (data.powerCVoltage2 - data.powerCPVoltage2 <= 0.1)
                    {
                        RBVolt = 0.000;
                    }
                    else
                    {
                        RBVolt = data.powerCVoltage2 - data.powerCPVoltage2;
                    }
                    if (data.powerCPVoltage2 - data.powerPVoltage2 <= 0.1)
                    {
                        RBVolt1 = 0.000;
                    }
                    else
                    {
                        RBVolt1 = data.powerCPVoltage2 - data.powerPVoltage2;
                    }
                }
                //将判定电池
                if (AvgRestart == 2)
                {
                    if (data.RbCPVoltage1 - data.RbCVoltage1 <= 0.05)
                    {
                        LCVolt = 0.000;
                    }
                    else
                    {
                        LCVolt = data.RbCPVoltage1 - data.RbCVoltage1;
                    }
                    if (data.RbCVoltage1 - data.RbCVoltage2 <= 0.05)
                    {
                        LCVolt1 = 0.000;
                    }
                    else
                    {
                        LCVolt1 = data.RbCVoltage1 - data.RbCVoltage2;
                    }
                    if (data.RbCVoltage2 - data.RbCPVoltage2 <= 0.1)
                    {
                        RBVolt = 0.000;
                    }
                    else
                    {
                        RBVolt = data.RbCVoltage2 - data.RbCPVoltage2;
                    }
                    if (data.RbCPVoltage2 - data.RbPVoltage2 <= 0.1)
                    {
                        RBVolt1 = 0.000;
                    }
                    else
                    {
                        RBVolt1 = data.RbCPVoltage2 - data.RbPVoltage2;
                    }
                }
                //返修判定电池
                if (AvgRestart == 3)
                {
                    if (data.powerCPVoltage1 - data.powerCVoltage1 <= 0.05)
                    {
                        LCVolt = 0.000;
                    }
                    else
                    {
                        LCVolt = data.powerCPVoltage1 - data.powerCVoltage1;
                    }
                    if (data.powerCVoltage1 - data.powerCVoltage2 <= 0.05)
                    {
                        LCVolt1 = 0.000;
                    }
                    else
                    {
                        LCVolt1 = data.powerCVoltage1 - data.powerCVoltage2;
                    }
                    if (data.powerCVoltage2 - data.powerCPVoltage2 <= 0.1)
                    {
                        RBVolt = 0.000;
                    }
                    else
                    {
                        RBVolt = data.powerCVoltage2 - data.powerCPVoltage2;
                    }
                    if (data.powerCPVoltage2 - data.powerPVoltage2 <= 0.1)
                    {
                        RBVolt1 = 0.000;
                    }
                    else
                    {
                        RBVolt1 = data.powerCPVoltage2 - data.powerPVoltage2;
                    }
                }
                #endregion
                bool condition1 = Batterycode == listData.FirstOrDefault().position;
                // Each of the four differences must lie within its rule bounds, with both ends
                // included: a to c, b to b1, d to e and f to f1.
                bool condition2 = LCVolt <= NYSetting.c_VoltLC && LCVolt >= NYSetting.a_VoltLC && LCVolt1 <= NYSetting.b1_VoltLC && LCVolt1 >= NYSetting.b_VoltLC
                    && RBVolt <= NYSetting.e_VoltRB && RBVolt >= NYSetting.d_VoltRB && RBVolt1 <= NYSetting.f1_VoltRB && RBVolt1 >= NYSetting.f_VoltRB;
                if (condition1 == false || condition2 == false)
                {
                    // The reason list is shared by reference with the lookup, so this entry is
                    // added to any reasons the lookup recorded.
                    NCReson.Add("电池电压超规格");
                    Message = $"电池:{Batterycode},隔膜:{separator.serial_number}电量判定不合格:{String.Join(",", NCReson)}";
                    return Tuple.Create(false, Message, (object)null);
                }
                return Tuple.Create(false, "补贴隔膜贴放-集气盘下料口贴放操作", (object)listData);
            }
            return Tuple.Create(true, "电量判断正确，正确扫描电池OK.", (object)null);
        }
        #endregion

        #region 来料档位七步法贴检知
        /// <summary>
        /// Works like GetGearInspectionInfo, but starts from a Separator already loaded. It takes
        /// the position tokens from data.position and returns (positions, message) instead of
        /// setting a message by ref. The ICT check also requires data.id to equal idto.id. Those
        /// two ids come from the parameters, so when they differ, no record can satisfy the query.
        /// </summary>
        public (object, string) GetGearInspectionInfoNew(ICT_aa_Data data, Separator separator, ICT_aa_Data idto, ref long separator_id, ref List<string> ResonList, ref Ruler_SeparatorRuleSetting NYSetting)
        {
           
            dynamic batterydata = null;
            assembly_serial serial = _context.assembly_serial.Where(x => x.serial_number == separator.serial_number).FirstOrDefault();
            if (serial == null)
            {
                return (null, $"未找到隔膜:{separator.serial_number}组装信息");
            }
            // Newest PVM row by id with a non-empty result for the separator's code, as in
            // GetGearInspectionInfo.
            PVM_Data pvm_data = _context.PVM_Data.Where(x => x.result != null && x.code == separator.code && x.result != "").OrderByDescending(x => x.id).FirstOrDefault();
            if (pvm_data == null)
            {
                return (null, $"未找到隔膜:{separator.serial_number}电池信息");
            }
            wks_SerialSecurityCode_Log detectionCheckList = _context.wks_SerialSecurityCode_Log.Where(x => x.serial_number == separator.serial_number).OrderByDescending(x => x.createdt).FirstOrDefault();
            if (detectionCheckList == null) { return (null, $"未找到隔膜:{separator.serial_number}MORE码检知信息"); }
            YD9860_Data yd_data = _context.YD9860_Data.Where(x => x.Separatorcode == separator.serial_number).OrderByDescending(x => x.Uploaddt).FirstOrDefault();
            if (!_context.ICT_aa_Data.Any(a => (a.powerCID2 == pvm_data.code || a.RbCID2 == pvm_data.code) && a.IsPassed == true && data.id == idto.id))
            {
                return (null, $"底槽ICT_aa_Data表没有OK隔膜:{separator.serial_number}的测试数据！");
            }
            TestDataTaskService SchemeBinding = new TestDataTaskService();
            (object SchemeData, string errmessage) = SchemeBinding.GetSchemeDataNew(separator.serial_number, pvm_data.step_no, _context, separator.equeue_code);
            if (!string.IsNullOrWhiteSpace(errmessage))
            {
                return (null, errmessage);
            }
            else if (SchemeData is not null)
            {
                // A list takes its last element as the battery data, and a single object is used
                // as it is.
                List<object> SchemeLists = SchemeData as List<object>;
                if (SchemeLists != null)
                {
                    batterydata = SchemeLists.LastOrDefault();
                }
                else
                {
                    batterydata = SchemeData;
                }
            }
            dynamic tempGrade = null;
            var positionSeperatorList = _context.separator_positions.ToList();//所有隔膜位置配置信息
            object ln_posList = data.position;
            var poscode = ln_posList.ToString().Split(",");
            if (_context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear).Any())
            {
                // A missing distance becomes an empty string, so tempGrade stays null and no exact
                // Temp_Gear rule can match.
                string electrolyte_Dist = AutoSecondInsulationRuleByAssSN(separator.serial_number).ToString();
                if (electrolyte_Dist == "58")
                {
                    tempGrade = "1";
                }
                else if (electrolyte_Dist == "70")
                {
                    tempGrade = "2";
                }
                else if (electrolyte_Dist == "80")
                {
                    tempGrade = "3";
                }
                else if (electrolyte_Dist == "90")
                {
                    tempGrade = "4";
                }
                else if (electrolyte_Dist == "75")
                {
                    tempGrade = "5";
                }

                bool specialTempInfo = false;
                // As in GetGearInspectionInfo, an exact grade match returns early, while a
                // wildcard match only pre-fills NYSetting.
                if (_context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear).AsEnumerable().Where(s => s.Temp_Gear == tempGrade).Any())
                {
                    specialTempInfo = true;
                    NYSetting = _context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear).AsEnumerable().Where(s => s.Temp_Gear == tempGrade).FirstOrDefault();
                }
                else if (_context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear).AsEnumerable().Where(s => s.Temp_Gear == tempGrade || s.Temp_Gear == "其它" || s.Temp_Gear.IsEmpty()).Any())
                {
                    NYSetting = _context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear).AsEnumerable().Where(s => s.Temp_Gear == tempGrade || s.Temp_Gear == "其它" || s.Temp_Gear.IsEmpty()).FirstOrDefault();
                }

                var co = positionSeperatorList.Where(s => s.separator_pos_id == poscode.FirstOrDefault()).FirstOrDefault();
                if (specialTempInfo)
                {
                    var positionList = JsonConvert.DeserializeObject<List<Position>>(NYSetting.filmposition.ToString());
                    separator_id = Convert.ToInt64(positionSeperatorList.Where(s => s == co && positionList.Where(p => p.position == s.return_value).Any()).FirstOrDefault().separator_pos_id);
                    return (positionList, "");
                }
                else
                {
                    if (NYSetting is null)
                    {
                        return (null, $"未找到隔膜分容数据极柱:{tempGrade}对应的贴胶位置规则");
                    }
                }
            }
            if (!_context.Ruler_SeparatorRuleSetting.Where(r => r.type_id == (int)SeparatorType.Temp_Gear || r.type_id == (int)SeparatorType.Position).Any())
            {
                return (null, $"未设置隔膜贴胶-档位类型和位置类型规则！");
            }

            // Same filter as in GetGearInspectionInfo: every Position-rule field must match, be
            // "其它" or be empty, and ny_result must fit both the PVM and YD9860 results. An exact
            // Temp_Gear match also qualifies, and the highest id wins.
            var result = _context.Ruler_SeparatorRuleSetting.AsEnumerable().Where(r =>
            (r.type_id == (int)SeparatorType.Position && (r.Battery_Color == batterydata.attr_valuecode || r.Battery_Color == "其它" || r.Battery_Color.IsEmpty()) &&
        (r.Power_grade == serial.power_grade.ToString() || r.Power_grade == "其它" || r.Power_grade.IsEmpty()) &&
        (r.Current_grade == serial.current_grade || r.Current_grade == "其它" || r.Current_grade.IsEmpty()) &&
        (r.ny_result == pvm_data.result || r.ny_result == "其它" || r.ny_result.IsEmpty()) &&
        (r.MoreCode_Check == detectionCheckList.result || r.MoreCode_Check == "其它" || r.MoreCode_Check.IsEmpty()) &&
        (r.Nameplate_detection == detectionCheckList.nameplate_result || r.Nameplate_detection == "其它" || r.Nameplate_detection.IsEmpty()) &&
        (r.Energy_detection == detectionCheckList.energy_result || r.Energy_detection == "其它" || r.Energy_detection.IsEmpty()) &&
        (r.Color_detection == detectionCheckList.color_result || r.Color_detection == "其它" || r.Color_detection.IsEmpty()) &&
        (r.ny_result == yd_data?.result || r.ny_result == "其它" || r.ny_result.IsEmpty())
                )||
         (r.type_id == (int)SeparatorType.Temp_Gear && r.Temp_Gear == tempGrade)
        ).OrderByDescending(r => r.id).FirstOrDefault();
            if (result is null)
            {
                return (null, $"未找到隔膜分容数据对应的贴胶位置规则");
            }
            NYSetting = result;

            string ln_posFinal;
            if (poscode.Length == 0)
            {
                // "Position6" text is removed only when there are no position tokens, and the film
                // list is then parsed by hand as in GetGearInspectionInfo.
                ln_posFinal = result.filmposition.ToString().Replace("Position6", "").TrimStart('[').TrimEnd(']');
            }
            else
            {
                ln_posFinal = result.filmposition.ToString().TrimStart('[').TrimEnd(']');//去除[]字符
            }
            string[] array = ln_posFinal.Split(",");
            var distinctList = array.Distinct().ToList();
            //去除‘’字符
            for (int i = 0; i < distinctList.Count; i++)
            {
                distinctList[i] = distinctList[i].TrimStart('\"');
                distinctList[i] = distinctList[i].TrimEnd('\"');
            }
            var positionFilmList = new List<Position>();
            distinctList.ForEach(d =>
            {
                Position positionFilm = new Position();
                positionFilm.position = d;
                positionFilmList.Add(positionFilm);
            });


            // An empty list restarts the lookup with the same arguments and ref values.
            if (distinctList.Count == 0)
            {
                batterydata = null;
                return GetGearInspectionInfoNew(data, separator, idto, ref separator_id, ref ResonList, ref NYSetting);
            }

            object ln_posList2 = result.filmposition.ToString();
            var poscode2 = ln_posList2.ToString().Split(",");

            // The last comma token of the raw film text, stripped of brackets, quotes and spaces,
            // selects the slot whose return_value drives separator_id.
            var co2 = positionSeperatorList.Where(s => s.separator_pos_id == poscode2.LastOrDefault().Trim('[', ']', '"', ' ')).FirstOrDefault();
            var positionList2 = JsonConvert.DeserializeObject<List<Position>>(result.filmposition.ToString());
            separator_id = Convert.ToInt64(positionSeperatorList.Where(s => positionList2.Where(s => s.position == co2.return_value).Any()).FirstOrDefault().separator_pos_id);


            // Returns the hand-parsed, de-duplicated positions with an empty message, which
            // FromBatteryFormation treats as success.
            return (positionFilmList, "");
        }
        #endregion
        #region 集气盘下料口ICT贴胶规则
        /// <summary>
        /// Finds separators whose code occurs inside powerCID2 and checks that any of their
        /// BATTERYPOS values occurs inside the given position text. All three outcomes return
        /// false, and only the message differs: no separator found, position mismatch, or the
        /// instruction to move the NG separator. separator_id is not changed.
        /// </summary>
        public Tuple<bool, string, object> ICT_aaByFromBattery(ICT_aa_Data Batterydata, Position  position, ref long separator_id)
        {
            string Message;
            var SeparatorInfoList = _context.separator.Where(x => Batterydata.powerCID2.Contains(x.code)).OrderBy(x => x.test_dt).ToList();
            if (SeparatorInfoList.Count() == 0)
            {
                Message = $"未找到底槽:{Batterydata.powerCID2}隔膜分容信息";
                return Tuple.Create(false, Message,(object)null);
            }
            // Substring match: a BATTERYPOS of "P1" is found in position text "P10" as well as in
            // "P1".
            bool condition = SeparatorInfoList.Where(x => position.position.Contains(x.BATTERYPOS)).Any();
            if (!condition)
            {
                Message = $"底槽:{Batterydata.powerCID2}隔膜位置不匹配";
                return Tuple.Create(false, Message,(object)null);
            }        
            return Tuple.Create(false, "集气盘下料口夹取NG隔膜-集气盘下料口移载NG盘操作", (object)null);
        }
        #endregion
    }
}

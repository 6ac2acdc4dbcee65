/*
 * Records EL and visual-inspection results for a batch of panels. Each request is checked against
 * the panel's assembly status, and its defect type names are turned into defect rows using the
 * configured defect types. Those rows are written with qc_visit rows inside one unit-of-work
 * transaction per panel. The workstation's process code decides how the panel is marked: QEL and
 * MEL write pending mending visits, and HEL sets the panel status to H or, when HelNoHold is on,
 * writes only a Record visit. Other process codes write defect rows alone. The defect type and
 * process lists are loaded once per call and shared by every request, and all rows written for one
 * panel share one generated id.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        /// <summary>
        /// Handles the requests in order and stops at the first one that fails, so later requests
        /// are left unprocessed; a request reported OK or already held moves on to the next one.
        /// Each panel commits its own transaction, so panels handled before that point stay
        /// written even though the response carries only the one message.
        /// </summary>
        public ELTestDataResponse SetBarcodeInfo(List<ELTestDataRequest> model)
        {
            // One response object serves the whole batch: each early exit overwrites Code and Msg,
            // and only a run that reaches the end of the loop sets the combined success message.
            ELTestDataResponse response = new ELTestDataResponse();
            string vid = string.Empty;
            // Gets each barcode plus a trailing comma once its transaction commits, e.g. "A," then
            // "A,B,", which the success message trims to "A,B".
            string realsucess = string.Empty;
            // Loaded once per call and searched by exact name in both defect loops, so every
            // request in the batch sees the same defect configuration.
            var defectList = _configDefectTypeRepository.GetDefectTypeList();
            var processList = _configDefectTypeRepository.GetProcessList();//工序
            // Virtual ids are gathered across the batch for the final message, even for panels
            // whose barcodes never reach realsucess.
            List<string> vids = new List<string>();
            foreach (var requst in model)
            {
                // The validation result is computed here but only checked after the lookup, packed
                // and OK checks, so those checks run even for requests that would fail validation.
                var validator = new ELTestDataRequestValidator();
                FluentValidation.Results.ValidationResult results = validator.Validate(requst);
                string barCode = requst.BarCode; string testTime = requst.DateTime; string machineNo = requst.MachineNo; string result = requst.Result; string descriptions = requst.Description;
                // These semicolon-separated strings are split further down: EL types and positions
                // only when Result is "2", visual ones only when ViResult is "2".
                string ngpostions = requst.NgPosition; string viNgpostions = requst.ViNgPosition; string defectTypes = requst.DefectTypes; string viDefectTypes = requst.ViDefectTypes;//扣留情况，扣留位置
                string elgrade = "";
                // The picture directory maps, per machine, to an EL grade that is only used on the
                // HEL branch under the prinoren profile. A missing mapping throws outside the try
                // block, so it propagates instead of becoming a response.
                if (!requst.Picture.IsEmpty())
                {
                    // The mapping is matched on both the picture directory and the machine, so the
                    // same directory can map to different grades on different machines.
                    var picturesInfo = _configElGradeMappingRepository.QuerySingle(x => x.dir_name == requst.Picture && x.wks_id == requst.MachineNo);
                    if (picturesInfo == null)
                    {
                        throw new Exception($"机台【{requst.MachineNo}】的图片目录【{requst.Picture}】未配置等级对应关系。");
                    }
                    elgrade = picturesInfo.el_grade;
                }
                // The panel must already exist in assembly status; an unknown barcode stops the
                // batch with Code 0 and a not-generated message.
                var Optionassemblyinfo = _iAssemblyStatusRepository.QuerySingle(x => x.serial_nbr == barCode);
                if (Optionassemblyinfo == null)
                {
                    response.Code = 0;
                    response.Msg = "序列号:" + barCode + "不存在，未生码！";
                    return response;
                }
                // The vid is collected before the packed and OK checks, so OK panels and panels
                // recorded without a hold still show up in the final vid list.
                if (Optionassemblyinfo.vid.NotEmpty())
                {
                    vids.Add(Optionassemblyinfo.vid);
                }
                // A panel with a pallet number is already packed, so no defects may be recorded
                // and the batch stops with Code 0.
                if (!string.IsNullOrEmpty(Optionassemblyinfo.pallet_nbr))
                {
                    response.Code = 0;
                    if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                    {
                        response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "序列号:" + barCode + "已包装，无法录入不良！";
                    }
                    else
                    {
                        response.Msg = "序列号:" + barCode + "已包装，无法录入不良！";
                    }
                    return response;
                }
                // Both OK checks run before validation, so an OK panel is never validated. An OK
                // panel moves on to the next request, and the last one returns its OK message.
                if (result == "1" && requst.ViResult == "1")
                {
                    response.Code = 0;
                    if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                    {
                        response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "组件:" + barCode + "为OK数据!";
                    }
                    else
                    {
                        response.Msg = "组件:" + barCode + "为OK数据!";
                    }
                    if (requst != model.Last()) continue;
                    return response;
                }
                //如果result==1并且viresult为空，视为EL为OK数据
                if (result == "1" && string.IsNullOrEmpty(requst.ViResult))
                {
                    response.Code = 0;
                    if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                    {
                        response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "组件:" + barCode + "为OK数据!";
                    }
                    else
                    {
                        response.Msg = "组件:" + barCode + "为OK数据!";
                    }
                    if (requst != model.Last()) continue;
                    return response;
                }



                // Only the first validation error is reported, prefixed with the virtual id when
                // the panel has one.
                if (!results.IsValid)
                {
                    response.Code = 1;
                    if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                    {
                        response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + results.Errors[0].ErrorMessage;
                    }
                    else
                    {
                        response.Msg = results.Errors[0].ErrorMessage;
                    }
                    return response;
                }
                string[] descriptioNS = descriptions.Split(';');
                string[] postions = new string[0];
                string[] postions2 = new string[0];//外观
                string[] defectTypeNames = new string[0];
                // Types and positions are paired by index: DefectTypes "a;b" with NgPosition
                // "1,2;5" gives type a at cells 1 and 2, and type b at cell 5.
                if (result == "2")
                {
                    defectTypeNames = defectTypes.Split(';');
                    postions = ngpostions.Split(';');
                }
                string[] viDefectTypeNames = new string[0];//外观
                // Visual defects use their own arrays, so an EL result of "1" can still carry
                // visual defects when ViResult is "2".
                if (requst.ViResult == "2")
                {
                    viDefectTypeNames = viDefectTypes.Split(';');
                    postions2 = viNgpostions.Split(';');
                }
                string[] viDescripTioNS = requst.ViDescription?.Split(';');
                string[] viPosTions = requst.ViNgPosition?.Split(';');
                List<NgInfo> EachDefectPos = new List<NgInfo>();
                //根据机台edc启动时机获取config_workStation中的机台对应的工序，
                config_workstation workstation = _configWorkStationRepository.GetWorkStationUnique(machineNo).FirstOrDefault();
                if (workstation == null || workstation.process_code == null)
                {
                    response.Code = 1;
                    if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                    {
                        response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "机台号:" + machineNo + "未在mes中配置!";
                    }
                    else
                    {
                        response.Msg = "机台号:" + machineNo + "未在mes中配置!";
                    }
                    return response;
                }

                // A second assembly-status read supplies the work order for the visit rows; it
                // stays null if no row is returned.
                string workOrder = _iAssemblyStatusRepository.GetAssemblyStatusBySerialNal(barCode).FirstOrDefault()?.workorder;
                // One GUID links this panel's visit rows and defect rows written in the same pass.
                string uniqueId = Guid.NewGuid().ToString();

                string hold = "",  //组件扣留状态
                visit_type = "",//组件扣留
                       process = "",
                       process_desc = "";
                // QEL and MEL share the PENDING visit and the MENDING process and differ only in
                // the process description stored on defect rows.
                if (workstation.process_code == "QEL")
                {
                    hold = "G";//组【件扣留状态
                    visit_type = "PENDING";//组件扣留
                    process = "MENDING";
                    process_desc = "QEL";

                }
                else if (workstation.process_code == "MEL")
                {
                    hold = "G";//组件扣留状态
                    visit_type = "PENDING";//组件扣留
                    process = "MENDING";
                    process_desc = "中EL";
                }
                else
                {
                    // Any other code, HEL included, gets visit type H and keeps its own process
                    // code; the description comes from the process list and is null when the code
                    // is not listed.
                    hold = "G";
                    visit_type = "H";
                    process = workstation.process_code;
                    process_desc = processList.Find(x => x.process_code == workstation.process_code)?.descriptions;
                }
                List<qc_visit> holdlist = new List<qc_visit>();

                // The single hold entry is reused by the later branches, which may change its
                // visit_type to "Record" before inserting it.
                holdlist.Add(new qc_visit()
                {
                    serial_nbr = barCode,
                    schedule_nbr = workOrder,
                    serial_status = hold,//组件状态
                    create_date = DateTime.Now, //创建时间 
                    Operator = "admin",//操作人
                    visit_type = visit_type,//组件扣留
                    wks_id = machineNo,
                    UniqueId = uniqueId

                });

                // The RL degrade visit is written only for grades A1, B or C on the prinoren HEL
                // branch.
                List<qc_visit> degradelist = new List<qc_visit>();

                degradelist.Add(new qc_visit()
                {
                    serial_nbr = barCode,
                    schedule_nbr = workOrder,
                    serial_status = hold,//组件状态
                    create_date = DateTime.Now, //创建时间 
                    Operator = "admin",//操作人
                    visit_type = "RL",////降级扣留 RL
                    el_grade = elgrade,
                    wks_id = machineNo,
                    UniqueId = uniqueId

                });
                // Holds one row per defect type id; repeated types are merged into that row rather
                // than added again.
                List<defects> DefectsLists = new List<defects>();
                // Any result other than "1" enters the loop, but only "2" fills defectTypeNames,
                // so other values add no rows here.
                if (result != "1")//result不为1，defecttype点位不为空
                {
                    for (int i = 0; i < defectTypeNames.Length; i++)
                    {
                        // Names must match defect_type_name exactly; a name with no match stops
                        // the batch below.
                        var config_defect_type_id = defectList.Find(x => x.defect_type_name == defectTypeNames[i])?.defect_type_id;//缺陷类型
                        if (config_defect_type_id != null)
                        {
                            // A type seen earlier in this request has this entry's positions
                            // appended to its row instead of creating a second row.
                            var defectAdd = DefectsLists.Find(x => x.defect_type_id == config_defect_type_id);
                            if (defectAdd != null)
                            {
                                defectAdd.defect_position = defectAdd.defect_position + "," + postions[i];
                                // The cell count is recomputed from the merged string: "3,5" plus
                                // "7" becomes "3,5,7", giving a quantity of 3.
                                int count = defectAdd.defect_position.Split(',').Count();
                                defectAdd.defect_cell_qty = count;
                            }
                            else
                            {
                                // A new row counts the comma-separated cells in its own position
                                // entry, e.g. "3,5" gives 2.
                                int defectcount = postions[i].Split(',').Count();
                                DefectsLists.Add(new defects()
                                {

                                    serial_nbr = requst.BarCode,
                                    wks_id = machineNo,
                                    create_date = DateTime.Now,
                                    defect_type_id = config_defect_type_id.Value,
                                    defect_position = postions[i],
                                    process_code = process,
                                    process_code_desc = process_desc,
                                    defect_cell_qty = defectcount,
                                    UniqueId = uniqueId
                                });
                            }

                        }
                        else
                        {
                            // An unknown EL defect name returns Code 1 before any transaction
                            // starts for this panel, and the remaining requests are not processed.
                            response.Code = 1;
                            if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                            {
                                response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "在 MES表里未获取到" + defectTypeNames[i] + "描述的不良";
                            }
                            else
                            {
                                response.Msg = "在 MES表里未获取到" + defectTypeNames[i] + "描述的不良";
                            }
                            return response;
                        }
                    }
                }
                // Visual defects are merged into the same list, so an EL and a visual defect of
                // the same type id end up in one row with their positions joined.
                if (requst.ViResult == "2")//外观不良2
                {
                    for (int i = 0; i < viDefectTypeNames.Length; i++)
                    {
                        var vi_defect_type_id = defectList.Find(x => x.defect_type_name == viDefectTypeNames[i])?.defect_type_id;//缺陷类型
                                                                                                                         //外观不良的不良未维护在数据库
                        if (vi_defect_type_id != null)
                        {
                            // The search also finds rows created by the EL loop, which is how EL
                            // and visual positions get combined.
                            var defectAdd = DefectsLists.Find(x => x.defect_type_id == vi_defect_type_id);
                            if (defectAdd != null)
                            {
                                defectAdd.defect_position = defectAdd.defect_position + "," + postions2[i];
                                int count = defectAdd.defect_position.Split(',').Count();
                                defectAdd.defect_cell_qty = count;
                            }
                            else
                            {
                                // Counting works as in the EL loop, but positions come from
                                // ViNgPosition paired by index with ViDefectTypes.
                                int defectcount = postions2[i].Split(',').Count();
                                DefectsLists.Add(new defects()
                                {

                                    serial_nbr = requst.BarCode,
                                    wks_id = machineNo,
                                    create_date = DateTime.Now,
                                    defect_type_id = vi_defect_type_id.Value,
                                    defect_position = postions2[i],
                                    process_code = process,
                                    process_code_desc = process_desc,
                                    defect_cell_qty = defectcount,
                                    UniqueId = uniqueId
                                });
                            }
                        }
                        else
                        {
                            // An unknown visual defect name stops the batch in the same way, with
                            // a message naming it as a visual defect.
                            response.Code = 1;
                            if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                            {
                                response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "在 MES表里未获取到" + viDefectTypeNames[i] + "描述的外观不良";
                            }
                            else
                            {
                                response.Msg = "在 MES表里未获取到" + viDefectTypeNames[i] + "描述的外观不良";
                            }
                            return response;
                        }
                    }

                }
                try
                {
                    // holdlist always has its one entry here, so this returns when no defect rows
                    // were built, for example Result "1" with a ViResult other than "1", empty or
                    // "2".
                    if (holdlist.Count == 0 || DefectsLists.Count == 0)
                    {
                        response.Code = 1;
                        if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                        {

                            response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "MES未获取到对应需保存的表数据";
                        }
                        else
                        {
                            response.Msg = "MES未获取到对应需保存的表数据";
                        }
                        return response;
                    }
                    // From here every exit either rolls back or commits, except the non-G branch,
                    // which rolls back and then writes again without a new BeginTran.
                    _unitOfWork.BeginTran();
                    // Only QEL and MEL write their PENDING visit at this point; HEL visits are
                    // written in the branches below, and other process codes write no visit.
                    if (workstation.process_code == "QEL" || workstation.process_code == "MEL")//QEL MEL均写入qc_visit
                    {
                        _qcVisitRepository.InQCHVisist(holdlist);
                    }
                    //defect_type_id不存在需报错
                    _iDefectRepository.AddDefects(DefectsLists);

                    // With HelNoHold off, an HEL panel is held or downgraded; with it on, the
                    // later block writes a Record visit instead.
                    if (!Config.HelNoHold)
                    {
                        if (workstation != null && workstation.process_code == "HEL")
                        {
                            // The panel is read again inside the transaction, so the status check
                            // below sees its current state.
                            var panel = _iAssemblyStatusRepository.QuerySingle(x => x.serial_nbr == barCode);//组件
                            if (panel == null)
                            {
                                _unitOfWork.RollBackTran();
                                _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "不存在，无法进行扣留");
                                response.Code = 1;
                                if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                                {
                                    response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "组件序列号:" + barCode + "不存在，无法进行扣留";
                                }
                                else
                                {
                                    response.Msg = "组件序列号:" + barCode + "不存在，无法进行扣留";
                                }
                                return response;
                            }
                            // A panel whose status is no longer G is not held a second time. The
                            // transaction is rolled back, then a "Record" visit and the defects
                            // are written again with no new BeginTran. The next request follows;
                            // the last one returns Code 0, and the message lists only earlier
                            // barcodes because this one is not yet in realsucess.
                            if (panel.serial_status != "G")
                            {
                                _unitOfWork.RollBackTran();
                                holdlist[0].visit_type = "Record";
                                _qcVisitRepository.InQCHVisist(holdlist);
                                _iDefectRepository.AddDefects(DefectsLists);
                                _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "当前状态不为GOOD，无法二次扣留！不良已录入");
                                response.Code = 0;
                                if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                                {
                                    response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "组件" + realsucess.TrimEnd(',') + "过站成功,状态为WAITING";
                                }
                                else
                                {
                                    response.Msg = "组件" + realsucess.TrimEnd(',') + "过站成功,状态为WAITING";
                                }
                                if (requst != model.Last()) continue;
                                return response;
                            }


                            //判断当前状态，如当前状态已经为扣留了，那就保存见defetct保存，如果为good进行扣留
                            //降级
                            if (Config.Profile == "prinoren")
                            {
                                //降级
                                if (elgrade == "HA1" || elgrade == "HB" || elgrade == "HC")
                                {
                                    // Grades HA1, HB and HC hold the panel outright: its status
                                    // becomes H and the H visit is written.
                                    panel.serial_status = "H";
                                    var held = _iAssemblyStatusRepository.UpdateSingle(panel);
                                    // The visit is inserted before the update result is checked;
                                    // on failure the rollback below undoes it together with the
                                    // defects.
                                    _qcVisitRepository.InQCHVisist(holdlist);
                                    if (held)
                                    {
                                        _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "扣留成功");
                                    }
                                    else
                                    {
                                        _unitOfWork.RollBackTran();
                                        _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "扣留失败");
                                        response.Code = 1;
                                        if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                                        {
                                            response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "组件序列号:" + barCode + "扣留失败";
                                        }
                                        else
                                        {
                                            response.Msg = "组件序列号:" + barCode + "扣留失败";
                                        }
                                        return response;
                                    }
                                }
                                //降级
                                else if (elgrade == "A1" || elgrade == "B" || elgrade == "C")
                                {
                                    // Grades A1, B and C keep the panel status unchanged but need
                                    // both the hold visit and the RL visit to insert at least one
                                    // row. Any other grade, including empty when no picture was
                                    // sent, writes only the defects.
                                    int holdRows = _qcVisitRepository.InQCHVisist(holdlist);
                                    int degradeRows = _qcVisitRepository.InQCHVisist(degradelist);
                                    if (holdRows > 0 && degradeRows > 0)
                                    {
                                        _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "降级成功");
                                    }
                                    else
                                    {
                                        // If either insert affected no rows, the whole panel's
                                        // work, defects included, is rolled back and the batch
                                        // stops.
                                        _unitOfWork.RollBackTran();
                                        _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "降级失败");
                                        response.Code = 1;
                                        if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                                        {
                                            response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "组件序列号:" + barCode + "降级失败";
                                        }
                                        else
                                        {
                                            response.Msg = "组件序列号:" + barCode + "降级失败";
                                        }
                                        return response;
                                    }
                                }
                            }
                            else
                            {
                                ////扣除
                                panel.serial_status = "H";
                                // Outside the prinoren profile every HEL panel in G status is
                                // held, whatever its grade.
                                var Res = _iAssemblyStatusRepository.UpdateSingle(panel);
                                _qcVisitRepository.InQCHVisist(holdlist);
                                if (Res)
                                {

                                    _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "扣留成功");
                                }
                                else
                                {
                                    // A failed status update undoes the defects and the visit, and
                                    // stops the batch with Code 1.
                                    _unitOfWork.RollBackTran();
                                    _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "扣留失败");
                                    response.Code = 1;
                                    if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                                    {
                                        response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "组件序列号:" + barCode + "扣留失败";
                                    }
                                    else
                                    {
                                        response.Msg = "组件序列号:" + barCode + "扣留失败";
                                    }
                                    return response;
                                }
                            }

                        }
                    }

                    // With HelNoHold on, an HEL panel only gets a Record visit next to its
                    // defects, and its status is left unchanged.
                    if (Config.HelNoHold && workstation != null && workstation.process_code == "HEL")//高eL不扣留
                    {
                        holdlist[0].visit_type = "Record";
                        _qcVisitRepository.InQCHVisist(holdlist);

                    }

                    // Each panel commits on its own, so a later failure in the batch does not undo
                    // panels committed before it.
                    _unitOfWork.CommitTran();
                }
                catch (Exception ex)
                {

                    // Any exception inside the transaction is logged, rolled back and returned,
                    // and the message carries the full exception text.
                    _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                    _unitOfWork.RollBackTran();
                    response.Code = 1;
                    if (Optionassemblyinfo.vid.NotEmpty() && Optionassemblyinfo.vid.NotNull())
                    {
                        response.Msg = "虚拟ID:" + Optionassemblyinfo.vid + "返回错误:" + ex?.ToString();
                    }
                    else
                    {
                        response.Msg = "返回错误:" + ex?.ToString();
                    }
                    return response;
                }
                // Only panels that reached the commit are listed here; OK panels and panels
                // recorded without a hold skip this line through continue.
                realsucess = realsucess + requst.BarCode + ",";
            }
            // An empty request list skips the loop and still returns Code 0, with a success
            // message that names no barcodes.
            string str = "组件" + realsucess.TrimEnd(',') + "过站成功,状态为WAITING";
            response.Code = 0;
            // All collected virtual ids are placed in front of the message, comma-separated, even
            // when some of those panels are not in the barcode list.
            if (vids.Count() > 0)
            {
                response.Msg = "虚拟ID:" + string.Join(",", vids) + str;
            }
            else
            {
                response.Msg = str;
            }
            return response;

        }
    }
}

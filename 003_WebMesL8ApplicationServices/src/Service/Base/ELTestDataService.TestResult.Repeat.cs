/*
 * Judges EL and visual (VI) test results for a batch of cell-string barcodes and records defects
 * and quality visits for the failing ones. Each request is checked against the assembly-status
 * table, the workstation table and the defect-type table. For each failing item, defect rows and
 * qc_visit rows are built that share one generated UniqueId, then written inside a unit-of-work
 * transaction. At an HEL station, unless Config.HelNoHold is set, the assembly's serial_status may
 * also be changed to hold. Processing stops at the first item that fails a check, and that item's
 * message is returned; otherwise a summary of the saved barcodes is returned.
 */
using AutoMapper;
using FluentValidation.Results;
using Infrastructure.Utility.Uitl;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.Entity.Base;
using WebMes_L8.Domain.QueryParam;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Base
{
    /// <summary>
    /// Only the repositories below and the unit of work are used; the single method reads them and
    /// returns all outcomes through one ELTestDataResponse.
    /// </summary>
    public class ELTestDataService : IELTestDataService
    {
        /// <summary>
        /// Resolves a machine number to a workstation; its process_code (QEL, MEL, HEL or other)
        /// selects the visit type, the process code written on defects, and whether hold logic
        /// runs.
        /// </summary>
        private readonly IConfigWorkStationRepository _configWorkStationRepository;

        /// <summary>
        /// Supplies both the defect-type list, matched by exact message text, and the process list
        /// used for process descriptions.
        /// </summary>
        private readonly IConfigDefectTypeRepository _configDefectTypeRepository;

        /// <summary>
        /// Wraps the save phase; BeginTran, CommitTran and RollBackTran are called explicitly per
        /// item, so each item has its own transaction.
        /// </summary>
        private readonly IUnitOfWork _unitOfWork;

        private ILogger<ELTestDataService> _logger;

        /// <summary>
        /// Used to find the assembly by serial number (pallet, vid, status), to get its work order,
        /// and to set serial_status to "H" when a module is held.
        /// </summary>
        private readonly IAssemblyStatusRepository _iAssemblyStatusRepository;

        /// <summary>
        /// InQCHVisist inserts qc_visit rows; its returned count is checked only in the
        /// grade-downgrade branch.
        /// </summary>
        private readonly IQcVisitRepository _qcVisitRepository;

        private readonly IDefectRepository _iDefectRepository;
        /// <summary>
        /// Maps a picture directory plus machine number to an EL grade; the grade decides between
        /// hold and downgrade under the prinoren profile.
        /// </summary>
        private readonly IConfigElGradeMappingRepository _configElGradeMappingRepository;


        /// <summary>
        /// 电池串EL不良判定
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ELTestDataResponse SetBarcodeInfo(List<ELTestDataRequest> model)
        {
            // One response object is reused for the whole batch, so whichever return fires carries
            // the Code and Msg set for the item that ended the loop.
            ELTestDataResponse elResponse = new ELTestDataResponse();

            string operatorName = string.Empty; //操作人(EL失效)

            // Collects barcodes of items whose save committed, each followed by a comma, for
            // example "A,B,", and is trimmed when the final message is built.
            string allResult = string.Empty;

            // Both lookup lists are loaded once per call, before the loop, rather than once per
            // item.
            List<config_defect_type> defectTypeList = _configDefectTypeRepository.GetDefectTypeList();

            List<df_processes> processList = _configDefectTypeRepository.GetProcessList();

            // Holds the virtual IDs of every assembly found, including OK items, and is used only
            // in the final summary message.
            List<string> vitualIdList = new List<string>();

            foreach (ELTestDataRequest item in model)
            {
                // Validation runs for every item, but its result is checked only after the two OK
                // branches, so an item reported as OK is accepted even if it would fail
                // validation.
                ELTestDataRequestValidator validator = new ELTestDataRequestValidator();
                ValidationResult results = validator.Validate(item);

                string barCode = item.BarCode; //条码(必填)
                string dateTime = item.DateTime; //EL检测时间(必填)
                string machineNo = item.MachineNo; //EL检测机台号(必填)
                string result = item.Result; //EL检测结果(必填)
                string description = item.Description; //EL检测不良描述
                string ngPosition = item.NgPosition; //EL不良位置
                string viNgPosition = item.ViNgPosition; //EL不良位置
                string defectTypes = item.DefectTypes; //EL检测不良类型
                string viDefectTypes = item.ViDefectTypes; //EL检测不良类型
                string elgrade = "";
                // The grade lookup happens before any other check. If a picture is given but no
                // mapping exists for that directory and machine, the exception is raised outside
                // the try block below, so it leaves the method and the remaining items are not
                // processed. With no picture, elgrade stays "" and matches neither grade group
                // later.
                if (item.Picture.NotEmpty())
                {
                    var elgrademapping = _configElGradeMappingRepository.QuerySingle(x => x.dir_name == item.Picture && x.wks_id == item.MachineNo);
                    if (elgrademapping == null)
                    {
                        throw new Exception("机台【" + item.MachineNo + "】的图片目录【" + item.Picture + "】未配置等级对应关系。");
                    }
                    elgrade = elgrademapping.el_grade;
                }


                //根据序列号 获取备注 获取电池信息
                assembly_status assemblyData = _iAssemblyStatusRepository.QuerySingle(x => x.serial_nbr == barCode);
                // An unknown serial stops the whole batch and returns Code 0, not 1, with a
                // not-generated message; items after it are not processed.
                if (assemblyData == null)
                {
                    elResponse.Code = 0;
                    elResponse.Msg = "序列号:" + barCode + "不存在，未生码！";
                    return elResponse;
                }
                else
                {
                    // The vid is recorded before the packed and OK checks, so the summary can list
                    // vids of items that saved nothing.
                    if (assemblyData.vid.NotEmpty())
                    {
                        vitualIdList.Add(assemblyData.vid);
                    }

                    // A module already assigned to a pallet is treated as packed; the batch stops
                    // with Code 0 and no defects are recorded.
                    if (!string.IsNullOrEmpty(assemblyData.pallet_nbr))
                    {
                        elResponse.Code = 0;

                        // NotEmpty and NotNull are both checked on vid before prefixing it; this
                        // same prefix pattern repeats for every message below.
                        if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                        {
                            elResponse.Msg = "虚拟ID:" + assemblyData.vid + "序列号:" + barCode + "已包装，无法录入不良！";
                        }
                        else
                        {
                            elResponse.Msg = "序列号:" + barCode + "已包装，无法录入不良！";
                        }

                        return elResponse;
                    }

                    //判断：自动OK的数据为"G",结果再过一次序列号查询表更新好
                    if (result == "1" && item.ViResult == "1") //GOOD
                    {
                        elResponse.Code = 0;
                        if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                        {
                            elResponse.Msg = "虚拟ID:" + assemblyData.vid + "组件:" + barCode + "为OK数据!";
                        }
                        else
                        {
                            elResponse.Msg = "组件:" + barCode + "为OK数据!";
                        }

                        if (item != model.Last()) continue;
                        return elResponse;
                    }

                    //*1:GOOD(默认)2:不良(EL)3：不良(VI)4：不良(BOTH)
                    else if (result == "1" && string.IsNullOrEmpty(item.ViResult))
                    {
                        elResponse.Code = 0;
                        if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                        {
                            elResponse.Msg = "虚拟ID:" + assemblyData.vid + "组件:" + barCode + "为OK数据!";
                        }
                        else
                        {
                            elResponse.Msg = "组件:" + barCode + "为OK数据!";
                        }

                        if (item != model.Last()) continue;
                        return elResponse;
                    }

                    else if (results.IsValid == false)
                    {
                        // Only the first validation error is reported, and the batch stops with
                        // Code 1.
                        elResponse.Code = 1;
                        if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                        {
                            elResponse.Msg = "虚拟ID:" + assemblyData.vid + results.Errors[0].ErrorMessage;
                        }
                        else
                        {
                            elResponse.Msg = results.Errors[0].ErrorMessage;
                        }

                        return elResponse;
                    }

                    else
                    {
                        string[] description1 = description.Split(';');

                        string[] ngPosition2 = new string[] { };

                        string[] checkType1 = new string[] { };

                        string[] checkType2 = new string[] { };

                        string[] checkType3 = new string[] { };


                        // EL defect types and positions are split on ';' and paired by index, so
                        // position i belongs to type i. The position list therefore needs at least
                        // as many entries as the type list. If the result is neither "1" nor "2",
                        // both arrays stay empty.
                        if (result == "2")
                        {
                            checkType1 = defectTypes.Split(';');
                            ngPosition2 = ngPosition.Split(';');
                        }

                        // VI defects follow the same index pairing, with checkType2 holding types
                        // and checkType3 holding positions, and are built only when ViResult is
                        // "2".
                        if (item.ViResult == "2")
                        {
                            checkType2 = viDefectTypes.Split(';');
                            checkType3 = viNgPosition.Split(';');
                        }

                        string[] viDescription = item.ViDescription?.Split(';');

                        string[] viNgPositionList = item.ViNgPosition?.Split(';');

                        #region 获取机台表信息

                        List<NgInfo> NgList = new List<NgInfo>();

                        // The first workstation matching the machine number is used; a missing
                        // workstation or a null process_code stops the batch with Code 1.
                        config_workstation workstation = _configWorkStationRepository.GetWorkStationUnique(machineNo).FirstOrDefault();

                        if (workstation == null || workstation.process_code == null)
                        {
                            elResponse.Code = 1;

                            if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                            {
                                elResponse.Msg = "虚拟ID:" + assemblyData.vid + "机台号:" + machineNo + "未在mes中配置!";
                            }
                            else
                            {
                                elResponse.Msg = "机台号:" + machineNo + "未在mes中配置!";
                            }


                            return elResponse;
                        }

                        #endregion

                        #region 获取组件信息(根据组件ID查询工单)

                        // The work order is taken from the first assembly-status match and may be
                        // null; it is stored as schedule_nbr on the visit rows.
                        var schedule_nbr = _iAssemblyStatusRepository.GetAssemblyStatusBySerialNal(barCode).FirstOrDefault()?.workorder;

                        #endregion

                        #region 构造保存对象

                        // This one id is written to the visit rows and to every defect row of this
                        // item, linking them together.
                        var uniqueId = Guid.NewGuid().ToString();
                        
                        string SerialStatus = "";

                        string visitType = "";

                        string process_code = "";

                        string process_code_desc = "";

                        // QEL and MEL stations both map to process code MENDING with a PENDING
                        // visit and differ only in the description text. SerialStatus is "G" on
                        // every branch.
                        if (workstation.process_code == "QEL")
                        {
                            SerialStatus = "G";
                            visitType = "PENDING";
                            process_code = "MENDING";
                            process_code_desc = "QEL";
                        }
                        else if (workstation.process_code == "MEL")
                        {
                            SerialStatus = "G";
                            visitType = "PENDING";
                            process_code = "MENDING";
                            process_code_desc = "中EL";
                        }
                        else
                        {
                            // Any other station, HEL included, keeps its own process code with
                            // visit type "H". The description comes from the process list and is
                            // null if that code is not listed there.
                            SerialStatus = "G";
                            visitType = "H";
                            process_code = workstation.process_code;
                            process_code_desc = processList.Find(x => x.process_code == workstation.process_code)?.descriptions;
                        }

                        List<qc_visit> qcvisits = new List<qc_visit>();

                        // The main visit row. qcvisits always holds exactly this one entry, so
                        // later code can index qcvisits[0].
                        qcvisits.Add(new qc_visit
                        {
                            serial_nbr = barCode,
                            schedule_nbr = schedule_nbr,
                            serial_status = SerialStatus,
                            create_date = DateTime.Now,
                            Operator = "admin",
                            visit_type = visitType,
                            wks_id = machineNo,
                            UniqueId = uniqueId
                        });

                        List<qc_visit> qcvisit_RL = new List<qc_visit>();
                        // Same data as the main visit but with visit type "RL" and the EL grade.
                        // It is inserted only in the prinoren A1/B/C downgrade branch.
                        qcvisit_RL.Add(new qc_visit
                        {
                            serial_nbr = barCode,
                            schedule_nbr = schedule_nbr,
                            serial_status = SerialStatus,
                            create_date = DateTime.Now,
                            Operator = "admin",
                            visit_type = "RL",
                            el_grade= elgrade,
                            wks_id = machineNo,
                            UniqueId = uniqueId
                        });

                        /**创建Defect数据**/
                        var defectList = new List<defects>();

                        // Each EL defect message is resolved to a defect_type_id. Entries with the
                        // same type are merged into one defects row instead of being added twice.
                        if (result != "1")
                        {
                            for (int i = 0; i < checkType1.Length; i++)
                            {
                                var type = defectTypeList.Find(x => x.message == checkType1[i])?.defect_type_id;

                                if (type.HasValue)
                                {
                                    var data = defectList.Find(x => x.defect_type_id == type);

                                    if (data != null)
                                    {
                                        data.defect_position = data.defect_position + "," + ngPosition2[i];
                                        // The merged cell count is the number of comma-separated
                                        // positions. For example, "3,5" merged with "7" gives
                                        // "3,5,7" and a count of 3. An empty position string still
                                        // counts as 1.
                                        int defect_cell_qty = data.defect_position.Split(',').Count();
                                        data.defect_cell_qty = defect_cell_qty;
                                    }
                                    else
                                    {
                                        int defect_cell_qty = ngPosition2[i].Split(',').Count();
                                        defectList.Add(new defects
                                        {
                                            serial_nbr = item.BarCode,
                                            wks_id = machineNo,
                                            create_date = DateTime.Now,
                                            defect_type_id = type.Value,
                                            defect_position = ngPosition2[i],
                                            process_code = process_code,
                                            process_code_desc = process_code_desc,
                                            defect_cell_qty = defect_cell_qty,
                                            UniqueId = uniqueId

                                        });
                                    }
                                }
                                else
                                {
                                    // An unknown defect message stops the batch before any
                                    // transaction begins, so nothing is written for this item.
                                    // Items committed earlier in the loop stay saved.
                                    elResponse.Code = 1;
                                    if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                                    {
                                        elResponse.Msg = "虚拟ID:" + assemblyData.vid + "在 MES表里未获取到" + checkType1[i] + "描述的不良";
                                    }
                                    else
                                    {
                                        elResponse.Msg = "在 MES表里未获取到" + checkType1[i] + "描述的不良";
                                    }
                                    return elResponse;
                                }

                            }
                        }

                        if (item.ViResult == "2")
                        {
                            // VI defects go into the same defectList, so a VI defect whose type
                            // matches an EL defect has its positions appended to that EL row
                            // rather than getting its own row.
                            for (int i = 0; i < checkType2.Length; i++)
                            {
                                var type = defectTypeList.Find(x => x.message == checkType2[i])?.defect_type_id;

                                if (type.HasValue)
                                {
                                    var data = defectList.Find(x => x.defect_type_id == type);

                                    if (data != null)
                                    {
                                        data.defect_position = data.defect_position + "," + checkType3[i];
                                        int defect_cell_qty = data.defect_position.Split(',').Count();
                                        data.defect_cell_qty = defect_cell_qty;
                                    }
                                    else
                                    {
                                        int defect_cell_qty = checkType3[i].Split(',').Count();
                                        defectList.Add(new defects
                                        {
                                            serial_nbr = item.BarCode,
                                            wks_id = machineNo,
                                            create_date = DateTime.Now,
                                            defect_type_id = type.Value,
                                            defect_position = checkType3[i],
                                            process_code = process_code,
                                            process_code_desc = process_code_desc,
                                            defect_cell_qty = defect_cell_qty,
                                            UniqueId = uniqueId

                                        });
                                    }
                                }
                                else
                                {
                                    // This is the same abort as the EL case, but with a message
                                    // naming an appearance defect.
                                    elResponse.Code = 1;
                                    if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                                    {
                                        elResponse.Msg = "虚拟ID:" + assemblyData.vid + "在 MES表里未获取到" + checkType2[i] + "描述的外观不良";
                                    }
                                    else
                                    {
                                        elResponse.Msg = "在 MES表里未获取到" + checkType2[i] + "描述的外观不良";
                                    }
                                    return elResponse;
                                }
                            }
                        }
                        #endregion

                        #region 保存实体对象

                        try
                        {
                            // Because qcvisits always has one entry, this check fails only when no
                            // defects were built. For example, a result of "3" with ViResult not
                            // "2" ends the batch with Code 1.
                            if (qcvisits.Count == 0 || defectList.Count == 0)
                            {
                                elResponse.Code = 1;
                                if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                                {
                                    elResponse.Msg = "虚拟ID:" + assemblyData.vid + "MES未获取到对应需保存的表数据";
                                }
                                else
                                {
                                    elResponse.Msg = "MES未获取到对应需保存的表数据";
                                }

                                return elResponse;
                            }

                            // Everything from here to CommitTran runs in one transaction per item;
                            // any exception below is rolled back in the catch block.
                            _unitOfWork.BeginTran();

                            // 出站到EL工序
                            if (workstation.process_code == "QEL" || workstation.process_code == "MEL")
                            {
                                _qcVisitRepository.InQCHVisist(qcvisits);
                            }

                            //保存不良数据
                            _iDefectRepository.AddDefects(defectList);

                            // Hold logic runs only when HelNoHold is false and the station is HEL;
                            // other stations go straight to commit after their defects are added.
                            if (Config.HelNoHold == false)
                            {
                                if (workstation is not null && workstation.process_code == "HEL")
                                {
                                    // The status is read again inside the transaction so that the
                                    // hold decision uses the current serial_status rather than the
                                    // value read before the defects were built.
                                    var assemblyStatus = _iAssemblyStatusRepository.QuerySingle(x => x.serial_nbr == barCode);

                                    if (assemblyStatus is null)
                                    {
                                        _unitOfWork.RollBackTran();
                                        _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "不存在，无法进行扣留");
                                        elResponse.Code = 1;
                                        if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                                        {
                                            elResponse.Msg = "虚拟ID:" + assemblyData.vid + "组件序列号:" + barCode + "不存在，无法进行扣留";
                                        }
                                        else
                                        {
                                            elResponse.Msg = "组件序列号:" + barCode + "不存在，无法进行扣留";
                                        }

                                        return elResponse;
                                    }

                                    string PrevSerialStatus = assemblyStatus.serial_status;

                                    // A module that is not "G" is not held again. The transaction
                                    // is rolled back, and then the visit, marked "Record", and the
                                    // defects are written again outside it. The message uses
                                    // allResult, which lists only earlier items, because continue
                                    // skips both CommitTran and the append at the end of the loop.
                                    if (PrevSerialStatus != "G")
                                    {
                                        _unitOfWork.RollBackTran();

                                        //更新最初的初始化的状态 防止出现匹配效率太慢
                                        qcvisits[0].visit_type = "Record";
                                        _qcVisitRepository.InQCHVisist(qcvisits);
                                        //再保存不良数据
                                        _iDefectRepository.AddDefects(defectList);

                                        _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "当前状态不为GOOD，无法二次扣留！不良已录入");
                                        elResponse.Code = 0;
                                        if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                                        {
                                            elResponse.Msg = "虚拟ID:" + assemblyData.vid + "组件" + allResult.TrimEnd(',') + "过站成功,状态为WAITING";
                                        }
                                        else
                                        {
                                            elResponse.Msg = "组件" + allResult.TrimEnd(',') + "过站成功,状态为WAITING";
                                        }

                                        if (item != model.Last()) continue;
                                        return elResponse;
                                    }

                                    if (PrevSerialStatus == "G")
                                    {
                                        // Under the prinoren profile the EL grade decides what
                                        // happens. HA1, HB and HC put the module on hold; A1, B
                                        // and C insert the visit and the RL grade row as a
                                        // downgrade. Any other grade, including "", commits with
                                        // only the defects written.
                                        if (Config.Profile == "prinoren")
                                        {

                                            //只改扣留状态
                                            if (elgrade == "HA1" || elgrade == "HB" || elgrade == "HC")
                                            {
                                                assemblyStatus.serial_status = "H";
                                                // The visit row is inserted before the update result
                                                // is checked, so both fall under the same rollback
                                                // if the update fails.
                                                bool ret = _iAssemblyStatusRepository.UpdateSingle(assemblyStatus);

                                                //保存验证数据
                                                _qcVisitRepository.InQCHVisist(qcvisits);

                                                if (ret == false)
                                                {
                                                    _unitOfWork.RollBackTran();
                                                    _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "扣留失败");
                                                    elResponse.Code = 1;
                                                    if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                                                    {
                                                        elResponse.Msg = "虚拟ID:" + assemblyData.vid + "组件序列号:" + barCode + "扣留失败";
                                                    }
                                                    else
                                                    {
                                                        elResponse.Msg = "组件序列号:" + barCode + "扣留失败";
                                                    }
                                                    return elResponse;
                                                }
                                                else
                                                {
                                                    _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "扣留成功");
                                                }
                                            }

                                            else if (elgrade == "A1" || elgrade == "B" || elgrade == "C")
                                            {
                                                //保存验证数据
                                                int ret = _qcVisitRepository.InQCHVisist(qcvisits);
                                                int retrl = _qcVisitRepository.InQCHVisist(qcvisit_RL);
                                                // Both inserts must report at least one row;
                                                // otherwise the transaction is rolled back and the
                                                // batch stops with Code 1.
                                                if (ret > 0 && retrl > 0)
                                                {
                                                    _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "降级成功");
                                                }
                                                else
                                                {
                                                    _unitOfWork.RollBackTran();
                                                    _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "降级失败");
                                                    elResponse.Code = 1;
                                                    if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                                                    {
                                                        elResponse.Msg = "虚拟ID:" + assemblyData.vid + "组件序列号:" + barCode + "降级失败";
                                                    }
                                                    else
                                                    {
                                                        elResponse.Msg = "组件序列号:" + barCode + "降级失败";
                                                    }

                                                    return elResponse;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //只改扣留状态
                                            assemblyStatus.serial_status = "H";
                                            // Outside the prinoren profile every "G" module at an
                                            // HEL station is held, whatever its grade.
                                            bool ret = _iAssemblyStatusRepository.UpdateSingle(assemblyStatus);

                                            //保存验证数据
                                            _qcVisitRepository.InQCHVisist(qcvisits);

                                            if (ret == false)
                                            {
                                                _unitOfWork.RollBackTran();
                                                _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "扣留失败");
                                                elResponse.Code = 1;
                                                if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                                                {
                                                    elResponse.Msg = "虚拟ID:" + assemblyData.vid + "组件序列号:" + barCode + "扣留失败";
                                                }
                                                else
                                                {
                                                    elResponse.Msg = "组件序列号:" + barCode + "扣留失败";
                                                }
                                                return elResponse;
                                            }
                                            else
                                            {
                                                _logger.LogInformation(DateTime.Now.ToString() + "组件序列号:" + barCode + "扣留成功");
                                            }
                                        }
                                    }

                                }
                            }

                            //不写入数据出现匹配问题
                            if (Config.HelNoHold)
                            {
                                // When HelNoHold is set, HEL stations only log their visit as
                                // "Record" and the module's status is left unchanged.
                                if (workstation is not null && workstation.process_code == "HEL")
                                {
                                    qcvisits[0].visit_type = "Record";
                                    _qcVisitRepository.InQCHVisist(qcvisits);
                                }
                            }

                            // The commit follows every save path that did not return or continue
                            // earlier.
                            _unitOfWork.CommitTran();
                        }
                        catch (Exception ex)
                        {
                            // Only errors inside the save block reach here. The reply embeds the
                            // full exception text, stack trace included, and stops the batch.
                            _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
                            _unitOfWork.RollBackTran();
                            elResponse.Code = 1;

                            if (assemblyData.vid.NotEmpty() && assemblyData.vid.NotNull())
                            {
                                elResponse.Msg = "虚拟ID:" + assemblyData.vid + "返回错误:" + ex;
                            }
                            else
                            {
                                elResponse.Msg = "返回错误:" + ex;
                            }

                            return elResponse;
                        }
                        #endregion

                        // The barcode is added only after a successful commit, so it appears in
                        // the final success message.
                        allResult = allResult + item.BarCode + ",";

                    }
                }
            }

            // This is reached only when the last request took the defect path and saved. For
            // example, with allResult "A,B," the message lists A and B. An empty request list also
            // reaches here, giving Code 0 with no barcodes.
            string result1 = "组件" + allResult.TrimEnd(',') + "过站成功,状态为WAITING";
            elResponse.Code = 0;
            // The vids of all found assemblies, OK items included, are joined with commas in front
            // of the summary.
            if (vitualIdList.Count() > 0)
            {
                elResponse.Msg = "虚拟ID:" + string.Join(",", vitualIdList) + result1;
            }
            else
            {
                elResponse.Msg = result1;
            }
            return elResponse;
        }
    }
}

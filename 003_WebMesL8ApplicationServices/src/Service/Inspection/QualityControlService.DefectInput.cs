/*
 * Records defects and grade changes on production units, checks a unit's cell-quantity setup, and
 * imports and lists QR codes. Each write method does its lookups outside the transaction, then
 * begins, writes and commits or rolls back, returning an empty string on success and a message
 * otherwise. InsertBunchDefects writes one Record-type qc_visit and a defect per valid detail, all
 * sharing one UniqueId. DefectInput and DefectInputNoBatch each record one defect and may rewrite
 * the unit's grades; they differ in input normalization and in where the defect's workstation
 * comes from. Apart from DefectInputNoBatch, serial numbers are used exactly as sent.
 */
using Apewer;
using FluentValidation.Results;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IInspection;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        /// <summary>
        /// 插入批量不良，需要提供序列号和不良子集信息（不良ID和非其余信息）
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string InsertBunchDefects(BunchDefectSubmitModel model)
        {
            // Only the first failed rule's message is returned, and nothing below runs for a model
            // that fails validation.
            var validator = new BunchDefectSubmitModelValidator();
            ValidationResult validationResult = validator.Validate(model);
            if (!validationResult.IsValid)
            {
                return validationResult.Errors[0].ErrorMessage;
            }

            // An empty detail list is refused here even when the validator accepts it.
            if (model.DefectDetail.Count == 0)
            {
                return "未检测到不良信息，无法进行录入";
            }

            // SerialNbr is matched as sent, with no trimming or upper-casing, unlike DoHold and
            // AddDefect.
            assembly_status assemblyStatusInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SerialNbr);
            if (assemblyStatusInfo == null)
            {
                return "序列号：" + model.SerialNbr + "不存在，请检查是否生码";
            }

            config_workstation wksInfo = _configWorkStationRepository.QuerySingle(x => x.wks_id == model.WksId);
            if (wksInfo == null)
            {
                return "机台号：" + model.WksId + "不存在，请检查机台是否异常";
            }

            // The process comes from the workstation's process_code, not from the model, and
            // supplies the description stamped on every defect.
            df_processes processInfo = _dfProcessRepository.QuerySingle(x => x.process_code == wksInfo.process_code);
            if (processInfo == null)
            {
                return "机台号：" + model.WksId + "对应的站点不存在，请检查机台号是否异常";
            }

            // Details whose DefectTypeId has no configured defect type are dropped without a
            // message; for example ids 5 and 999 with only 5 configured record one defect. The id
            // is converted with Convert.ToInt32 inside the query lambda.
            List<DefectsDetail> detail = new List<DefectsDetail>();
            foreach (var item in model.DefectDetail)
            {
                var res = _configDefectTypeRepository.QuerySingle(x => x.defect_type_id == Convert.ToInt32(item.DefectTypeId));
                if (res != null)
                {
                    detail.Add(item);
                }
            }

            // The request is refused only when every supplied id is unknown.
            if (detail.Count == 0)
            {
                return "不良ID不存在，请检查录入的不良是否配置";
            }

            // BeginTran runs before the try, so the catch always has an open transaction to roll
            // back.
            _unitOfWork.BeginTran();
            try
            {
                // One GUID is shared by the visit and every defect, so the whole batch can be
                // found through this Record-type visit.
                string uid = Guid.NewGuid().ToString();

                var qcVisit = new qc_visit
                {
                    serial_nbr = model.SerialNbr,
                    schedule_nbr = assemblyStatusInfo.workorder,
                    serial_status = assemblyStatusInfo.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "Record",
                    Operator = model.UserName,
                    wks_id = model.WksId,
                    UniqueId = uid
                };
                // Failed writes throw instead of returning, so the single catch rolls back the
                // visit and any defects already added.
                if (!_qcVisitRepository.AddSingleBool(qcVisit))
                {
                    throw new Exception("序列号：" + model.SerialNbr + " 品管记录写入失败");
                }
                foreach (DefectsDetail item1 in detail)
                {
                    var dModel = new defects
                    {
                        serial_nbr = model.SerialNbr,
                        wks_id = model.WksId,
                        create_date = DateTime.Now,
                        defect_type_id = Convert.ToInt32(item1.DefectTypeId),
                        remark = item1.Remark,
                        Operator = model.UserName,
                        process_code = wksInfo.process_code,
                        process_code_desc = processInfo.descriptions,
                        UniqueId = uid
                    };
                    if (!_defectRepository.AddSingleBool(dModel))
                    {
                        throw new Exception("序列号：" + model.SerialNbr + " 品管记录写入失败");
                    }

                }
                // Commit happens only after the visit and all kept defects are written.
                _unitOfWork.CommitTran();
                return "";

            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                Logger.Write(nameof(InsertBunchDefects), ex.Message);
                // The caller receives the raw exception message, including the write-failure text
                // thrown above.
                return ex.Message;
            }
        }

        /// <summary>
        /// 检查传入序列号是否存在
        /// </summary>
        /// <param name="Sn"></param>
        /// <param name="model"></param>
        public string CheckSnIsExist(string Sn, out config_Cell_qty model)
        {
            // model is never null; it stays a new empty object unless the lookup chain below
            // succeeds.
            model = new config_Cell_qty();

            if (string.IsNullOrEmpty(Sn))
            {
                return "传入的序列号为空";
            }

            assembly_status snInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == Sn);
            if (snInfo == null)
            {
                return "SN：" + Sn + "在系统中不存在，请检查是否生码";
            }

            wo_mfg woInfo = _workOrderRepository.QuerySingle(x => x.workorder == snInfo.workorder);
            if (woInfo == null)
            {
                return "SN：" + Sn + "找不到对应的工单号基本消息，请联系管理员";
            }

            // The work order's cell_qty is converted to int and must match a configured row; a
            // work order with cell_qty 60 needs a config_Cell_qty row with cell_qty 60.
            var cellQty = _configCellQty.QuerySingle(x => x.cell_qty == Convert.ToInt32(woInfo.cell_qty));
            if (cellQty == null)
            {
                return "SN：" + Sn + "找不到电池片数量为：" + woInfo.cell_qty + "的横纵比，请联系管理员进行配置";
            }
            else
            {
                model = cellQty;
            }
            return "";
        }

        /// <summary>
        /// 单片SN不良录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DefectInput(DefectInputDetail model)
        {
            // Only SN and DefectName are required up front; ProcessDesc may be empty but must
            // still match a df_processes description.
            if (model.SN.IsEmpty())
            {
                return "序列号信息为空";
            }
            if (model.DefectName.IsEmpty())
            {
                return "不良信息为空";
            }
            assembly_status sNInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SN);
            if (sNInfo == null)
            {
                return "序列号:" + model.SN + ".未生码";
            }
            wo_mfg woData = _workOrderRepository.QuerySingle(x => x.workorder == sNInfo.workorder);
            if (woData == null)
            {
                return "序列号:" + model.SN + ".未查询到所对应的工单号";
            }

            // The defect type is found by its description text, not by id.
            config_defect_type defecttypeInfo = _configDefectTypeRepository.QuerySingle(x => x.defect_type_desc == model.DefectName);
            if (defecttypeInfo == null)
            {
                return "不良名称:" + model.DefectName + ".未配置，请前往-系统模块->不良类型.进行配置";
            }
            df_processes processInfo = _dfProcessRepository.QuerySingle(x => x.descriptions == model.ProcessDesc);
            if (processInfo == null)
            {
                return "不良站点:" + model.ProcessDesc + ".不存在，请检查站点是否维护正确";
            }
            // The presence of any HEL el row decides whether an EL grade exists. Without one,
            // changing the EL grade is refused, but an exterior grade change is still allowed.
            List<el> HELResult = _eLRepository.QueryList(x => x.serial_nbr == model.SN && x.process_code == "HEL");
            if (!HELResult.Any() && model.ElGrade.NotEmpty())
            {
                return "序列号:" + model.SN + ".未测试EL，无权限改判其EL等级";
            }
            var gradeMatch = new config_finalgrade();
            string lastGradeResult = "";
            // With no HEL record the final grade is simply the exterior grade; for example ExGrade
            // empty and current exterior grade A gives final grade A.
            if (!HELResult.Any())
            {
                lastGradeResult = model.ExGrade.IsEmpty() ? sNInfo.exterior_grade : model.ExGrade;
            }
            else
            {
                string exteriorGrade = model.ExGrade.IsEmpty() ? sNInfo.exterior_grade : model.ExGrade;
                string grade = model.ElGrade.IsEmpty() ? sNInfo.el_grade : model.ElGrade;
                // Supplied grades override the unit's current ones in the lookup; with current
                // exterior A and EL B, ExGrade C and ElGrade empty look up customer, C and B.
                gradeMatch = _configFinalGradeRepository.QuerySingle(it => it.customer == woData.customer && it.exterior_grade == exteriorGrade && it.el_grade == grade);
                if (gradeMatch == null)
                {
                    return "序列号:" + model.SN + ".的最终等级匹配关系不存在";
                }
                lastGradeResult = gradeMatch.final_grade;
            }

            // The old grades are kept before sNInfo is changed in memory. The entity is only used
            // to build the SQL update and is not saved otherwise.
            string oldElGrade = sNInfo.el_grade, oldExGrade = sNInfo.exterior_grade;
            sNInfo.final_grade = lastGradeResult;
            if (model.ElGrade.NotEmpty() && model.ElGrade != sNInfo.el_grade)
            {
                sNInfo.el_grade = model.ElGrade;
            }
            if (model.ExGrade.NotEmpty() && model.ExGrade != sNInfo.exterior_grade)
            {
                sNInfo.exterior_grade = model.ExGrade;
            }
            // wks_id is fixed to BatchHold and UniqueId is not set, so this defect is tied to no
            // qc_visit.
            var defectModel = new defects
            {
                serial_nbr = model.SN,
                wks_id = "BatchHold",
                create_date = DateTime.Now,
                defect_type_id = defecttypeInfo.defect_type_id,
                remark = model.Remark,
                defect_position = model.DefectPosition,
                Operator = model.UserName,
                process_code = processInfo.process_code,
                process_code_desc = processInfo.descriptions
            };
            try
            {
                // The defect insert and the grade update share one transaction, so a failed update
                // also undoes the defect.
                _unitOfWork.BeginTran();
                //插入不良记录
                if (!_defectRepository.AddSingleBool(defectModel))
                {
                    _unitOfWork.RollBackTran();
                    return "序列号:" + model.SN + ".不良录入插入失败";
                }
                // The update runs only if a grade was supplied and the supplied values differ from
                // the old ones. An empty ElGrade differs from a non-empty old one, so supplying
                // only ExGrade still runs it. The unchanged grade is written back with its old
                // value. If no grade is supplied, the computed final grade is never written.
                if (model.ElGrade.NotEmpty() || model.ExGrade.NotEmpty())
                {
                    if (model.ElGrade != oldElGrade || model.ExGrade != oldExGrade)
                    {
                        //修改SN等级
                        string updateAssemblyStatus = @"
                        update mes_main.dbo.assembly_status
                        set exterior_grade = '" + sNInfo.exterior_grade?.Replace("'", "''") + "', el_grade = '" + sNInfo.el_grade?.Replace("'", "''") + "', final_grade = '" + sNInfo.final_grade?.Replace("'", "''") + "'" + @"
                        where serial_nbr = '" + model.SN.Replace("'", "''") + @"'
                        ";
                        // An update touching no row counts as a failure and rolls back the defect
                        // as well.
                        if (_assemblyStatusRepository.ExecuteSql(updateAssemblyStatus) < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return "序列号:" + model.SN + ".最终等级更新失败";
                        }
                    }
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                Logger.Write(nameof(DefectInput), ex.Message);
                return "序列号:" + model.SN + ".不良录入失败,请联系管理员查看日志";
            }

            return "";
        }

        /// <summary>
        /// 单片SN不良录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DefectInputNoBatch(DefectInputDetail model)
        {
            // Every input field is normalized with ToTrim(false) before any check, so all lookups
            // and stored values use the normalized form.
            model.DefectName = model.DefectName.ToTrim(false);
            model.ElGrade = model.ElGrade.ToTrim(false);
            model.SN = model.SN.ToTrim(false);
            model.Remark = model.Remark.ToTrim(false);
            model.ProcessDesc = model.ProcessDesc.ToTrim(false);
            model.DefectPosition = model.DefectPosition.ToTrim(false);
            model.ExGrade = model.ExGrade.ToTrim(false);
            model.UserName = model.UserName.ToTrim(false);


            if (model.SN.IsEmpty())
            {
                return "序列号信息为空";
            }
            if (model.DefectName.IsEmpty())
            {
                return "不良信息为空";
            }
            assembly_status sNInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SN);
            if (sNInfo == null)
            {
                return "序列号:" + model.SN + ".未生码";
            }
            wo_mfg woData = _workOrderRepository.QuerySingle(x => x.workorder == sNInfo.workorder);
            if (woData == null)
            {
                return "序列号:" + model.SN + ".未查询到所对应的工单号";
            }

            config_defect_type defecttypeInfo = _configDefectTypeRepository.QuerySingle(x => x.defect_type_desc == model.DefectName);
            if (defecttypeInfo == null)
            {
                return "不良名称:" + model.DefectName + ".未配置，请前往-系统模块->不良类型.进行配置";
            }
            df_processes processInfo = _dfProcessRepository.QuerySingle(x => x.descriptions == model.ProcessDesc);
            if (processInfo == null)
            {
                return "不良站点:" + model.ProcessDesc + ".不存在，请检查站点是否维护正确";
            }
            List<el> HELResult = _eLRepository.QueryList(x => x.serial_nbr == model.SN && x.process_code == "HEL");
            if (!HELResult.Any() && model.ElGrade.NotEmpty())
            {
                return "序列号:" + model.SN + ".未测试EL，无权限改判其EL等级";
            }
            var gradeMatch = new config_finalgrade();
            string lastGradeResult = "";
            if (!HELResult.Any())
            {
                lastGradeResult = model.ExGrade.IsEmpty() ? sNInfo.exterior_grade : model.ExGrade;
            }
            else
            {
                string exteriorGrade = model.ExGrade.IsEmpty() ? sNInfo.exterior_grade : model.ExGrade;
                string grade = model.ElGrade.IsEmpty() ? sNInfo.el_grade : model.ElGrade;
                gradeMatch = _configFinalGradeRepository.QuerySingle(it => it.customer == woData.customer && it.exterior_grade == exteriorGrade && it.el_grade == grade);
                if (gradeMatch == null)
                {
                    return "序列号:" + model.SN + ".的最终等级匹配关系不存在";
                }
                lastGradeResult = gradeMatch.final_grade;
            }
            //获取线别和车间
            //获取机台
            string weldVisitSql = "select top 1 a.serial_nbr,b.area_code,b.line_id from mes_main.dbo.trace_workstation_visit  a\r\n                            left join mes_main.dbo.config_workstation b on a.wks_id = b.wks_id\r\n                            where a.serial_nbr = '" + model.SN.Replace("'", "''") + "' and b.process_code = 'M10'";
            // The area and line come from the first trace_workstation_visit row whose workstation
            // has process_code M10. A null result and an empty list give the same message.
            List<dynamic> weldVisit = _assemblyStatusRepository.GetBySQL(weldVisitSql);
            if (weldVisit == null)
            {
                return "序列号:" + model.SN + ".无法通过过站记录获取车间线别";
            }
            if (weldVisit.Count == 0)
            {
                return "序列号:" + model.SN + ".无法通过过站记录获取车间线别";
            }
            string areacode = weldVisit[0].area_code;
            string lineid = weldVisit[0].line_id;
            // The defect is charged to the workstation on that same area and line that serves the
            // chosen process, instead of the fixed BatchHold used by DefectInput.
            config_workstation Wksinfo = _configWorkStationRepository.QuerySingle(x => x.area_code == areacode && x.line_id == lineid && x.process_code == processInfo.process_code);
            if (Wksinfo == null)
            {
                return "序列号:" + model.SN + ".无法通过车间线别和站点获取对应机台";
            }
            string oldElGrade = sNInfo.el_grade, oldExGrade = sNInfo.exterior_grade;
            sNInfo.final_grade = lastGradeResult;
            if (model.ElGrade.NotEmpty() && model.ElGrade != sNInfo.el_grade)
            {
                sNInfo.el_grade = model.ElGrade;
            }
            if (model.ExGrade.NotEmpty() && model.ExGrade != sNInfo.exterior_grade)
            {
                sNInfo.exterior_grade = model.ExGrade;
            }
            var defectModel = new defects
            {
                serial_nbr = model.SN,
                wks_id = Wksinfo.wks_id,
                create_date = DateTime.Now,
                defect_type_id = defecttypeInfo.defect_type_id,
                remark = model.Remark,
                defect_position = model.DefectPosition,
                Operator = model.UserName,
                process_code = processInfo.process_code,
                process_code_desc = processInfo.descriptions
            };
            try
            {
                _unitOfWork.BeginTran();
                //插入不良记录
                if (!_defectRepository.AddSingleBool(defectModel))
                {
                    _unitOfWork.RollBackTran();
                    return "序列号:" + model.SN + ".不良录入插入失败";
                }
                // Same rule as in DefectInput: a supplied grade that differs from the old one
                // rewrites all three grades in the same transaction as the defect.
                if (model.ElGrade.NotEmpty() || model.ExGrade.NotEmpty())
                {
                    if (model.ElGrade != oldElGrade || model.ExGrade != oldExGrade)
                    {
                        //修改SN等级
                        string updateAssemblyStatus = @"
                        update mes_main.dbo.assembly_status
                        set exterior_grade = '" + sNInfo.exterior_grade?.Replace("'", "''") + "', el_grade = '" + sNInfo.el_grade?.Replace("'", "''") + "', final_grade = '" + sNInfo.final_grade?.Replace("'", "''") + "'" + @"
                        where serial_nbr = '" + model.SN.Replace("'", "''") + @"'
                        ";
                        if (_assemblyStatusRepository.ExecuteSql(updateAssemblyStatus) < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return "序列号:" + model.SN + ".最终等级更新失败";
                        }
                    }
                }
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                Logger.Write(nameof(DefectInput), ex.Message);
                return "序列号:" + model.SN + ".不良录入失败,请联系管理员查看日志";
            }

            return "";
        }
        /// <summary>
        ///根据checkStatus='W',倒叙检索数据
        /// </summary>
        /// <returns></returns>
        public List<object> GetCheckNumber()
        {
            // Returns pallets_check rows waiting with status W, newest first, capped at 100000
            // rows.
            var sql ="SELECT top 100000 * FROM [mes_main].[dbo].[pallets_check] where check_status = 'W' order by create_date desc";
            return _assemblyStatusRepository.GetBySQL(sql);
        }
        /// <summary>
        /// 二维码导入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string QrCodeInsert(QrCodeInputModle model, string username)
        {
            var res = "";
            try
            {
                
                List<QrCodeInsert> qrCode = new List<QrCodeInsert>();
                // A null qrdata makes ToList throw inside the try, so the caller gets the generic
                // import failure message.
                var qrdata = model.qrdata.ToList();
                //查询是否存在相同二维码，存在则返回
                if (_assemblyStatusRepository.getqrCode(model.qrdata).Count != 0)
                {
                    res = Lang.KH2(20714L, "二维码导入重复", Array.Empty<string>());
                    return res; 
                }
                foreach(var item in qrdata)
                {
                    // createDate is stored as a formatted string, and every row in one import gets
                    // the same username.
                    var qrCodeRow = new QrCodeInsert
                    {
                        
                        qrCode = item.qrCode.ToString(),
                        createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        username = username
                    };
                    qrCode.Add(qrCodeRow);
                }
                _unitOfWork.BeginTran();
                // The insert must report exactly one affected row per QR code. An empty list skips
                // the insert, commits and returns an empty string.
                if (qrCode.Count>0&&_defectRepository.AddqrCode(qrCode) != qrCode.Count)
                {
                    _unitOfWork.RollBackTran();
                    res = Lang.KH2(20715L, "二维码导入失败", Array.Empty<string>());
                    return res;
                }
                
                _unitOfWork.CommitTran();
            }
            catch (Exception ex)
            {
                _unitOfWork.RollBackTran();
                Logger.Write(nameof(DefectInput), ex.Message);
                return Lang.KH2(131224L, "二维码导入失败,请联系管理员查看日志", Array.Empty<string>());
            }

            return res;
        }

        /// <summary>
        /// 二维码查询
        /// </summary>
        /// <returns></returns>
        public List<object> GetQrCodeList()
        {
            return  _assemblyStatusRepository.getqrCodeList();
           
        }

        public List<object> getDefectByDefectTypeName(string code)
        {
            // Only active rows are returned, and single quotes in code are doubled for the SQL
            // literal. A null code becomes an empty literal and matches only an empty
            // defect_type_name.
            var sql= "SELECT * FROM [dbo].[config_defect_type] where defect_type_name ='"+ code?.Replace("'", "''") + "' and active_flag=1 ";
            return _assemblyStatusRepository.GetBySQL(sql);
        }
    }
}

/*
 * Records defects and re-judges grades for solar modules identified by serial number, and handles
 * QR-code import, pending pallet checks, string repairs, rework entries and batch pallet judgment.
 * Most methods follow the same path: look up the serial in assembly_status, check that related
 * configuration rows exist, build entity rows, then write them inside a _unitOfWork transaction
 * that is committed on success and rolled back on any failure. Each string-returning method
 * returns an empty string for success and a message for the first problem it finds. Raw SQL is
 * built with interpolated strings, and text values pass through EscapeSql first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.MesSystem;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.Repository.IProduce;
using WebMes_L8.Infrastructure.Repository.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Application.Services.IService.IInspection;

namespace WebMes_L8.Application.Services.Service.Inspection
{
    public partial class QualityControlService : IQualityControlService
    {
        /// <summary>
        /// Doubles each single quote so a value can sit inside a T-SQL string literal, e.g. O'Brien
        /// becomes O''Brien; a null input returns null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 小板不良录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string DefectInputNoBatch(DefectInputDetail model)
        {
            //去除入参的前后空格
            model.DefectName = model.DefectName.ToTrim();
            // Every field is trimmed before any check, so input that is only whitespace is caught
            // by the IsEmpty checks below.
            model.ElGrade=model.ElGrade.ToTrim();
            model.SN = model.SN.ToTrim();
            model.Remark = model.Remark.ToTrim();
            model.ProcessDesc=model.ProcessDesc.ToTrim();
            model.DefectPosition=model.DefectPosition.ToTrim();
            model.ExGrade =model.ExGrade.ToTrim();
            model.UserName=model.UserName.ToTrim();

            if (model.SN.IsEmpty())
            {
                return "序列号信息为空";
            }
            if (model.DefectName.IsEmpty())
            {
                return "不良信息为空";
            }

            //1.入参判断
            var sNInfo = _assemblyStatusRepository.QuerySingle(x=>x.serial_nbr==model.SN);
            // Each lookup below stops at the first missing reference: serial, then its work order,
            // defect type by description, and process by description.
            if (sNInfo==null)
            {
                return "序列号:"+model.SN+".未生码";
            }

            var woData = _workOrderRepository.QuerySingle(x => x.workorder == sNInfo.workorder);
            if (woData == null)
            {
                return "序列号:" + model.SN + ".未查询到所对应的工单号";
            }

            var configDefectType = _configDefectTypeRepository.QuerySingle(x => x.defect_type_desc == model.DefectName);
            if (configDefectType == null)
            {
                return "不良名称:" + model.DefectName + ".未配置，请前往-系统模块->不良类型.进行配置";
            }

            var processInfo = _dfProcessRepository.QuerySingle(x => x.descriptions == model.ProcessDesc);
            if (processInfo==null)
            {
                return "不良站点:"+model.ProcessDesc+".不存在，请检查站点是否维护正确";
            }

            // Only EL records from the HEL process count as an EL test. A new EL grade is refused
            // unless at least one such record exists.
            var elData = _eLRepository.QueryList(x => x.serial_nbr == model.SN && x.process_code== "HEL");
            if (!elData.Any() && model.ElGrade.NotEmpty())
            {
                return "序列号:"+model.SN+".未测试EL，无权限改判其EL等级";
            }

            //3.数据组装
            var finalGradeData = new config_finalgrade();
            string finalGradeValue = "";
            // Without an EL test, the final grade is simply the exterior grade: the submitted one
            // if given, otherwise the stored one. For example, ExGrade "A" with no HEL record
            // gives final grade "A" and skips the mapping table.
            if (!elData.Any())
            {
                finalGradeValue = model.ExGrade.IsEmpty()
                    ? sNInfo.exterior_grade
                    : model.ExGrade;
            }
            else
            {
                // With an EL test, each grade falls back to the stored value when not submitted.
                // The final grade then comes from config_finalgrade, keyed on the work order's
                // customer, exterior grade and EL grade; if that combination is not configured,
                // the entry is refused.
                string exraGrade = model.ExGrade.IsEmpty() ? sNInfo.exterior_grade : model.ExGrade;
                string elGrade = model.ElGrade.IsEmpty() ? sNInfo.el_grade : model.ElGrade;
                finalGradeData = _configFinalGradeRepository.QuerySingle(it =>
                    it.customer == woData.customer && it.exterior_grade == exraGrade && it.el_grade == elGrade);
                if (finalGradeData == null)
                {
                    return "序列号:" + model.SN + ".的最终等级匹配关系不存在";
                }
                finalGradeValue = finalGradeData.final_grade;
            }

            var sql = $@"select top 1 a.serial_nbr,b.area_code,b.line_id from mes_main.dbo.trace_workstation_visit  a
                            left join mes_main.dbo.config_workstation b on a.wks_id = b.wks_id
                            where a.serial_nbr = '{EscapeSql(model.SN)}' and b.process_code = 'M10'";
            var result = _assemblyStatusRepository.GetBySQL(sql);
            // A null result and an empty result give the same message.
            if (result==null)
            {
                return "序列号:"+model.SN+".无法通过过站记录获取车间线别";
            }

            if (result.Count==0)
            {
                return "序列号:" + model.SN + ".无法通过过站记录获取车间线别";
            }
            string areacode = result[0].area_code;
            string lineid = result[0].line_id;
            var process = _configWorkStationRepository.QuerySingle(x => x.area_code == areacode && x.line_id == lineid && x.process_code == processInfo.process_code);
            if (process == null)
            {
                return "序列号:" + model.SN + ".无法通过车间线别和站点获取对应机台";
            }

            //数据设置
            bool gradeChanged = (model.ElGrade != sNInfo.el_grade) || (model.ExGrade != sNInfo.exterior_grade);
            sNInfo.final_grade = finalGradeValue;
            if (model.ElGrade.NotEmpty() && model.ElGrade != sNInfo.el_grade)
            {
                sNInfo.el_grade = model.ElGrade;
            }
            if (model.ExGrade.NotEmpty() && model.ExGrade != sNInfo.exterior_grade)
            {
                sNInfo.exterior_grade = model.ExGrade;
            }
            // create_date is the server's local time when the entry is assembled.
            var defectInfo = new defects
            {
                serial_nbr = model.SN,
                wks_id = process.wks_id,
                create_date = DateTime.Now,
                defect_type_id = configDefectType.defect_type_id,
                remark = model.Remark,
                defect_position = model.DefectPosition,
                Operator = model.UserName,
                process_code = processInfo.process_code,
                process_code_desc = processInfo.descriptions
            };

            // The defect insert and the optional grade update run in one transaction. Either
            // failure rolls back both and returns a message, and any exception is logged under
            // "DefectInput" before rollback.
            try
            {
                _unitOfWork.BeginTran();
                if (!_defectRepository.AddSingleBool(defectInfo))
                {
                    _unitOfWork.RollBackTran();
                    return "序列号:"+model.SN+".不良录入插入失败";
                }

                if (model.ElGrade.NotEmpty() || model.ExGrade.NotEmpty())
                {
                    // The update writes all three grades taken from sNInfo, so final_grade is
                    // stored together with the grade fields. The update counts as failed if fewer
                    // than one row is affected.
                    if (gradeChanged)
                    {
                        string updateSql = $@"
                        update mes_main.dbo.assembly_status
                        set exterior_grade = '{EscapeSql(sNInfo.exterior_grade)}', el_grade = '{EscapeSql(sNInfo.el_grade)}', final_grade = '{EscapeSql(sNInfo.final_grade)}'
                        where serial_nbr = '{EscapeSql(model.SN)}'
                        ";
                        if (_assemblyStatusRepository.ExecuteSql(updateSql) < 1)
                        {
                            _unitOfWork.RollBackTran();
                            return "序列号:" + model.SN + ".最终等级更新失败";
                        }
                    }

                }

                _unitOfWork.CommitTran();


            }
            catch (Exception msg)
            {
                _unitOfWork.RollBackTran();
                Logger.Write("DefectInput", msg.Message);
                return "序列号:"+model.SN+".不良录入失败,请联系管理员查看日志";
            }

            // An empty string tells the caller that the defect was recorded.
            return "";

        }

        #region 小板批次接口
        /// <summary>
        /// Returns up to 100000 pallets_check rows whose check_status is 'W', newest create_date
        /// first, as untyped rows from GetBySQL.
        /// </summary>
        public List<object> GetCheckNumber()
        {
            var sql = $"SELECT top 100000 * FROM [mes_main].[dbo].[pallets_check] where check_status = 'W' order by create_date desc";
            var list = _assemblyStatusRepository.GetBySQL(sql);

           return list;
        }


        /// <summary>
        /// q二维码批量插入
        /// </summary>
        /// <param name="model"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public string QrCodeInsert(QrCodeInputModle model,string username)
        {
            // An empty msg is the success result, the same convention as the other methods.
            string msg = "";
            try
            {
                List<Infrastructure.Entity.L8.QrCodeInsert> list = new List<Infrastructure.Entity.L8.QrCodeInsert>();
                var list2 = model.qrdata.ToList();

                // 判断是否重复
                var asList = _assemblyStatusRepository.getqrCode(model.qrdata);
                // The whole batch is rejected if getqrCode finds any of the submitted codes. No
                // code is imported in that case, not even the new ones.
                if (asList.Count!=0)
                {
                    msg = Lang.KH2(20714, "二维码导入重复");
                    return msg;
                }

                  // 转换数据列表
                foreach (var qr in list2)
                {
                    // Every row in one batch shares the same username. createDate is stored as
                    // text in yyyy-MM-dd HH:mm:ss form and taken per row, so values may differ by
                    // a second within a batch.
                    Infrastructure.Entity.L8.QrCodeInsert qdata = new Infrastructure.Entity.L8.QrCodeInsert()
                    {
                        qrCode = qr.qrCode.ToString(),
                        createDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        username = username
                    };
                    list.Add(qdata);
                }
                // The transaction starts only after the rows are built. An empty qrdata list
                // commits with nothing written and returns success.
                _unitOfWork.BeginTran();
                if (list.Count > 0)
                {
                    int rowNum = _defectRepository.AddqrCode(list);
                    // The bulk insert must report exactly one row per code. Any other count rolls
                    // back the whole batch.
                    if (rowNum != list.Count)
                    {
                        _unitOfWork.RollBackTran();
                        msg = Lang.KH2(20715, "二维码导入失败");
                        return msg;
                    }
                }

                _unitOfWork.CommitTran();

                return msg;
            }
            catch (Exception e)
            {
                // Errors are logged under the "DefectInput" category, the same one that defect
                // entry uses.
                _unitOfWork.RollBackTran();
                Logger.Write("DefectInput", e.Message);
                return Lang.KH2(131224,"二维码导入失败,请联系管理员查看日志");

            }
        }

        /// <summary>
        /// 获取二维码缓存库
        /// </summary>
        /// <returns></returns>
        public List<object> GetQrCodeList()
        {
            return _assemblyStatusRepository.getqrCodeList();
        }



        /// <summary>
        /// Looks up active defect types (active_flag = 1) whose defect_type_name equals the given
        /// code, and returns them as untyped rows.
        /// </summary>
        public List<object> getDefectByDefectTypeName(string code)
        {
            string sql = $"SELECT * FROM [dbo].[config_defect_type] where defect_type_name ='{EscapeSql(code)}' and active_flag=1 ";
            return _assemblyStatusRepository.GetBySQL(sql);
        }

        /// <summary>
        /// 异常斜体返修录入
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string insertStringRepair(StringRepairModel model)
        {
            // The checks run before any transaction starts: the serial must exist, the workstation
            // must exist by wks_id, and the R13 process must be configured. The R13 description is
            // copied onto the defect row.
            var asInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == model.SerialNbr);
            if (asInfo==null)
            {
                return Lang.KH2(131682,"序列号：【{0}】不存在，请检查是否生码", model.SerialNbr);
            }

            var configWorkStation = _configWorkStationRepository.QuerySingle(x => x.wks_id == model.WksId);
            if (configWorkStation==null)
            {
                return Lang.KH2(131683, "机台号：【{0}】不存在，请检查机台是否异常", model.WksId);
            }

            var processInfo = _dfProcessRepository.QuerySingle(x => x.process_code == "R13");
            if (processInfo==null)
            {
                return Lang.KH2(130889, "不良站点:串返修.不存在，请检查站点是否维护正确");
            }

            // The transaction opens before the try, so every failure inside, including the thrown
            // write failures and conversion errors, reaches the catch and is rolled back.
            _unitOfWork.BeginTran();
            try
            {
                // One GUID is written to both the qc_visit row and the defects row, which lets the
                // two records of one repair be matched later.
                string uniqueId = Guid.NewGuid().ToString();
                //品管记录
                var qc_visit = new qc_visit
                {
                    serial_nbr = model.SerialNbr,
                    schedule_nbr = asInfo.workorder,
                    serial_status = asInfo.serial_status,
                    create_date = DateTime.Now,
                    visit_type = "MS",
                    wks_id = model.WksId,
                    Operator = model.UserName,
                    MendingOperator = model.Menders,
                    changeNumber = Convert.ToInt32(model.RepairQty),
                    UniqueId = uniqueId
                };
                if (!_qcVisitRepository.AddSingleBool(qc_visit))
                {
                   // Write failures are raised as exceptions so that rollback and logging happen
                   // in a single catch. Their localized text becomes the return value.
                   throw new Exception(Lang.KH2(130051,"序列号：【{0}】品管记录写入失败", model.SerialNbr));
                }

                //不良
                var defectData = new defects
                {
                    serial_nbr = model.SerialNbr,
                    create_date = DateTime.Now,
                    defect_type_id = Convert.ToInt32(model.DefectTypeId),
                    wks_id = model.WksId,
                    remark = "串返修",
                    Operator = model.UserName,
                    process_code = "R13",
                    defect_cell_qty = Convert.ToInt32(model.RepairQty),
                    process_code_desc = processInfo.descriptions,
                    UniqueId = uniqueId
                };
                if (!_defectRepository.AddSingleBool(defectData))
                {
                    throw new Exception(Lang.KH2(130063, "序列号：【{0}】不良记录写入失败", model.SerialNbr));
                }
                _unitOfWork.CommitTran();
                return "";
            }
            catch (Exception msg)
            {
                _unitOfWork.RollBackTran();
                Logger.Write("InsertBunchDefects", msg.Message);
                // The caller gets the raw exception message, so a non-empty result means nothing
                // from this repair was kept.
                return msg.Message;
            }
        }
        #endregion


        #region 微棚PACK组件进RW站点
        /// <summary>
        /// 微棚PACK组件进RW站点
        /// </summary>
        /// <param name="serialCode"></param>
        /// <param name="user"></param>
        /// <param name="qcDatas"></param>
        /// <returns></returns>
        public string QulityCheckForRwSite(string serialCode, string user, dynamic qcDatas)
        {
            // No transaction is used here: the qc_visit insert and the status update are each
            // attempted on their own.
            var msg = string.Empty;
            var asData = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == serialCode);
            if (asData is null)
            {
                msg = Lang.KH2(125416, "组件位置Serial：【{0}】未查询到过站记录，请检查", serialCode);
                return msg;
            }

            // The rework visit is recorded against the fixed workstation "QC" with visit type
            // "RW". UniqueId is read from qcDatas.uni through dynamic binding at runtime.
            var qcData = new qc_visit
            {
                serial_nbr = serialCode,
                schedule_nbr = asData.workorder,
                serial_status = asData.serial_status,
                create_date = DateTime.Now,
                visit_type = "RW",
                Operator = user,
                wks_id = "QC",
                UniqueId = (string)qcDatas.uni,
                Mark = "品质管控已返：QualityControl 420"
            };
            if (!_qcVisitRepository.AddSingleBool(qcData))
            {
                msg = Lang.KH2(130896, "qc新增异常，请联系管理员");
            }
            // The status is set to "G" even if the qc_visit insert failed. When both steps fail,
            // msg holds only the status-update message.
            if (!_assemblyStatusRepository.UpdateSerialStatus("G", serialCode))
            {
                msg = Lang.KH2(130845, "组件状态更新异常，请联系管理员");
            }

            return msg;
        }
        #endregion


        #region 根据条码批量二码判定
        /// <summary>
        /// 根据条码批量二码判定
        /// </summary>
        /// <param name="pallets"></param>
        /// <returns></returns>
        public List<object> SubmitPalletcheckResult(string[] pallets)
        {
            // The login name is resolved from the current user's uuid and passed with the pallet
            // numbers to the repository, which performs the batch judgment and builds the result
            // list.
            string uuid = Class1.GetUserUuid();
            //用户名
            string username = Class1.GetLoginName(uuid);
            return _assemblyStatusRepository.SubmitPalletcheckResult(pallets, username);
        }
        #endregion
    }
}

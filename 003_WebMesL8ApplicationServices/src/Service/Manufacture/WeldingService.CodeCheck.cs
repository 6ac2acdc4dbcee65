/*
 * Binds anti-counterfeit codes and QR codes to product serial numbers, lists pallets and changes
 * their hold status. The check methods return "" on success and a message otherwise. They first
 * confirm that the serial exists in assembly_status or trace_componnet_lot. Then they query the
 * wks_SerialSecurityCode_Log table to reject a code already tied to another serial, before
 * inserting or updating a log row. Two of the check methods also fill a comma-separated print
 * string. The pallet methods build SQL text from lists of pallet numbers, and ChangePalletStatus
 * writes detain/release history rows before it updates detention_status.
 */
using Apewer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public partial class WeldingService : IWeldingService
    {

        IAssemblyStatusRepository _assemblyStatusRepository;
        ITraceComponnetLotRepository _traceComponnetLotRepository;
        /// <summary>
        /// Shared store for QR bindings, security code bindings and validation results; every check
        /// method reads and writes it.
        /// </summary>
        IWksSerialSecurityCodeLogRepository _wksSerialSecurityCodeLogRepository;
        IPackPalletsRepository _packPalletsRepository;
        IPalletsDetainReleaseRepository _palletsDetainReleaseRepository;
        IAssemblyDetainReleaseRepository _assemblyDetainReleaseRepository;
        /// <summary>
        /// Binds a QR code to a serial: rejects empty input, rejects serials without an
        /// assembly_status row, and rejects QR codes found on any log row. It then updates the
        /// serial's existing log row or inserts a new one. Because the duplicate lookup matches any
        /// row, scanning the same QR code again for the same serial is also rejected.
        /// </summary>
        public string QRCodeCheck(string sN, string qrCode,string user)
        {
            if (sN.IsEmpty())
            {
                return "条码内容为空，请重新扫描";
            }
            if (qrCode.IsEmpty())
            {
                return "二维码内容为空，录入失败";
            }
            assembly_status assemblydata = _assemblyStatusRepository.QuerySingle(x=>x.serial_nbr==sN);//验证是否已经生码
            if (assemblydata==null)
            {
                return "序列号:" + sN + ".未生码，无法录入二维码";
            }
            wks_SerialSecurityCode_Log databind = _wksSerialSecurityCodeLogRepository.QuerySingle(x => x.qrCode == qrCode);//二维码绑定验证
            if (databind != null)
            {
                return "二维码：" + qrCode + "已绑定到条码：" + databind.serial_nbr + "不可重复绑定";
            }
            // If the serial already has a log row, only its qrCode is replaced, so its
            // SecurityCode and other fields are kept.
            wks_SerialSecurityCode_Log dataMessage = _wksSerialSecurityCodeLogRepository.QuerySingle(x => x.serial_nbr == sN); ;//条码验证
            if (dataMessage == null)
            {
                // Only the QR code is known here, so SecurityCode is set to the 未录入 (not entered)
                // marker.
                wks_SerialSecurityCode_Log wks = new wks_SerialSecurityCode_Log() {
                    serial_nbr=sN,
                    SecurityCode="未录入",
                    create_date=DateTime.Now,
                    Operator=user,
                    qrCode=qrCode
                };
                // A false result and a thrown exception give different messages; the exception
                // text goes to the log instead of reaching the caller.
                try
                {
                    if (!_wksSerialSecurityCodeLogRepository.AddSingleBool(wks))
                    {
                        return "二维码插入失败";
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write("QRCodeCheck",ex.Message);
                    return "二维码插入失败，请联系管理员检查日志";
                }
            }
            else
            {
                dataMessage.qrCode = qrCode;
                // Same split as the insert branch: false means the update failed, and an exception
                // is logged and turned into a message.
                try
                {
                    if (!_wksSerialSecurityCodeLogRepository.UpdateSingle(dataMessage))
                    {
                        return "二维码更新失败";
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write("QRCodeCheck", ex.Message);
                    return "二维码更新失败，请联系管理员检查日志";
                }
            }
        }

        /// <summary>
        /// Requires a pass-station record in trace_componnet_lot, which also supplies wks_id, then
        /// inserts a new log row for the security code. data is created first so the caller gets a
        /// non-null object even on failure. There is no try/catch here, so repository exceptions
        /// propagate.
        /// </summary>
        public string SecurityCodeCheck(string serialNbr, string securityCode,int repeatTime,string user,out BarCodeCheckModel data)
        {
            data = new BarCodeCheckModel();
            if (string.IsNullOrEmpty(serialNbr))
            {
                return "序列号不能为空";
            }
            if (string.IsNullOrEmpty(securityCode))
            {
                return "防伪码不能为空";
            }
            trace_componnet_lot tracedata = _traceComponnetLotRepository.QuerySingle(it => it.serial_nbr == serialNbr);
            if (tracedata == null)
            {
                return "没有该序列号的过站记录";
            }//验证防伪码是否绑定
            // Any existing row with this security code blocks the binding, including rows whose
            // valiType is fail; savesecurityCodeCheckLog counts only non-fail rows.
            wks_SerialSecurityCode_Log securitydata = _wksSerialSecurityCodeLogRepository.QuerySingle(it => it.SecurityCode == securityCode);//验证防伪码
            if (securitydata != null)
            {
                return "防伪码：" + securityCode + "已经绑定条码：" + securitydata.serial_nbr + "无法重复绑定";
            } 
            //添加记录
            wks_SerialSecurityCode_Log wkslog = new wks_SerialSecurityCode_Log()
            {
                serial_nbr = serialNbr,
                SecurityCode = securityCode,
                create_date = DateTime.Now,
                wks_id = tracedata.wks_id,
                Operator= user
            };
            if (!_wksSerialSecurityCodeLogRepository.AddSingleBool(wkslog))
            {
                return "防伪码插入失败";
            }
            // The 47 commas plus the comma in the template put the serial in the 49th
            // comma-separated field (zero-based index 48), followed by repeatTime and a literal 1.
            // For example, serial A1 with repeatTime 2 gives 48 commas followed by A1,2,1.
            string code = string.Empty.PadLeft(47,',');
            data.PrintText = $"{code},{serialNbr},{repeatTime},1";
            return "";
        }


        /// <summary>
        /// Full validation that records rejections: each logged failure inserts a row with valiType
        /// fail and wks_id 条码验证 before returning its message. If that insert fails, the insert
        /// failure is reported instead. Checks run in this order: length (not logged), empty
        /// serial, ungenerated serial, security code bound elsewhere, profile-specific QR import
        /// check (not logged), then the final insert.
        /// </summary>
        public string savesecurityCodeCheckLog(ValidateCheckModel model, out BarCodeCheckModel data)
        {
            data = new BarCodeCheckModel();

            // Length is compared only when codelength_control_flag is 1. For example, codelength
            // 20 with a 19-character code returns the message and writes no log row.
            if(model.codelength_control_flag == 1&& model.codelength!= model.securityCode.Length){
                return string.Format("条码:【{0}】绑定防伪码【{1}】长度不等于设定长度【{2}】无法绑定", model.serialNbr, model.securityCode, model.codelength);

            }

            // The failure row is still written with the empty serial, so the rejected scan leaves
            // a record.
            if (string.IsNullOrEmpty(model.serialNbr))
            {
                wks_SerialSecurityCode_Log wks = new wks_SerialSecurityCode_Log()
                {
                    serial_nbr = model.serialNbr,
                    SecurityCode = model.securityCode,
                    create_date = DateTime.Now,
                    wks_id = "条码验证",
                    Operator = model.user,
                    Message = model.Message + "序列号为空",
                    valiType = "fail",
                    nameplateCode = model.nameplateCode,
                    qrCode = model.qrCode,
                    line=model.line

                };
                if (!_wksSerialSecurityCodeLogRepository.AddSingleBool(wks))
                {
                    return Lang.KH2(131381L, "条码验证记录插入失败");
                }
                else
                {
                    return Lang.KH2(131382L, "序列号为空");
                }
            }
            // A serial must already have an assembly_status row; otherwise the scan is logged as a
            // failure with the 未生码 (code not generated) reason.
            assembly_status assemblydata = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == model.serialNbr);//验证是否已经生码
            if (assemblydata == null)
            {
                wks_SerialSecurityCode_Log wks = new wks_SerialSecurityCode_Log()
                {
                    serial_nbr = model.serialNbr,
                    SecurityCode =model.securityCode,
                    create_date = DateTime.Now,
                    wks_id = "条码验证",
                    Operator=model.user,
                    Message= model.Message + "该序列号系统未生码",
                    valiType="fail",
                    nameplateCode= model.nameplateCode,
                    qrCode=model.qrCode,
                    line = model.line
                };
                if (!_wksSerialSecurityCodeLogRepository.AddSingleBool(wks))
                {
                    return Lang.KH2(131383L, "条码验证记录插入失败");
                }
                else
                {
                    return Lang.KH2(131384L, "条码:【{0}】系统未生码", model.serialNbr);
                }
            }
            wks_SerialSecurityCode_Log wksLogSerialNbr = null;
            wks_SerialSecurityCode_Log wksLogSecurityCode = null;
            //验证防伪码记录
            if (!string.IsNullOrEmpty(model.securityCode))
            {
                // Only non-fail rows count as bindings, and the newest by create_date decides. If
                // that row belongs to the same serial, validation continues, so rescanning a code
                // for its own serial passes. The whole check is skipped when the security code is
                // empty.
                wksLogSecurityCode = _wksSerialSecurityCodeLogRepository.QueryList(it => it.SecurityCode == model.securityCode&&it.valiType!= "fail").OrderByDescending(x => x.create_date).FirstOrDefault();//验证防伪码
                if (wksLogSecurityCode != null && wksLogSecurityCode.serial_nbr != model.serialNbr)
                {
                    wks_SerialSecurityCode_Log wks = new wks_SerialSecurityCode_Log()
                    {
                        serial_nbr = model.serialNbr,
                        SecurityCode = model.securityCode,
                        create_date = DateTime.Now,
                        wks_id = "条码验证",
                        Operator = model.user,
                        Message = model.Message + "防伪码：" + model.securityCode + "已经绑定条码：" + wksLogSecurityCode.serial_nbr + "无法重复绑定",
                        valiType = "fail",
                        nameplateCode = model.nameplateCode,
                        qrCode = model.qrCode,
                        line=model.line
                    };
                    if (!_wksSerialSecurityCodeLogRepository.AddSingleBool(wks))
                    {
                        return Lang.KH2(131385L, "条码验证记录插入失败");
                    }
                    else
                    {
                        return Lang.KH2(131386L, "防伪码：【{0}】已经绑定条码：【{1}】无法重复绑定", model.securityCode, wksLogSecurityCode.serial_nbr);
                    }
                }
            }
            #region 衡水英利需求
            // Only under this profile, and only when a QR code is supplied, the QR code must
            // already exist in the preloaded QR table. A miss returns a message without writing a
            // log row.
            if (Config.Profile == "tordedor"&&!string.IsNullOrEmpty(model.qrCode))
            {
                //导入预制订好的二维码
                QrCodeInsert qrCodeByqrCode = _wksSerialSecurityCodeLogRepository.QueryqrSingle(x => x.qrCode == model.qrCode);
                if (qrCodeByqrCode == null)
                {
                    return Lang.KH2(131387L, "二维码：【{0}】未提前导入无法邦定条码信息！",model.qrCode);
                }

            }
            #endregion
            //添加记录
            wks_SerialSecurityCode_Log wkslog = new wks_SerialSecurityCode_Log()
            {
                serial_nbr = model.serialNbr,
                SecurityCode = model.securityCode,
                create_date = DateTime.Now,
                wks_id = "条码验证",
                Operator = model.user,
                Message = model.Message,
                valiType = string.IsNullOrEmpty(model.Message)?"success":"fail",
                nameplateCode= model.nameplateCode,
                qrCode = model.qrCode,
                line=model.line,
                second_serial_nbr= model.second_serial_nbr,
                third_serial_nbr= model.third_serial_nbr,
                result= string.IsNullOrEmpty(model.Message) ? "success" : "fail",
                nameplate_wks_id="",
                nameplate_result="",
                nameplate_messsage="",
                energy_wks_id = "",
                energy_result = "",
                energy_messsage = "",
                color_wks_id = "",
                color_result = "",
                color_messsage = ""
            };
            // A non-empty model.Message from the caller is stored and makes both valiType and
            // result fail, yet the method still returns "" and builds the print string. The
            // nameplate, energy and color fields start as empty strings.
            if (!_wksSerialSecurityCodeLogRepository.AddSingleBool(wkslog))
            {
                return Lang.KH2(131388L,"条码验证记录插入失败");
            }
            // Same print layout as SecurityCodeCheck: the serial goes in field index 48, followed
            // by repeatTime and a literal 1.
            string code = string.Empty.PadLeft(47,',');
            data.PrintText = $"{code},{model.serialNbr},{model.repeatTime},1";
            return "";
        }


        /// <summary>
        /// paramData is tried first as a serial number. If it is found, the serial's pallet_nbr is
        /// used; otherwise paramData itself is treated as a pallet number. Both paths return the
        /// pallet row plus every assembly_status row on that pallet. A serial with an empty
        /// pallet_nbr returns the 未包装 (not packed) message instead.
        /// </summary>
        public string GetSerialDetail(string paramData, out PalletOperateModel data)
        {
            data = new PalletOperateModel();

            assembly_status asData = _assemblyStatusRepository.QuerySingle(it => it.serial_nbr == paramData);
            if (asData != null)
            {
                if (string.IsNullOrEmpty(asData.pallet_nbr))
                {
                    return Lang.KH2(132298L, "该组件未包装");
                }
                pack_pallets palletData = _packPalletsRepository.QuerySingle(it => it.pallet_nbr == asData.pallet_nbr);
                if (palletData == null)
                {
                    return Lang.KH2(130173L, "托盘【{0}】信息获取失败", asData.pallet_nbr);
                }
                List<assembly_status> detail = _assemblyStatusRepository.QueryList(it => it.pallet_nbr == asData.pallet_nbr);
                // A pallet that exists but has no assembly rows is reported as an error rather
                // than returning an empty detail list.
                if (!detail.Any())
                {
                    return Lang.KH2(132300L, "根据托盘【{0}】获取序列号信息失败", asData.pallet_nbr);
                }
                data.PalletDetail = palletData;
                List<object> detailData = new List<object>();
                foreach (var item in detail)
                {
                    detailData.Add(item);
                }
                data.SerialDetail = detailData;
                return "";
            }
            else
            {
                pack_pallets palletData = _packPalletsRepository.QuerySingle(it => it.pallet_nbr == paramData);
                if (palletData == null)
                {
                    return Lang.KH2(132301L, "未获取到【{0}】的信息", paramData);
                }
                List<assembly_status> detail = _assemblyStatusRepository.QueryList(it => it.pallet_nbr == paramData);
                if (!detail.Any())
                {
                    return Lang.KH2(132302L, "根据托盘【{0}】获取序列号信息失败", paramData);
                }
                data.PalletDetail = palletData;
                List<object> detailData = new List<object>();
                foreach (var item in detail)
                {
                    detailData.Add(item);
                }
                data.SerialDetail = detailData;
                return "";
            }
        }

        /// <summary>
        /// Lists pallets with pallet_status 1, optionally narrowed to newline-separated pallet
        /// numbers. Single quotes are doubled and each newline becomes an OR term; for example,
        /// "P1\nP2" adds and (pallet_nbr ='P1' or pallet_nbr ='P2'). Rows are then sorted in memory
        /// by detention_status.
        /// </summary>
        public List<pack_pallets> GetPalletList(string palletNbrs)
        {
            string sql = "select * from pack_pallets where pallet_status=1  ";
            if (!string.IsNullOrEmpty(palletNbrs))
            {
                string palletFilter = palletNbrs.Replace("'", "''").Replace("\n", "' or pallet_nbr ='");
                sql += $@" and (pallet_nbr ='{palletFilter}')";

            }
            return _packPalletsRepository.Query<pack_pallets>(sql).OrderBy(s => s.detention_status).ToList();
        }

        /// <summary>
        /// Applies request.status to comma-separated pallets. Pallet and assembly snapshots are
        /// read first and written as detain/release history, then detention_status is updated.
        /// </summary>
        public string ChangePalletStatus(OptionChangeRequst request, string userName, string userId)
        {
            // Same filter construction as GetPalletList, but split on commas; "P1,P2" becomes and
            // (pallet_nbr ='P1' or pallet_nbr ='P2').
            string par = request.palletList.Replace("'", "''").Replace(",", "' or pallet_nbr ='");
            string sqlPar = $@" and (pallet_nbr ='{par}')";
            // Each pallet row is read as a history record, with an extra _created column taken
            // from the current time's Stamp().
            string sql = $"select *,{DateTime.Now.Stamp()} _created from pack_pallets where  1=1 {sqlPar}";
            PalletsDetainRelease[] palletDetainRelease = _packPalletsRepository.Query<PalletsDetainRelease>(sql);
            // Assembly rows come from the iv table in mes_level2_iface, left-joined to
            // assembly_status and filtered by the same pallet clause.
            string sql2 = $@"select  * from mes_level2_iface.dbo.iv a left join assembly_status b on a.serial_nbr = b.serial_nbr where 1=1 " + sqlPar;
            AssemblyDetainRelease[] assemblyDetainRelease = _packPalletsRepository.Query<AssemblyDetainRelease>(sql2);
            // Each pallet history row gets the new status and the operator. Each assembly row on
            // that pallet is linked to it through the pallet row's Key.
            foreach (var item in palletDetainRelease)
            {
                item.statusChange = request.status;
                item.nick_name = userName;
                item.user_name = userId;
                foreach (var item1 in assemblyDetainRelease.Where(x => x.pallet_nbr == item.pallet_nbr).ToArray())
                {
                    item1.pallet_key = item.Key;
                }
            }

            // The status is turned into text with quotes doubled before it is embedded in the
            // update statement.
            string status = $"{request.status}".Replace("'", "''");
            string updateSql = $@" update  pack_pallets set detention_status ='{status}'  where  1=1 {sqlPar}	";
            // History rows are inserted before the status update runs. If the update fails, the
            // exception is thrown after the history has already been written.
            if (palletDetainRelease.Count() > 0)
            {
                _palletsDetainReleaseRepository.MultiInsertToMesMain(palletDetainRelease);
            }

            if (assemblyDetainRelease.Count() > 0)
            {
                _assemblyDetainReleaseRepository.MultiInsertToMesMain(assemblyDetainRelease);

            }

            var dataex = _packPalletsRepository.Execute(updateSql);
            if (!dataex.Success)
            {
                throw new Exception(dataex.Message);
            }


            // Every path that does not throw returns null; failures surface only as exceptions,
            // unlike the "" convention of the check methods.
            return null;
        }
    }
}

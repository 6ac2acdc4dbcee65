/*
 * Builds the nameplate print data for one module serial number. It runs a chain of checks against
 * the assembly status row, the power and current grade, the work order, grade exclusions, the EL
 * test, the packing state, the module size and the nameplate configuration, and returns early with
 * ErrMsg set at the first check that stops it. Config.Profile selects site-specific behaviour:
 * some profiles never get Result set to false, some skip checks, and some add data such as weight
 * fields, cell colour, or a QR code from a SOAP service or a security code pool. The serialInfo
 * and serInfo values loaded at the start feed every later step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer;
using Apewer.Network;
using Microsoft.Extensions.Logging;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        
        /// <summary>
        ///     组件铭牌打印信息获取
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public PrintInfo GetPrintInfo(string serialNbr)
        {
            // printInfo is both the success payload and the error carrier, and every exit returns
            // it. LotNumber is set before validation, so even failure responses echo the scanned
            // serial.
            PrintInfo printInfo = new PrintInfo();
            SerInfo serInfo = new SerInfo();
            printInfo.LotNumber = serialNbr;
            // A null or empty serial stops here, before any repository call.
            if (string.IsNullOrEmpty(serialNbr))
            {
                printInfo.ErrMsg = Lang.KH2(20481L, "未检测到条码信息", Array.Empty<string>());
                // This pattern repeats below. The two profiles named here get only the message,
                // with Result left as it was, while every other profile also has Result set to
                // false.
                if (Config.Profile != "大理正信" && Config.Profile != "宿迁正信")
                {
                    printInfo.Result = false;
                }
                return printInfo;
            }

            // A null here means the serial has no assembly status row, so nothing else can be
            // looked up for it.
            var serialInfo =
                _iAssemblyStatusRepository.QuerySingle(x => x.serial_nbr == serialNbr);
            if (serialInfo == null)
            {
                printInfo.ErrMsg = "组件未生码！";
                if (Config.Profile != "大理正信" && Config.Profile != "宿迁正信")
                {
                    printInfo.Result = false;
                }
                return printInfo;
            }
            // GetSerialPowerGrade can fail in two ways: by returning null, or by returning an
            // object whose ErrorMsg is filled. Both are handled as separate stops below.
            serInfo = _contractPackService.GetSerialPowerGrade(serialNbr);
            if (serInfo == null)
            {
                printInfo.ErrMsg = "组件功率、电流档获取异常";
                if (Config.Profile != "大理正信" && Config.Profile != "宿迁正信")
                {
                    printInfo.Result = false;
                }
                return printInfo;
            }
            if (!string.IsNullOrEmpty(serInfo.ErrorMsg)) 
            {
                printInfo.ErrMsg = serInfo.ErrorMsg;
                if (Config.Profile != "大理正信" && Config.Profile != "宿迁正信")
                {
                    printInfo.Result = false;
                }
                return printInfo;
            }
            // Power and current grade are copied early. They are assigned again with the same
            // values before the nameplate configuration lookup that reads them back from
            // printInfo.
            printInfo.PowerGrade = serInfo.v_power_grade;
            printInfo.CurrentGrade = serInfo.v_current_grade;
            printInfo.Workorder = serialInfo.workorder;
            // For this profile, the work order's OEM customer is read first. Only a match on the
            // one customer value below triggers the external QR code request. Single quotes in the
            // work order are doubled so that the value stays inside the SQL string literal.
            if(Config.Profile == "泉为")
            {
                string wosql = @"SELECT OEMcustomer v_oemcustomer  from mes_main.dbo.wo_mfg  WHERE workorder = '" + serialInfo.workorder?.Replace("'", "''") + "'";
                var wo = _iAssemblyStatusRepository.GetBySQL(wosql);
                // GetBySQL may return null. Only the first row is used, and v_oemcustomer is the
                // alias given in the SELECT above.
                dynamic woData = wo != null ? wo.FirstOrDefault() : null;
                if (woData != null && woData.v_oemcustomer == "协鑫")
                {
                    var http_data_Type = "http://www.w3.org/2001/XMLSchema-instance";
                    var http_data_xsd = "http://www.w3.org/2001/XMLSchema";
                    var http_data_targetNamespace = "http://www.fa-software.com";
                    var http_data_soap = "http://schemas.xmlsoap.org/soap/envelope/";
                    // The SOAP envelope is built by hand. The serial goes through
                    // SecurityElement.Escape, so XML-special characters become entities; for
                    // example, "A&B" is sent as "A&amp;B".
                    string requestString = "<soap:Envelope xmlns:xsi=\"" + http_data_Type + "\" xmlns:xsd = \"" + http_data_xsd +
                               "\" xmlns:targetNamespace = \"" + http_data_targetNamespace + "\" xmlns:soap = \"" + http_data_soap +
                               "\"> <soap:Body> <GetQCCodeByLotId xmlns = \"" + http_data_targetNamespace +
                               "\"> <lotId>" + global::System.Security.SecurityElement.Escape(serialNbr) + "</lotId> <user>203.0.113.11</user> <fab>QUANWEI</fab> </GetQCCodeByLotId> </soap:Body> </soap:Envelope> ";
                    // HttpClient here resolves to the Apewer.Network client. Its Send reports a
                    // transport failure by returning the Exception instead of throwing it.
                    HttpClient Client = new HttpClient();
                    Client.Method = HttpMethod.POST;
                    Client.Url = Config.Get("qrcode-service") + "?op=GetQCCodeByLotId";
                    Client.RequestContentType = "text/xml";
                    Client.RequestData = requestString.Bytes();
                    // A failed call sets Result to false for this profile. The exception message
                    // is appended to ErrMsg.
                    Exception exception = Client.Send();
                    if (exception != null)
                    {
                        printInfo.Result = false;
                        printInfo.ErrMsg = "二维码对接接口报错:" + exception.Message;
                        return printInfo;
                    }
                    //数据返回
                    string data = Client.ResponseData.Text();
                    // LoadXml throws on a response that is not well-formed XML, and nothing in
                    // this method catches it, so the exception reaches the caller.
                    global::System.Xml.XmlDocument xml = new global::System.Xml.XmlDocument();
                    //调用LoadXml方法把字符串读入XML实例
                    xml.LoadXml(data);
                    // InnerText joins the text of every node in the response, and that joined text
                    // becomes the QR code string.
                    string str = xml.InnerText;
                    // An empty reply counts as a failure, so a nameplate is never produced without
                    // its QR code on this path.
                    if (str == "" || str == null)
                    {
                        printInfo.Result = false;
                        printInfo.ErrMsg = "二维码对接接口获取数据为空";
                        return printInfo;
                    }
                    printInfo.qrcode_string = str;
                }

            }
            // Work order data comes from _normalGearRepository. An empty list is a hard failure
            // that sets Result to false for every profile, unlike the profile-dependent stops
            // above.
            var list = _normalGearRepository.GetWorkOrder(serialInfo.workorder);
            if (list.Count == 0)
            {
                printInfo.Result = false;
                printInfo.ErrMsg = "组件条码:" + serialInfo.serial_nbr + ",工单不存在";
                return printInfo;
            }
            // Only the first work order row supplies the nameplate and border template names.
            dynamic order = list.FirstOrDefault();
            printInfo.nameplate_template = order.Nameplate_Template;
            printInfo.border_template = order.Border_Template;
            // The NameplateGradeTypeConfig rows for the work order act as an exclusion list. Each
            // row pairs a gradetype with a gradevalue, and a serial whose matching grade equals
            // that value gets no nameplate. With no rows, all three checks are skipped.
            var sql = "select * from [mes_main].[dbo].[NameplateGradeTypeConfig] where workorder ='" + serialInfo.workorder?.Replace("'", "''") + "'";
            List<dynamic> gradeTypeData = _iAssemblyStatusRepository.GetNPGradeDataBySql(sql);     
            if (gradeTypeData.Count != 0)
            {
                // Example: a row (el_grade, "C") and a serial whose el_grade is "C" return the "do
                // not print" message here. EL is checked first, then exterior, then final grade,
                // and the first match wins.
                var el = gradeTypeData.Find(x => x.gradetype == "el_grade" && x.gradevalue == serialInfo.el_grade); // 获取list中等于el_grade的数据
                if (el != null) // 如果存在
                {
                    if (Config.Profile != "大理正信" && Config.Profile != "宿迁正信")
                    {
                        printInfo.Result = false;
                    }
                    printInfo.ErrMsg = "组件el等级为:" + serialInfo.el_grade + ",不打印铭牌";
                    return printInfo;
                }

                var exterior = gradeTypeData.Find(x => x.gradetype == "ex_grade" && x.gradevalue == serialInfo.exterior_grade); // 获取list中等于ex_grade的数据
                if (exterior != null) // 如果存在
                {
                    if (Config.Profile != "大理正信" && Config.Profile != "宿迁正信")
                    {
                        printInfo.Result = false;
                    }
                    printInfo.ErrMsg = "组件外观等级为:" + serialInfo.exterior_grade + ",不打印铭牌";
                    return printInfo;
                }

                var final = gradeTypeData.Find(x => x.gradetype == "final_grade" && x.gradevalue == serialInfo.final_grade); // 获取list中等于final_grade的数据
                if (final != null) // 如果存在
                {
                    if (Config.Profile != "大理正信" && Config.Profile != "宿迁正信")
                    {
                        printInfo.Result = false;
                    }
                    printInfo.ErrMsg = "组件最终等级为:" + serialInfo.final_grade + ",不打印铭牌";
                    return printInfo;
                }
            }
            printInfo.SerialStatus = serialInfo.serial_status;
            // The two profiles named first skip the EL check. For the profile checked inside, a
            // missing EL grade does not stop processing: ErrMsg is set, El_Result becomes false
            // and the method continues, so a later step may overwrite ErrMsg.
            if (Config.Profile != "旭合100" && Config.Profile != "宁夏英利" && string.IsNullOrEmpty(serialInfo.el_grade))
            {
                printInfo.ErrMsg = "EL未测试";
                if(Config.Profile != "内蒙中清") 
                {
                    printInfo.Result = false;
                    return printInfo;
                }else
                    printInfo.El_Result = false;
            }
            printInfo.Workorder = serialInfo.workorder;
            printInfo.FinalGrade = serialInfo.final_grade;
            // A non-empty pallet_nbr means the module is already packed, and one profile is exempt
            // from this check. For the inner profile, the method returns without an error message
            // or a Result change, so the caller gets templates and grades but no nameplate
            // electrical values.
            if (Config.Profile != "旭合100" && !string.IsNullOrEmpty(serialInfo.pallet_nbr))
            {
                if(Config.Profile != "扬州华鹏")
                {
                    printInfo.ErrMsg = "组件已包装";
                    printInfo.Result = false;
                }
                return printInfo;
            }
            // Module size is looked up per work order. When it is missing, ErrMsg is always set
            // and the method returns, but Result is set to false only for the one profile named.
            SerPropInfo serInfo2 = _contractPackService.GetSerialModuleSize(serialInfo.workorder);
             if (serInfo2 == null)
             {
                 printInfo.ErrMsg = "未获取到组件尺寸";
              if(Config.Profile == "力诺")                  printInfo.Result = false;
                 return printInfo;
             }
            printInfo.ModuleSize = serInfo2.v_module_size;

            // This profile pulls extra attributes through GetSerialModuleWeight, each under its
            // own key. A missing value sets Result to false and ErrMsg but does not return, so
            // when several are missing ErrMsg holds the last one's message. Null values are stored
            // as "".
            if (Config.Profile == "力诺")
            {
                printInfo.ModuleSize = serInfo2.v_module_size == null ? "" : serInfo2.v_module_size;
                var ModuleWeight = _contractPackService.GetSerialModuleWeight(serialInfo.workorder, "moduleWeight");
                if (ModuleWeight.v_module_weight == null && Config.Profile == "力诺")
                {
                    printInfo.ErrMsg = "未获取到组件重量，请进行信息维护";
                    printInfo.Result = false;
                }
                printInfo.ModuleWeight = ModuleWeight.v_module_weight == null ? "" : ModuleWeight.v_module_weight;
                var powerChoose = _contractPackService.GetSerialModuleWeight(serialInfo.workorder, "powerChoose");
                if (powerChoose.v_power_choose == null && Config.Profile == "力诺")
                {
                    printInfo.ErrMsg = "未获取到功率选档，请进行信息维护";
                    printInfo.Result = false;
                }
                printInfo.powerChoose = powerChoose.v_power_choose == null ? "" : powerChoose.v_power_choose;
                var maxsysVol = _contractPackService.GetSerialModuleWeight(serialInfo.workorder, "maxsysVol");
                if (maxsysVol.v_maxsys_vol == null && Config.Profile == "力诺")
                {
                    printInfo.ErrMsg = "未获取到最大系统电压，请进行信息维护";
                    printInfo.Result = false;
                }
                printInfo.maxsysVol = maxsysVol.v_maxsys_vol == null ? "" : maxsysVol.v_maxsys_vol;
                if (Config.Profile == "力诺")
                {
                    var fusCurrent = _contractPackService.GetSerialModuleWeight(serialInfo.workorder, "fusCurrent");
                    if (fusCurrent.v_fus_current == null && Config.Profile == "力诺")
                    {
                        printInfo.ErrMsg = "未获取到熔断电流，请进行信息维护";
                        printInfo.Result = false;
                    }
                    printInfo.fusCurrent = fusCurrent.v_fus_current == null ? "" : fusCurrent.v_fus_current;
                }
                if (Config.Profile == "力诺")
                {
                    var safetyGrade = _contractPackService.GetSerialModuleWeight(serialInfo.workorder, "safetyGrade");
                    if (safetyGrade.v_safety_grade == null)
                    {
                        printInfo.ErrMsg = "未获取到安全等级，请进行信息维护";
                        if(Config.Profile == "力诺")                  printInfo.Result = false;
                    }
                    printInfo.safetyGrade = safetyGrade.v_safety_grade == null ? "" : safetyGrade.v_safety_grade;
                }
                else
                {
                    printInfo.safetyGrade = "";
                }
            }
            // A "***" placeholder in the family code is replaced with the power grade; for
            // example, "ABC-***W" with grade "450" becomes "ABC-450W". The two profiles named here
            // get their family code set below instead.
            if (Config.Profile != "蠡县英利" && Config.Profile != "衡水英利")
            {
                if (serInfo.v_family_code.Contains("***"))
                {
                    printInfo.FamilyCode = serInfo.v_family_code.Replace("***", serInfo.v_power_grade);
                }
                else
                {
                    printInfo.FamilyCode = serInfo.v_family_code;
                }
            }
            printInfo.PowerGrade = serInfo.v_power_grade;
            printInfo.CurrentGrade = serInfo.v_current_grade;
            NameplatePowerGradeConfig nameplateStructure = new NameplatePowerGradeConfig();
            // This profile needs a configuration row matching the work order, power grade, current
            // grade and final grade. It fills the placeholder with the row's reserved4. Every
            // other profile looks the row up by work order, power grade and current grade only.
            if (Config.Profile == "蠡县英利")
            {
                nameplateStructure =
               _nameplatePowerGradeConfigRepository.QuerySingle(x => x.workorder == printInfo.Workorder && x.power_grade == printInfo.PowerGrade && x.current_grade == printInfo.CurrentGrade && x.final_grade == printInfo.FinalGrade);
                if (nameplateStructure == null)
                {
                    printInfo.ErrMsg = "铭牌打印参数获取为空，请先进行配置";
                    printInfo.Result = false;
                    return printInfo;
                }
                if (serInfo.v_family_code.Contains("***"))
                {
                    if (nameplateStructure != null)
                    {
                        printInfo.FamilyCode = serInfo.v_family_code.Replace("***", nameplateStructure.reserved4);
                    }
                }
                else
                {
                    printInfo.FamilyCode = serInfo.v_family_code;
                }
            }
            else
                nameplateStructure =
                    _nameplatePowerGradeConfigRepository.QueryNameplatePowerGradeConfig(printInfo.Workorder,
                        printInfo.PowerGrade, printInfo.CurrentGrade);
            // This null check covers the lookup in the else branch; the profile above has already
            // returned on null.
            if (nameplateStructure == null)
            {
                printInfo.ErrMsg = "铭牌打印参数获取为空，请先进行配置";
                if (Config.Profile != "大理正信" && Config.Profile != "宿迁正信")
                {
                    printInfo.Result = false;
                }
                return printInfo;
            }
            else if (serInfo.v_family_code.Contains("***"))
            {
                if (nameplateStructure != null)
                {
                   // One profile fills the placeholder from reserved4. The profile handled above
                   // keeps the value it already has. All others use the configuration row's
                   // power_grade, which replaces the value set from serInfo earlier.
                   if(Config.Profile == "衡水英利")
                    {
                        printInfo.FamilyCode = serInfo.v_family_code.Replace("***", nameplateStructure.reserved4); //增加特殊处理
                    }else if (Config.Profile != "蠡县英利")
                    {
                        printInfo.FamilyCode = serInfo.v_family_code.Replace("***", nameplateStructure.power_grade);
                    }
                    
                }
            }
            else
            {
                printInfo.FamilyCode = serInfo.v_family_code;
            }
            // Null or empty electrical values from the configuration row become "".
            printInfo.ISC = string.IsNullOrEmpty(nameplateStructure.isc) ? "" : nameplateStructure.isc;
            printInfo.VPM = string.IsNullOrEmpty(nameplateStructure.vmp) ? "" : nameplateStructure.vmp;
            printInfo.IPM = string.IsNullOrEmpty(nameplateStructure.imp) ? "" : nameplateStructure.imp;
            printInfo.VOC = string.IsNullOrEmpty(nameplateStructure.voc) ? "" : nameplateStructure.voc;            
            // reserved1 is copied as it stands, without the "" substitution that reserved2 to
            // reserved19 get.
            printInfo.reserved1 = nameplateStructure.reserved1;
            // For this profile, reserved1 carries the cell colour for the serial instead, or the
            // fixed "no colour" text when GetSnCellColor returns null.
            if (Config.Profile == "沛县中宇")
            {
                dynamic result = _iAssemblyStatusRepository.GetSnCellColor(serialNbr);
                if (result == null)
                {
                    printInfo.reserved1 = "无颜色";
                }
                else
                    printInfo.reserved1 = result.cellColor;
            }
            printInfo.reserved2 = nameplateStructure.reserved2 == null ? "" : nameplateStructure.reserved2;
            printInfo.reserved3 = nameplateStructure.reserved3 == null ? "" : nameplateStructure.reserved3;
            printInfo.reserved4 = nameplateStructure.reserved4 == null ? "" : nameplateStructure.reserved4;
            printInfo.reserved5 = nameplateStructure.reserved5 == null ? "" : nameplateStructure.reserved5;
            printInfo.reserved6 = nameplateStructure.reserved6 == null ? "" : nameplateStructure.reserved6;
            printInfo.reserved7 = nameplateStructure.reserved7 == null ? "" : nameplateStructure.reserved7;
            printInfo.reserved8 = nameplateStructure.reserved8 == null ? "" : nameplateStructure.reserved8;
            printInfo.reserved9 = nameplateStructure.reserved9 == null ? "" : nameplateStructure.reserved9;
            printInfo.reserved10 = nameplateStructure.reserved10 == null ? "" : nameplateStructure.reserved10;
            printInfo.reserved11 = nameplateStructure.reserved11 == null ? "" : nameplateStructure.reserved11;
            printInfo.reserved12 = nameplateStructure.reserved12 == null ? "" : nameplateStructure.reserved12;
            printInfo.reserved13 = nameplateStructure.reserved13 == null ? "" : nameplateStructure.reserved13;
            printInfo.reserved14 = nameplateStructure.reserved14 == null ? "" : nameplateStructure.reserved14;
            printInfo.reserved15 = nameplateStructure.reserved15 == null ? "" : nameplateStructure.reserved15;
            printInfo.reserved16 = nameplateStructure.reserved16 == null ? "" : nameplateStructure.reserved16;
            printInfo.reserved17 = nameplateStructure.reserved17 == null ? "" : nameplateStructure.reserved17;
            printInfo.reserved18 = nameplateStructure.reserved18 == null ? "" : nameplateStructure.reserved18;
            printInfo.reserved19 = nameplateStructure.reserved19 == null ? "" : nameplateStructure.reserved19;
            // These grade checks set Result to false without an ErrMsg and without returning. The
            // payload is still fully populated, and later steps can still run.
            if (Config.Profile == "衡水英利" && Array.IndexOf(new string[] { "CC", "B", "NG" }, printInfo.FinalGrade) != -1) //查找数组中是否包含这些数
            {
                printInfo.Result = false;
            }
            if (Config.Profile == "天津英利" && printInfo.FinalGrade == "ZF")
            {
                printInfo.Result = false;
            }
            // For this profile, the same OEM customer and SOAP QR code lookup runs late in the
            // flow. oldTime feeds the elapsed-milliseconds figure written to each log entry.
            if (Config.Profile == "昱辉")
            {
                var oldTime = DateTime.Now;
                string wosql = @"SELECT OEMcustomer v_oemcustomer  from mes_main.dbo.wo_mfg  WHERE workorder = '" + serialInfo.workorder?.Replace("'", "''") + "'";
                var wo = _iAssemblyStatusRepository.GetBySQL(wosql);
                dynamic woData = wo != null ? wo.FirstOrDefault() : null;
                if (woData != null && woData.v_oemcustomer == "协鑫")
                {
                    var http_data_Type = "http://www.w3.org/2001/XMLSchema-instance";
                    var http_data_xsd = "http://www.w3.org/2001/XMLSchema";
                    var http_data_targetNamespace = "http://www.fa-software.com";
                    var http_data_soap = "http://schemas.xmlsoap.org/soap/envelope/";
                    string requestString = "<soap:Envelope xmlns:xsi=\"" + http_data_Type + "\" xmlns:xsd = \"" + http_data_xsd +
                                   "\" xmlns:targetNamespace = \"" + http_data_targetNamespace + "\" xmlns:soap = \"" + http_data_soap +
                                   "\"> <soap:Body> <GetQCCodeByLotId xmlns = \"" + http_data_targetNamespace +
                                   "\"> <lotId>" + global::System.Security.SecurityElement.Escape(serialNbr) + "</lotId> <user>203.0.113.12</user> <fab>YUHUI</fab> </GetQCCodeByLotId> </soap:Body> </soap:Envelope> ";
                    HttpClient Client = new HttpClient();
                    Client.Method = HttpMethod.POST;
                    Client.Url = Config.Get("qrcode-service") + "?op=GetQCCodeByLotId";
                    Client.RequestContentType = "text/xml";
                    Client.RequestData = requestString.Bytes();
                    var ex = Client.Send();
                    if (ex != null)
                    {
                        // The failure log records the exception type, message, URL and request
                        // body before the method returns.
                        Logger.Write("GetPrintInfo", "调用客户防伪码接口。", $"耗时 {(DateTime.Now - oldTime).TotalMilliseconds} 毫秒。", ex.GetType(), ex.Message, Client.Url, requestString);
                        printInfo.Result = false;
                        printInfo.ErrMsg = "二维码对接接口报错:" + ex.Message;
                        return printInfo;
                    }
                    //数据返回
                    string data = Client.ResponseData.Text();
                    // On success the raw response is logged before parsing, so it is kept even if
                    // LoadXml below throws.
                    Logger.Write("GetPrintInfo", "调用客户防伪码接口。", $"耗时 {(DateTime.Now - oldTime).TotalMilliseconds} 毫秒。", "OK", Client.Url, requestString, data);
                    global::System.Xml.XmlDocument xml = new global::System.Xml.XmlDocument();
                    //调用LoadXml方法把字符串读入XML实例
                    xml.LoadXml(data);
                    string str = xml.InnerText;
                    if (str == "" || str == null)
                    {
                        printInfo.Result = false;
                        printInfo.ErrMsg = "二维码对接接口获取数据为空";
                        return printInfo;
                    }
                    printInfo.qrcode_string = str;
                }
            }
            if (Config.Profile == "昱辉")
            {
                Logger.Write("GetPrintInfo", "开始判断工单是否绑定二维码池。", $"序列号 {serialNbr}。");
                // The work order attribute with Code "security_code_pool" names the pool. Its
                // Value is the key passed to GetSecurityCodeInfo, and ValueDesc is used only in
                // error messages.
                var codePool = _woAttributeDataRepository.GetAttributeDataByWo(serialInfo.workorder).Find(x => x.Code=="security_code_pool");
                if (codePool.NotNull())
                {
                    Logger.Write("GetPrintInfo", $"工单{serialInfo.workorder}维护防伪码池信息{codePool.Value},开始获取二维码信息。", $"序列号 {serialNbr}。");
                    var contents = _securityCodeItemRepository.GetSecurityCodeInfo(codePool.Value);
                    if (contents.Count() > 0)
                    { 
                        // The pool must still hold at least one unbound item, unless this
                        // serial is already bound. Otherwise the exhausted-pool error below is
                        // returned.
                        if (contents.Where(x => x.serial_nbr == "" || x.serial_nbr == null || x.serial_nbr == serialNbr)
                                    .Count() > 0)
                        {
                            security_code_item security_Code_Item = new security_code_item();

                            // An item already bound to this serial is reused, so a reprint gets
                            // the same code. Its bind_time is still refreshed.
                            var content = contents.Find(x => x.serial_nbr == serialNbr);
                            if (content.NotNull())
                            {
                                printInfo.qrcode_string =  content.content;
                                security_Code_Item = content;
                                security_Code_Item.serial_nbr = serialNbr;
                                security_Code_Item.bind_time = DateTime.Now;
                               
                            }
                            else
                            {
                                // First cannot fail here. The count above included unbound items
                                // or this serial's item, and this serial's item was not found, so
                                // at least one unbound item remains.
                                var nextContent = contents.Where(x => x.serial_nbr == "" || x.serial_nbr == null).First();
                                printInfo.qrcode_string = nextContent.content;
                                security_Code_Item = nextContent;
                                security_Code_Item.serial_nbr = serialNbr;
                                security_Code_Item.bind_time = DateTime.Now;
                            }
                            // The binding is persisted through UpdateBindTime. A false return
                            // stops with Result set to false and names the item's aiid. A code
                            // taken from the pool replaces any qrcode_string set by the SOAP step
                            // above.
                            if (!_securityCodeItemRepository.UpdateBindTime(security_Code_Item))
                            {
                                printInfo.Result = false;
                                printInfo.ErrMsg = $"组件序列号{serialNbr}更新二维码池{security_Code_Item.aiid}失败，请联系管理员！";
                                return printInfo;
                            }
                        }
                        else
                        {
                            printInfo.Result = false;
                            printInfo.ErrMsg = "二维码池" + codePool.ValueDesc + "维护的二维码信息已经被使用完成，请继续维护！";
                            return printInfo;
                        }
                    }
                    else
                    {
                        printInfo.Result = false;
                        printInfo.ErrMsg = "二维码池" + codePool.ValueDesc + "未维护二维码信息！";
                        return printInfo;
                    }
                }
                else
                {
                    // A work order without a pool is only logged, and qrcode_string keeps whatever
                    // value it already had.
                    Logger.Write("GetPrintInfo", $"工单{serialInfo.workorder}未维护二维码池信息。", $"序列号 {serialNbr}。");
                }
            }
            // On reaching this point, Result reflects only the non-returning checks above, such as
            // the grade rules or the missing attributes of one profile.
            return printInfo;
        }

    }
}

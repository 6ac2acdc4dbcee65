using System;
using System.Linq;
using System.Linq.Expressions;
using AutoMapper;
using FluentValidation.Results;
using Newtonsoft.Json;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Domain;
using WebMes_L8.Infrastructure.Entity;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.Dravafen;
using dynamic = System.Dynamic;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using Regex = System.Text.RegularExpressions.Regex;
using Apewer.Source;
using DateTime = System.DateTime;
using Environment = System.Environment;
using Microsoft.Extensions.Logging;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.Interfaces;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public partial class WeldingService : IWeldingService
    {
        public string ReprintPallet(ReprintPalletModel model, string user, out ReprintReturnModel returnModel)
        {
            var res = "";
            // Created before any check so the out parameter is assigned on every return path. Even
            // early failures hand back the template code.
            returnModel = new ReprintReturnModel();
            returnModel.TemplateCode = model.TemplateCode;
            ReprintPalletModelValidator reprintPalletModelValidator = new ReprintPalletModelValidator();
            ValidationResult validation = reprintPalletModelValidator.Validate(model);
            if (!validation.IsValid)
            {
                // Only the first validation error is reported.
                return validation.Errors[0].ErrorMessage;
            }

            var palletData = _packPalletsRepository.QuerySingle(it => it.pallet_nbr == model.PalletNbr);
            if (palletData == null)
            {
                return Lang.KH2(131394L, "获取托盘号信息失败");
            }

            // Status 0 marks a pallet that is not yet sealed, and such pallets cannot be
            // reprinted.
            if (palletData.pallet_status==0)
            {
                return Lang.KH2(131395L, "此托盘号尚未封箱");
            }

            var woInfo= _workOrderRepository.QuerySingle(it => it.workorder == palletData.workorder);
            if (woInfo == null)
            {
                return Lang.KH2(130184L, "获取工单【{0}】信息失败", palletData.workorder);
            }

            var siteInstance = _dfInstanceAttributeRepository.QuerySingle(it => it.attribute_name == "PLANT_NAME");
            if (siteInstance == null)
            {
                return Lang.KH2(131397L, "获取用户信息失败");
            }

            //根据客户不同按照对应的sp拼接外箱条码
            if (Config.Profile != "telnorio")
            {
                if (siteInstance.attribute_name == "BRILALOR")
                {
                    if (woInfo.customer == siteInstance.attribute_name && woInfo.OEMcustomer != "JA" && woInfo.OEMcustomer != "JK")
                    {
                        //根据托盘号调用存储过程获取外箱标签数据
                        object data = _assemblyStatusRepository.ExecSpMarkLabelZx(model.PalletNbr);
                        var result = JsonConvert.SerializeObject(data);
                        //正则解析
                        System.Text.RegularExpressions.Regex re = new Regex(@"""Column1"":""(\S*)""}]");
                        var closingSn = re.Match(result);
                        returnModel.PrintText = closingSn.Groups[1].Value;
                    }
                    else
                    {
                        //根据托盘号调用存储过程获取外箱标签数据
                        object data = _assemblyStatusRepository.ExecSpMarkLabelOem(model.PalletNbr);
                        var result = JsonConvert.SerializeObject(data);
                        //正则解析
                        System.Text.RegularExpressions.Regex re = new Regex(@"""Column1"":""(\S*)""}]");
                        var closingSn = re.Match(result);
                        returnModel.PrintText = closingSn.Groups[1].Value;
                    }
                }
                else if (woInfo.customer == siteInstance.attribute_name)
                {
                    //根据托盘号调用存储过程获取外箱标签数据
                    object data = _assemblyStatusRepository.ExecSpMarkLabelJy(model.PalletNbr);
                    var result = JsonConvert.SerializeObject(data);
                    //正则解析
                    System.Text.RegularExpressions.Regex re = new Regex(@"""Column1"":""(\S*)""}]");
                    var closingSn = re.Match(result);
                    returnModel.PrintText = closingSn.Groups[1].Value;
                }
                else
                {
                    _logger.LogInformation("参数：" + model.PalletNbr);
                    returnModel.PrintText = _contractPackService.GetPrintData(model.PalletNbr);
                    _logger.LogInformation("WeldingService: " + returnModel.PrintText);
                }
            }
            else
            {
                if (woInfo.customer.Contains("BRILALOR"))
                {
                    var data = (_assemblyStatusRepository.ExecSpMarkLabelJy(model.PalletNbr)).Table;
                    Query query = new Apewer.Source.Query(data);
                    // Takes the first column of the first row, and turns a null into an empty
                    // string so the Replace calls below work.
                    string S = query.Text(0, 0) ?? "";

                    returnModel.PrintText = S;
                }
                else
                {
                    var data = (_assemblyStatusRepository.ExecSpMarkLabelOem(model.PalletNbr)).Table;
                    Query query = new Apewer.Source.Query(data);
                    string S = query.Text(0, 0) ?? "";

                    returnModel.PrintText = S;
                }
            }
            _logger.LogInformation("4获取值：" + returnModel.PrintText);

            var styleList = GetPrintProductData(model.PalletNbr);
            var pack_pallets = _contractPackService.GetPack_Pallets(model.PalletNbr, "");
            if (Config.Profile == "norvanix")
            {
                string part_no = pack_pallets.product_code;
                string lot_batch_no = model.PalletNbr;
                string quantity = pack_pallets.pallet_qty.ToString();
                // Builds one CSV-style quoted field with inner quotes doubled and quantity left
                // unquoted. For part_no P1, pallet PL1 and quantity 10 it yields
                // "{""part_no"":""P1"",""lot_batch_no"":""PL1"",""wdr"":""*"",""quantity"":10}".
                string wdr = @"""{""""part_no"""":""""" + part_no + @""""""",""""lot_batch_no"""":""""" + lot_batch_no + @""""""",""""wdr"""":""""*"""""",""""quantity"""":"+ quantity + @"}""";
                // Norvanix layout is an empty first field, then the wdr field, then the style
                // list, then the label text. The Replace pass turns each ",,," into "," and strips
                // every "OK-".
                returnModel.PrintText = "," + wdr + "," + styleList + returnModel.PrintText.Replace(",,,", ",").Replace("OK-", "");
            }
            else
            {
                // Other profiles leave the first two fields empty. PrintText must be non-null
                // here, because Replace is called on it outside the try block.
                returnModel.PrintText = ",," + styleList + returnModel.PrintText.Replace(",,,", ",").Replace("OK-", "");
            }

            #region 特殊处理
            if (Config.Profile == "telnorio")
            {
                if (returnModel.PrintText.Contains("OK-"))
                {
                    returnModel.PrintText = returnModel.PrintText.Replace("OK-", "");
                }
            }
            else
            {
                // The service is disposed as soon as the Dravafen check is done.
                using (DravafenService service = new DravafenService())
                {
                    if (service.PalletRequired(model.PalletNbr))
                    {
                        DravafenPallet pallet = service.GetPalletByPalletNbr(palletData);
                        // The QR code text is added only when pack_pallets is not null.
                        if (!pack_pallets.IsNull()) returnModel.PrintText = pallet.qrcode_text + ",," + styleList + returnModel.PrintText.Replace(",,,", ",").Replace("OK-", "");
                        // Only the prironia profile tells the caller to change the module name and
                        // passes back the pallet data.
                        if (Config.Profile == "prironia")
                        {
                            returnModel.changeModuleName = true;
                            returnModel.palletInfo = pack_pallets;
                        }
                    }
                }
            }
            #endregion
            _logger.LogInformation("5获取值：" + returnModel.PrintText);
            // The reprint record is written only after the label text is built, so any earlier
            // failure leaves no record.
            try
            {
                _unitOfWork.BeginTran();

                ReprintRecord newData = new ReprintRecord()
                {
                    PalletNbr = model.PalletNbr,
                    MarkLabel = model.TemplateCode,
                    ReprintTime = DateTime.Now,
                    ReprintUser = user,
                    ReprintComputer = "",
                    ReprintReason = model.ReprintReason
                };
                // A failed insert rolls back and returns a message, and PrintText stays filled.
                // Callers must treat any non-empty return value as failure.
                if (!_reprintRecordRepository.AddSingleBool(newData))
                {
                    _unitOfWork.RollBackTran();
                    return Lang.KH2(131411L, "补打记录插入失败");

                }

                _unitOfWork.CommitTran();
            }
            catch (Exception e)
            {
                _unitOfWork.RollBackTran();
                _logger.LogError(e, e.Message + "--" + e.StackTrace);
                res = Lang.KH2(130666L, "执行异常");
            }
            // An empty string means success.
            return res;
        }
    }
}

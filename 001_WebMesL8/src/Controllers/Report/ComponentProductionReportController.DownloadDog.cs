/*
 * Builds a download list for EL images. It first checks the query, then loads the FTPSetting rows
 * and the EL rows that match the query. For each row it works out two things: an HTTP source URL
 * and a relative target path under one timestamped folder, so a client can fetch and pack the
 * files. Rows are grouped by the barcode type named in the request. Rows with no image path, or
 * with no server they can be mapped to, are left out.
 */
using Apewer;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using NPOI.HSSF.Util;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using WebMes_L8.Domain;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Controllers.Report
{
    /// <summary>
    /// 组件生产报表（收集数据端接收）
    /// </summary>
    public partial class ComponentProductionReportController : BaseController
    {
        [HttpPost("api/report/ELReportDownByDownloadDog")]
        public async Task<IActionResult> ELReportDownByDownloadDog(GetELReportModel model)
        {
            try
            {
                //接口调用正常接收日志
                ApiLog.Received("api/report/ELReportDownByDownloadDog", "EL数据下载条件:" + JsonConvert.SerializeObject(model), "1", "");
                // Validation runs before the empty-condition check, but its result is only read
                // after that check, so an empty query gets the "enter conditions" message first.
                var validator = new GetELReportModelValidator();
                var results = validator.Validate(model);
                if (String.IsNullOrEmpty(model.inputSerials) && String.IsNullOrEmpty(model.startTime) && String.IsNullOrEmpty(model.endTime))
                {
                    return Failure(Lang.KH2(80249, "请输入查询条件"));
                }
                if (results.IsValid == false)
                {
                    return Failure(results.Errors[0].ErrorMessage);
                }
                var ftpSetting = _ielTestDataService.GetFtpSetting();
                // The FTPSetting rows are needed to resolve hosts, and the response reads the
                // first row, so an empty table stops the request here.
                if (ftpSetting.Count == 0)
                {
                    return Failure(Lang.KH2(130602, "未获取服务器配置数据，请检查FTPSetting表"));
                }
                string[] serials;
                // Carriage returns are stripped first, so the split effectively breaks on newlines
                // only. Each entry is trimmed and duplicates are removed.
                var instring = (model.inputSerials ?? "").Trim().Replace("\r", "");
                serials = instring.Split(new char[2] { '\r', '\n' }).Select(x => x.ToTrim()).Distinct();

                //接口调用正常返回日志
                ApiLog.Received("api/report/ELReportDownByDownloadDog", JsonConvert.SerializeObject(model), "1", "得到查询组件数量" + serials.Length);
                if (serials.IsEmpty())
                {
                    return Failure("没有指定有效的组件序列号。");
                }
                // Single quotes are doubled and entries are joined with "', '". For example
                // ["A1","B'2"] gives A1', 'B''2, with no outer quotes added here.
                string quotedSerials = string.Join("', '", serials.Select(x => x.Replace("'", "''")));
                ELData[] elRows = _componentProductionReportService.GetELInfor(model.elType, model.elSource, model.isList, quotedSerials, model.barcodeType, model.isDelegate, model.startTime, model.endTime, model.wksid);

                //接口调用正常返回日志
                ApiLog.Received("api/report/ELReportDownByDownloadDog", JsonConvert.SerializeObject(model), "1", ",得到EL下载数据数量:" + elRows.Length);
                // When no serials were typed, the loop keys become the distinct serial numbers
                // found in the returned rows.
                if (instring.IsEmpty())
                {
                    serials = elRows.Select(x => x.serial_nbr.ToTrim()).Distinct().ToArray();
                }
                List<ELData> elList = elRows.ToList();
                // Every file in one response shares this backslash-separated root, stamped to the
                // second.
                string parentpath = "EL下载\\EL_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                List<ELdownloaddogModel> lst = new List<ELdownloaddogModel>();
                List<string> listpath = new List<string>();
                foreach (var ser in serials)
                {
                    var models = new List<ELData>();
                    // Each barcode type compares the key against a different row field, ignoring
                    // case. An unrecognised type leaves the list empty, so that key yields
                    // nothing.
                    if (model.barcodeType == "SERIAL")
                    {
                        models = elList.FindAll(s => s.serial_nbr.ToLower() == ser.ToLower());
                    }
                    if (model.barcodeType == "PALLET")
                    {
                        models = elList.FindAll(s => s.pallet_nbr.ToLower() == ser.ToLower());
                    }
                    if (model.barcodeType == "CONTAINER")
                    {
                        models = elList.FindAll(s => s.container_nbr.ToLower() == ser.ToLower());
                    }
                    // WMSCONTAINER matches on container_nbr like CONTAINER, but unlike CONTAINER
                    // it gets no container folder below.
                    if (model.barcodeType == "WMSCONTAINER")
                    {
                        models = elList.FindAll(s => s.container_nbr.ToLower() == ser.ToLower());
                    }
                    if (model.barcodeType == "CHKNBR")
                    {
                        // For CHKNBR every key takes the whole result set, so with several keys
                        // the same rows repeat and the duplicate suffixing below applies.
                        models = elList;
                    }
                    if (model.barcodeType == "WO")
                    {
                        models = elList.FindAll(s => s.workorder.ToLower() == ser.ToLower());
                    }
                    foreach (var item in models)
                    {
                        string newpath;
                        string path = item.el_path;
                        if (string.IsNullOrEmpty(path))
                        {
                            continue;
                        }
                        newpath = parentpath;
                        // Keeps the text after the last '/'. For example "/el/batch7/x.jpg" gives
                        // "x.jpg".
                        string filename = path.Substring(path.LastIndexOf('/')).Replace("/", "");
                        if (!string.IsNullOrEmpty(item.container_nbr) && model.barcodeType == "CONTAINER")
                        {
                            newpath = newpath + "\\" + item.container_nbr.Trim();
                        }
                        // Pallet folders are nested under the container folder when the type is
                        // CONTAINER, which gives root\container\pallet\file.
                        if (!string.IsNullOrEmpty(item.pallet_nbr))
                        {
                            if (model.barcodeType == "PALLET" || model.barcodeType == "CONTAINER")
                            {
                                newpath = newpath + "\\" + item.pallet_nbr.Trim();
                            }
                        }
                        if (!string.IsNullOrEmpty(item.workorder) && model.barcodeType == "WO")
                        {
                            newpath = newpath + "\\" + item.workorder.Trim();
                        }
                        if (Config.Profile == "taltevel")
                        {
                            // Under this profile the second-to-last URL segment becomes an extra
                            // folder. For "/el/batch7/x.jpg" that is "batch7".
                            string createTime = path.Split('/')[path.Split('/').Length - 2];
                            newpath = newpath + "\\" + createTime + "";
                        }
                        newpath = newpath + "\\" + filename;
                        // Each segment is URL-encoded separately, so the slashes survive. '+' is
                        // turned into %20 so that spaces stay valid in the path.
                        var newshareaddress = string.Join("/", path.Split('/').Select(x => x.EncodeUrl().Replace("+", "%20")).ToArray());
                        newshareaddress = TextUtility.AssureStarts(newshareaddress, "/", true);
                        string onlyftpport = "";
                        // An ELHTTPPORT row overrides the host for every file. An Address of "" or
                        // "-" counts as unset, yet its port is still appended.
                        var onlyftp = ftpSetting.Find(s => s.Sort == "ELHTTPPORT");
                        string onlyftpaddr = null;
                        if (onlyftp != null)
                        {
                            onlyftpaddr = onlyftp.Address as string;
                            if (onlyftpaddr == "" || onlyftpaddr == "-")
                            {
                                onlyftpaddr = null;
                            }
                            onlyftpport = ":" + onlyftp.Port;
                        }

                        var processFtp = ftpSetting.Find(s => s.Sort == item.process_code);
                        // Without an override host, the row's process_code must match a Sort
                        // value, or the file is skipped.
                        if (onlyftpaddr == null && processFtp == null) continue;

                        //本地下载是一个路径，用于打包
                        string url = "http://" + (onlyftpaddr == null ? processFtp.Address : onlyftpaddr) + onlyftpport + newshareaddress;
                        // cout counts the earlier files that have the same target path. The first
                        // file gets 0 and keeps its name; the second gets 1, so "x.jpg" becomes
                        // "x-1.jpg".
                        var samePaths = listpath.FindAll(s => s == newpath);
                        int? cout = samePaths?.Count;
                        listpath.Add(newpath);
                        if (cout != 0)
                        {
                            newpath = newpath.Replace(".", "-" + cout + ".");
                        }
                        ELdownloaddogModel elmodel = new ELdownloaddogModel();
                        elmodel.url = url;
                        // Size is always sent as 0; no file is measured here.
                        elmodel.size = 0;
                        elmodel.path = newpath;
                        lst.Add(elmodel);

                    }
                }
                // address comes from the first FTPSetting row, which the count check above
                // guarantees exists.
                var res = new
                {
                    data = lst,
                    address = ftpSetting[0].Address
                };
                return Success(res);
            }
            catch (Exception e)
            {
                throw;
            }

        }


    }
}

/*
 * Builds a download list for EL images from a multi-line list of serial, pallet, container or
 * work-order numbers, or from a time range alone. The request is validated and the FTPSetting rows
 * are loaded before the report service is queried. The returned rows are grouped by input value
 * according to barcodeType. Each row with an el_path becomes one entry: a local archive path under
 * a timestamped folder, and an HTTP URL whose host and port come from FTPSetting. Repeated local
 * paths are numbered so entries stay distinct, and the response also carries the first FTPSetting
 * address.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using MediatR;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System.Data.Common;
using WebMes_L8.Domain.Validator;
using System.Web;

namespace WebMes_L8.Controllers.Report
{
    public partial class ComponentProductionReportController : BaseController
    {
        /// <summary>
        /// 获取EL清单数据(多个序列号或工单)
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        [HttpPost("api/report/ELReportMultipleDownByDownloadDog")]
        public async Task<IActionResult> ELReportMultipleDownByDownloadDog(GetELReportMultipleModel model)
        {

            try
            {
                ApiLog.Received("api/report/ELReportMultipleDownByDownloadDog", "EL数据下载条件:" + Newtonsoft.Json.JsonConvert.SerializeObject(model), "1", "");

                var validator = new GetELReportMultipleValidator();
                var result = validator.Validate(model);

                // A request with no serials and no time range is rejected before any validator
                // error is reported.
                if (string.IsNullOrEmpty(model.inputSerials) && string.IsNullOrEmpty(model.startTime) && string.IsNullOrEmpty(model.endTime))
                {
                    return Failure(Lang.KH2(80249, "请输入查询条件"));
                }

                if (!result.IsValid)
                {
                    return Failure(result.Errors[0].ErrorMessage);
                }

                var ftpSetting = _ielTestDataService.GetFtpSetting();

                // Every later URL needs an FTPSetting host, and the response reads the first row,
                // so an empty table stops the request here.
                if (ftpSetting.Count == 0)
                {
                    return Failure(Lang.KH2(130602, "未获取服务器配置数据，请检查FTPSetting表"));
                }

                // Carriage returns are removed first, so both CRLF and LF input split into one
                // value per line.
                var inputText = (model.inputSerials ?? "").Trim().Replace("\r", "");
                string[] serials = inputText.Split(new char[] { '\r', '\n' }).Select(x => x.ToTrim()).Distinct();
                ApiLog.Received("api/report/ELReportMultipleDownByDownloadDog", Newtonsoft.Json.JsonConvert.SerializeObject(model), "1", "得到查询组件数量" + serials.Length);

                if (serials.IsEmpty())
                {
                    return Failure("没有指定有效的组件序列号。");
                }
                // The values are joined with "', '" and nothing inside them is changed, and no
                // outer quotes are added. For example, a and b become a', 'b.
                string input = string.Join("', '", serials);

                var listdata = _componentProductionReportService.GetELInforMultiple(model.elType, model.elSource, model.isList,
                   input, model.barcodeType, model.isDelegate, model.startTime, model.endTime, model.wksid, model.matchPrefix);

                ApiLog.Received("api/report/ELReportMultipleDownByDownloadDog", Newtonsoft.Json.JsonConvert.SerializeObject(model), "1", ",得到EL下载数据数量:" + listdata.Length);


                // Without input values the loop below would have nothing to group by, so the list
                // is taken from the returned rows instead.
                if (inputText.IsEmpty())
                {
                    //若输入条件为产线、开始结束时间，需找到对应组件序列号
                    serials = listdata.Select(x => x.serial_nbr.ToTrim()).Distinct().ToArray();

                }

                List<ELData> alllist = listdata.ToList();


                // The folder name carries the local time to the second, as EL_yyyyMMddHHmmss.
                string newdir = @"EL下载\EL_" + DateTime.Now.ToString("yyyyMMddHHmmss");

                List<ELdownloaddogModel> listurl = new List<ELdownloaddogModel>();
                List<string> path_list = new List<string>();

                foreach (var ser in serials)
                {

                    var list = new List<ELData>();


                    if (model.barcodeType == "SERIAL")
                    {
                        list = alllist.FindAll(s => s.serial_nbr.ToLower() == ser.ToLower());
                    }
                    if (model.barcodeType == "PALLET")
                    {
                        list = alllist.FindAll(s => s.pallet_nbr.ToLower() == ser.ToLower());
                    }
                    if (model.barcodeType == "CONTAINER")
                    {
                        list = alllist.FindAll(s => s.container_nbr.ToLower() == ser.ToLower());
                    }
                    if (model.barcodeType == "WMSCONTAINER")
                    {
                        list = alllist.FindAll(s => s.container_nbr.ToLower() == ser.ToLower());
                    }
                    // Every row is added once for each input value, and the repeats are then
                    // numbered by the duplicate-path step below.
                    if (model.barcodeType == "CHKNBR")
                    {
                        list = alllist;
                    }
                    if (model.barcodeType == "WO")
                    {
                        list = alllist.FindAll(s => s.workorder.ToLower() == ser.ToLower());
                    }
                    foreach (var el in list)
                    {

                        string newpath;

                        string fullpath = el.el_path;

                        if (!string.IsNullOrEmpty(fullpath))
                        {
                            // Each entry starts with a folder named by the row's process code, and
                            // the barcode-type folders nest under it.
                            newpath = newdir + "\\" + el.process_code;

                            // el_path must contain a '/'. The file name is the text after the last
                            // one.
                            var fileName = fullpath.Substring(fullpath.LastIndexOf('/')).Replace("/", "");

                            if (!string.IsNullOrEmpty(el.container_nbr) && model.barcodeType == "CONTAINER")
                            {
                                newpath += "\\" + el.container_nbr.Trim();
                            }

                            if (!string.IsNullOrEmpty(el.pallet_nbr))
                            {
                                if (model.barcodeType == "PALLET" || model.barcodeType == "CONTAINER")
                                {
                                    newpath += "\\" + el.pallet_nbr.Trim();
                                }
                            }

                            if (!string.IsNullOrEmpty(el.workorder))
                            {
                                if (model.barcodeType == "WO")
                                {
                                    newpath += "\\" + el.workorder.Trim();
                                }
                            }
                            //该站点工位与子文件夹的文件名相同，目录重名
                            if (Config.Profile == "taltevel")
                            {
                                // The parent folder of el_path becomes a subfolder, so
                                // "/a/b/c.jpg" adds "b".
                                string dirName = fullpath.Split('/')[fullpath.Split('/').Length - 2];
                                newpath += "\\" + dirName;
                            }
                            newpath = newpath + "\\" + fileName;

                            // Segments are encoded one by one so that '/' stays a separator. A '+'
                            // in the encoded text becomes %20.
                            string sharePath = string.Join("/", fullpath.Split('/').Select(x => x.EncodeUrl().Replace("+", "%20")).ToArray());
                            sharePath = sharePath.AssureStarts(@"/");

                            string Port = "";

                            // An ELHTTPPORT row supplies the port for every image. Its address
                            // replaces the per-process host unless it is "" or "-", and the port
                            // is still used in that case.
                            var ftp = ftpSetting.Find(s => s.Sort == "ELHTTPPORT");

                            string Address = null;

                            if (ftp != null)
                            {
                                Address = ftp.Address as string;
                                if (Address == "" || Address == "-")
                                {
                                    Address = null;
                                }
                                Port = ":" + ftp.Port;
                            }

                            var processFtp = ftpSetting.Find(s => s.Sort == el.process_code);
                            // Without a usable ELHTTPPORT address, a row whose Sort equals the
                            // row's process_code must supply the host. Otherwise the image is
                            // skipped.
                            if (Address == null && processFtp == null) continue;

                            //将项目号和子文件夹名称拼接为URL

                            var downURL = "http://" + (Address ?? processFtp.Address) + Port + sharePath;

                            //是否有相同工位的文件，并添加编号

                            var filter = path_list.FindAll(s => s == newpath);
                            // This counts the earlier identical paths. Replace inserts the count
                            // before every '.' in the path, so the second "x.jpg" becomes
                            // "x-1.jpg" and the third becomes "x-2.jpg".
                            int? samePathCount = filter?.Count;
                            // The unnumbered path is recorded before the rename, so later
                            // duplicates are counted against the original name.
                            path_list.Add(newpath);


                            if (samePathCount != 0)
                            {
                                newpath = newpath.Replace(".", "-" + samePathCount + ".");
                            }

                            ELdownloaddogModel elModel = new ELdownloaddogModel();
                            {
                                elModel.url = downURL;
                                // The size is always sent as 0.
                                elModel.size = 0;
                                elModel.path = newpath;
                            };

                            listurl.Add(elModel);


                        }
                    }
                }

                // ftpSetting[0] exists, since an empty table was rejected above.
                return Success(new { data = listurl, address = ftpSetting[0].Address });
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}

/*
 * Builds zip archives of EL images pulled over FTP for a list of barcodes, and also serves Excel
 * template downloads, turns typed lists into Excel workbooks, and forwards IV imports and image
 * verdicts to the report service. The three EL actions share one pipeline: validate the model,
 * load the FTP settings, split the input into one barcode per line, query EL rows once, pick each
 * barcode's rows by barcode type, download each image into a timestamped folder under the
 * application base directory, zip that folder, delete it, and return the zip from memory.
 * DownloadFile is the shared FTP fetch; it logs and swallows its errors, so one failed image does
 * not stop the archive.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Apewer;
using AutoMapper;
using FluentValidation;
using MediatR;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using OfficeOpenXml;
using WebMes_L8.Application.Commands;
using WebMes_L8.Application.Queries;
using WebMes_L8.Application.Services;
using WebMes_L8.Application.Services.IService.IReport;
using WebMes_L8.Core.Entity.Base;
using WebMes_L8.Core.Entity.Setting;
using WebMes_L8.Core.IService.IBaseService;
using WebMes_L8.Core.IService.ICoreService;
using WebMes_L8.Core.IService.ISettingService;
using WebMes_L8.Core.IService.Report;
using WebMes_L8.Core.IService.UOW;
using WebMes_L8.Core.Service.KH.DataBase.SQLServerProvider;
using WebMes_L8.Core.Service.KH.DataBase.SQLServerProvider.SQLBuilder;
using WebMes_L8.Domain.Entities.History;
using WebMes_L8.Domain.Entities.Production;
using WebMes_L8.Domain.Helper;
using WebMes_L8.Domain.Request.Production;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.Validator;
using WebMes_L8.Infrastructure.EntityFrameworkCore;
using WebMes_L8.Infrastructure.Helper;
using WebMes_L8.Infrastructure.Services.ICoreService;
using WebMes_L8.Application.Services.IService.IEL;

namespace WebMes_L8.Controllers.Report
{
    /// <summary>
    /// 组件报表
    /// </summary>
    public partial class ComponentProductionReportController : BaseController
    {
        /// <summary>
        /// 需求号：202504130982 1.【EL、PL 数据导出】需要根据FTP 配置信息，支持多 FTP 位置ID  2025/04/16
        /// EL下载
        /// </summary>
        [HttpPost("api/report/ELReportDown")]
        public async Task<IActionResult> GetELInfoDown(GetELReportModel model)
        {
            try
            {
                // Only the first validation error is sent back, even when several rules fail.
                var validator = new GetELReportModelValidator();
                var result = validator.Validate(model);
                if (!result.IsValid)
                {
                    return Failure(result.Errors[0].ErrorMessage);
                }

                // An empty settings list ends the request before any folder is created. Each EL
                // row later picks its FTP server by matching the setting's Sort to the row's
                // process_code.
                var ftpSettings = _ielTestDataService.GetFtpSetting();
                if(ftpSettings.Count == 0)
                {
                    return Failure(Lang.KH2(130602L, "未获取服务器配置数据，请检查FTPSetting表"));
                }
                

                // Example: "A\r\nB\n" is trimmed to "A\r\nB", loses the "\r" to give "A\nB", and
                // splits into ["A","B"]; serials becomes "A','B", one string with the barcodes
                // joined for the service query.
                string str = model.inputSerials.Trim().Replace("\r", "");
                string[] sArray = str.Split("\n");
                string serials = str.Replace("\n", "','");
                //获取文件存储目录
                string path = AppDomain.CurrentDomain.BaseDirectory;
                // The service is queried once for all barcodes; the result is made a List so each
                // barcode can be matched with FindAll in memory.
                List<ELData> list = _componentProductionReportService.GetELInfor(model.elType, model.elSource, model.isList, serials, model.barcodeType, model.isDelegate, model.startTime, model.endTime, model.wksid).ToList();
                //添加文件夹
                string folderPath = path + @"EL下载\EL_" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
               
                // Each input line is one barcode; a blank line gives an empty barcode, which
                // matches no row for the typed lookups.
                foreach (string ser in sArray)
                {
                    var a = folderPath + @"\" + ser + @"\";
                    var itemList = new List<ELData>();
                    // The type checks are separate ifs, but at most one matches. An unknown
                    // barcode type leaves itemList empty, so nothing is downloaded for that line.
                    if (model.barcodeType == "SERIAL")
                    {
                        itemList = list.FindAll(s => s.serial_nbr == ser);
                    }
                    if (model.barcodeType == "PALLET")
                    {
                        itemList = list.FindAll(s => s.pallet_nbr == ser);
                    }
                    if (model.barcodeType == "CONTAINER")
                    {
                        itemList = list.FindAll(s => s.container_nbr == ser);
                    }
                    // WMSCONTAINER matches on container_nbr, the same field as CONTAINER.
                    if (model.barcodeType == "WMSCONTAINER")
                    {
                        itemList = list.FindAll(s => s.container_nbr == ser);
                    }
                    if (model.barcodeType == "CHKNBR")
                    {
                        // CHKNBR takes every queried row for each input line, so with two lines
                        // the same images are fetched into both barcode folders.
                        itemList = list;
                    }
                    foreach(var item in itemList)
                    {
                        string el_path = item.el_path;
                        if (!string.IsNullOrEmpty(el_path))
                        {
                            // Keeps the text after the last '/', e.g. "dir/sub/X.bmp" gives
                            // "X.bmp". A path with no '/' makes LastIndexOf return -1 and
                            // Substring throw, which the catch below rethrows.
                            string filename = el_path.Substring(el_path.LastIndexOf('/')).Replace("/", "");
                            string destinationPath = folderPath + @"\download\" + ser + @"\" +  filename;
                            string withdownload = folderPath + @"\download\" + ser;
                          
                            
                            if (!Directory.Exists(withdownload))
                            {
                                Directory.CreateDirectory(withdownload);
                            }
                            
                            // A row whose process_code has no matching FTP setting is skipped
                            // without error.
                            var ftp = ftpSettings.Find(s => s.Sort == item.process_code);
                            if (ftp == null) continue;
                            // The FTP URL is the setting's Address followed by el_path;
                            // credentials come from the same setting.
                            DownloadFile(destinationPath, "ftp://" + ftp.Address + el_path, ftp.Address, ftp.Account, ftp.Password);
                        }
                    }
                }
                // The archive name carries a second-resolution timestamp and is written beside the
                // staging folder under the base directory.
                string remotePath = path + @"EL下载\ELDown" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";//压缩路径
               
                #region V2.4.10.7 EL下载WEB和客户端修改--20250319

                // The staging folder is zipped first and deleted only afterwards; the zip file
                // itself is left on disk.
                new ZipClass().ZipFileFromDirectory(folderPath, remotePath,3);

                // 删除文件夹
                if(Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }
               
                #endregion

                // The zip is copied fully into memory and rewound to position 0 so File reads it
                // from the start. The MemoryStream is not disposed here because the returned
                // result reads and disposes it, while the FileStream closes when the using block
                // ends.
                MemoryStream memoryStream = new MemoryStream();
                using (FileStream stream = new FileStream(remotePath, FileMode.Open))
                {
                    await stream.CopyToAsync(memoryStream);
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    return File(memoryStream, "application/zip");
                    
                }
            }
            catch (Exception e)
            {
                // Any exception is rethrown unchanged, so these actions never produce the generic
                // Failure response; the error reaches the framework instead.
                throw;
            }
           
        }

        /// <summary>
        /// 需求号：202504151077 2.【EL、PL 数据导出】需要根据FTP配置表优化，改用-下载狗工具下载  2025/04/21
        /// EL下载 -使用文件下载狗下载
        /// </summary>
        [HttpPost("api/report/ELReportDownByDownloadDog")]
        public async Task<IActionResult> GetELInfoDownByDownloadDog(GetELReportModel model)
        {
           
            try
            {
           
                // Same pipeline as GetELInfoDown; it differs in the failure text call and in
                // creating an extra folder per barcode.
                var validator = new GetELReportModelValidator();
                var result = validator.Validate(model);
                if (!result.IsValid)
                {
                    return Failure(result.Errors[0].ErrorMessage);
                }
              
                var ftpSettings = _ielTestDataService.GetFtpSetting();
                if (ftpSettings.Count == 0)
                {
                    // This variant passes only the literal to Lang.KH1 rather than a key with a
                    // fallback.
                    return Failure(Lang.KH1("未获取服务器配置数据，请检查FTPSetting表"));
                }

                string str = model.inputSerials.Trim().Replace("\r", "");
                string[] sArray = str.Split("\n");

                string serials = str.Replace("\n", "','");
         
                //获取文件存储目录
                string path = AppDomain.CurrentDomain.BaseDirectory;
         
                List<ELData> list = _componentProductionReportService.GetELInfor(model.elType, model.elSource, model.isList, serials, model.barcodeType, model.isDelegate, model.startTime, model.endTime, model.wksid).ToList();
                //添加文件夹
                string folderName = "EL_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                string folderPath = path + @"EL下载\"  + folderName;

                foreach (string ser in sArray)
                {
                    var a = folderPath + @"\" + ser + @"\";
                    var itemList = new List<ELData>();
                    if (model.barcodeType == "SERIAL")
                    {
                        itemList = list.FindAll(s => s.serial_nbr == ser);
                    }
                    if (model.barcodeType == "PALLET")
                    {
                        itemList = list.FindAll(s => s.pallet_nbr == ser);
                    }
                    if (model.barcodeType == "CONTAINER")
                    {
                        itemList = list.FindAll(s => s.container_nbr == ser);
                    }
                    if (model.barcodeType == "WMSCONTAINER")
                    {
                        itemList = list.FindAll(s => s.container_nbr == ser);
                    }
                    if (model.barcodeType == "CHKNBR")
                    {
                        itemList = list;
                    }
                    foreach (var item in itemList)
                    {
                        // Created for every matched row, even one with no el_path, so the zip can
                        // contain empty <barcode> folders next to download\<barcode>.
                        var nested = folderPath + @"\" + ser + @"\";
                        if (!Directory.Exists(nested))
                        {
                            Directory.CreateDirectory(nested);
                        }
                        string el_path = item.el_path;
                        if (!string.IsNullOrEmpty(el_path))
                        {
                            string filename = el_path.Substring(el_path.LastIndexOf('/')).Replace("/", "");
                            string destinationPath = folderPath + @"\download\" + ser + @"\" + filename;
                            string withdownload = folderPath + @"\download\" + ser;
                          
                            if (!Directory.Exists(withdownload))
                            {
                                Directory.CreateDirectory(withdownload);
                            }

                            var ftp = ftpSettings.Find(s => s.Sort == item.process_code);
                            if (ftp == null) continue;

                            //根据wksid匹配文件下载工具 使用下载狗 调用相应代码执行文件下载
                            DownloadFile(destinationPath, "ftp://" + ftp.Address + el_path, ftp.Address, ftp.Account, ftp.Password);
                        }
                    }
                }
                string remotePath = path + @"EL下载\ELDown" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";//压缩路径

                new ZipClass().ZipFileFromDirectory(folderPath, remotePath, 3);
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }

                MemoryStream memoryStream = new MemoryStream();
                using (FileStream stream = new FileStream(remotePath, FileMode.Open))
                {
                    await stream.CopyToAsync(memoryStream);
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    return File(memoryStream, "application/zip");
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }


        /// <summary>
        /// 需求号：202506170001 【關於大尺寸組件或電池田字位置的 EL 下載問題】   2025/06/17
        /// EL下载 -使用文件下载狗下载
        /// </summary>
        [HttpPost("api/report/ELReportMultipleDownByDownloadDog")]
        public async Task<IActionResult> GetELInfoMultipleDownByDownloadDog(GetELReportMultipleModel model)
        {

            try
            {
                // Uses the multiple-model validator and a different file layout; rows are split by
                // row_no and may point to an alternative image path.
                var validator = new GetELReportMultipleModelValidator();
                var result = validator.Validate(model);
                if (!result.IsValid)
                {
                    return Failure(result.Errors[0].ErrorMessage);
                }

                var ftpSettings = _ielTestDataService.GetFtpSetting();
                if (ftpSettings.Count == 0)
                {
                    return Failure(Lang.KH1("未获取服务器配置数据，请检查FTPSetting表"));
                }

                string str = model.inputSerials.Trim().Replace("\r", "");
                string[] sArray = str.Split("\n");

                string serials = str.Replace("\n", "','");

                //获取文件存储目录
                string path = AppDomain.CurrentDomain.BaseDirectory;

                List<ELData> list = _componentProductionReportService.GetELInfor(model.elType, model.elSource, model.isList, serials, model.barcodeType, model.isDelegate, model.startTime, model.endTime, model.wksid).ToList();

                // Runs before any matching: a non-blank ref_el_path replaces el_path, so every
                // later use of el_path on such a row reads the ref_el_path value.
                foreach (var item in list)
                {
                    if(item.ref_el_path?.Trim().Length > 0)
                    {
                        // 如果存在paramter外客文件路径，则 使用外客文件
                        item.el_path = item.ref_el_path;
                    }
                }
                //添加文件夹
                string folderName = "EL_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                string folderPath = path + @"EL下载\" + folderName;

                foreach (string ser in sArray)
                {
                    var a = folderPath + @"\" + ser + @"\";
                    var itemList = new List<ELData>();
                    if (model.barcodeType == "SERIAL")
                    {
                        itemList = list.FindAll(s => s.serial_nbr == ser);
                    }
                    if (model.barcodeType == "PALLET")
                    {
                        itemList = list.FindAll(s => s.pallet_nbr == ser);
                    }
                    if (model.barcodeType == "CONTAINER")
                    {
                        itemList = list.FindAll(s => s.container_nbr == ser);
                    }
                    if (model.barcodeType == "WMSCONTAINER")
                    {
                        itemList = list.FindAll(s => s.container_nbr == ser);
                    }
                    if (model.barcodeType == "CHKNBR")
                    {
                        itemList = list;
                    }
                    // Rows with row_no of 0 or less are dropped, and the rest are handled from the
                    // highest row_no down.
                    foreach (var item in itemList.Where(w => w.row_no > 0).OrderByDescending(o => o.row_no))
                    {
                        {
                            var nested = folderPath + @"\" + ser + @"\";
                            if (!Directory.Exists(nested))
                            {
                                Directory.CreateDirectory(nested);
                            }


                            string el_path = item.el_path;
                            string ref_el_path = item.ref_el_path;
                            string old_el_path = item.old_el_path;
                            string filename = "";
                            // Without an el_path the file name stays empty.
                            if (!string.IsNullOrEmpty(el_path))
                            {
                                filename = el_path.Substring(el_path.LastIndexOf('/')).Replace("/", "");
                            }
                            // path1 is the full download URL; only a non-empty path1 leads to a
                            // download, otherwise the row adds nothing to the archive. The URL
                            // uses a host fixed in the string, not the Address of the matched FTP
                            // setting.
                            string path1 = "";
                            //如果有ref_el_path路径
                            if(!string.IsNullOrEmpty(ref_el_path) && !string.IsNullOrEmpty(el_path) && !string.IsNullOrEmpty(old_el_path))
                            {
                                // 1. 根据需求号 202506170001 【關於大尺寸組件或電池田字位置的 EL 下載問題】只要存在ref_el_path，不管是不是大组件，都要这样方式生成文件
                                // 2. 还原ref_el_path 文件路径中 最后两位参数 （例如 A05_20250530_001738_0001_009.bmp --> A05_20250530_001738_0001_本体.bmp）生成 下载文件地址 + @"DATA\system\admin\EL下载\"
                                if (filename.ToLower().Contains("_本体.bmp"))
                                {

                                    path1 = $"ftp://10.41.1.85/{ref_el_path.Replace("\\", "/")}";
                                }

                                // 3. 根据 el_path 存放的每行片图片地址 做当前服务器 本地文件地址 例如 ftp://10.41.1.85/DATA/system/admin/EL下载/EL_20250620140012/007716202502280853670/A05_20250530_001738_0001_本体.bmp /d;/eldownload/ ， 下载后文件名保存
                                path1 = $"ftp://10.41.1.85/{el_path.Replace("\\", "/")}";
                            }
                            // 如果是大组件 并且 没有ref_el_path路径
                            else if(item.row_no > 1 && string.IsNullOrEmpty(ref_el_path))
                            {
                                // 1. 根据需求号 202506170001 【關於大尺寸組件或電池田字位置的 EL 下載問題】只要存在ref_el_path，不管是不是大组件，都要这样方式生成文件

                                //2. 第一次循环只有当row_no = 1 时 需要下载文件地址
                                if (item.row_no == 1)
                                {
                                    // 3. 根据 el_path 存放的每行片图片地址 做当前服务器 本地文件地址 例如 ftp://10.41.1.85/DATA/system/admin/EL下载/EL_20250620140012/007716202502280853670/A05_20250530_001738_0001_本体.bmp /d;/eldownload/ ， 下载后文件名保存
                                    path1 = $"ftp://10.41.1.85/{el_path.Replace("\\", "/")}";
                                }
                            }

                            // 后面参考原来代码 增加三行代码 判断 path1 赋值 si - 202506180001 -【關於大尺寸組件或電池田字位置的 EL 下載問題】进一步优化 2025/06/18
                            if (!string.IsNullOrEmpty(path1))
                            {
                                // Unlike the two actions above, files go straight into
                                // folderPath\<barcode>\ with no download level.
                                string destinationPath = folderPath + @"\" + ser + @"\" + filename;
                                string withdownload = folderPath + @"\" + ser;

                                if (!Directory.Exists(withdownload))
                                {
                                    Directory.CreateDirectory(withdownload);
                                }

                                // The FTP setting here supplies only the credentials, since path1
                                // already holds the host.
                                var ftp = ftpSettings.Find(s => s.Sort == item.process_code);
                                if (ftp == null) continue;

                                //如果文件明中带本体，替换成本体对应的序号
                                var index = path1.IndexOf("_本体.bmp");
                                // Example: a URL ending "_本体.bmp" on a row with row_no 3 is
                                // requested as "_3.bmp", while the local file keeps the name taken
                                // from el_path.
                                if (index > -1)
                                {
                                    path1 = path1.Replace("_本体.bmp", $"_{item.row_no.ToString()}.bmp");
                                }

                                //根据wksid匹配文件下载工具 使用下载狗 调用相应代码执行文件下载
                                DownloadFile(destinationPath, path1, ftp.Address, ftp.Account, ftp.Password);
                            }
                        }
                    }
                }
                string remotePath = path + @"EL下载\ELDown" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";//压缩路径

                new ZipClass().ZipFileFromDirectory(folderPath, remotePath, 3);
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }

                MemoryStream memoryStream = new MemoryStream();
                using (FileStream stream = new FileStream(remotePath, FileMode.Open))
                {
                    await stream.CopyToAsync(memoryStream);
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    return File(memoryStream, "application/zip");
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }


        [HttpGet("api/getExcelMode/down")]
        public FileStreamResult GetExcelMode(string path, string name)
        {
            // The trailing separator keeps the prefix check exact: without it a sibling folder
            // such as "appX" would pass a check for "app".
            string baseDirectory = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDirectory += Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves ".." segments, so "..\x.xlsx" becomes a path above the base
            // directory before it is compared.
            path = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + path);
            // Any resolved path outside the base directory, compared case-insensitively, is
            // refused with ArgumentException.
            if (!path.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid file path.", nameof(path));
            }
            // The name query value is sent as a response header as given.
            Response.Headers.Add("Content-Dispostition", name);
            FileStream fileStream = ExcelExportHelper.GetExcelByPath(path);
            return File(fileStream, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        }

        /// <summary>
        /// 导出Excel文件
        /// </summary>
        [NonAction]
        public FileContentResult ExportExcel(List<IVData> dt, string path, string filename, string names)
        {
            // Converts the list to a table, renames its columns, writes the workbook bytes to a
            // file under path, and returns the same bytes as a download.
            List<string> lis = new List<string>();
            var users = ListToDataTable<IVData>(dt);
            // Names are applied to columns by position. Fewer names leave the remaining property
            // names; more names than columns make Columns[k] throw.
            var namess = names.Split(",");
            var k = 0;
            foreach (var item in namess)
            {
                users.Columns[k++].ColumnName = item;
            }
            var bt = ExcelExportHelper.ExportExcel(users, "", false, namess.ToArray());
            // FileMode.Create overwrites an existing file, so repeated exports on the same day
            // replace one another's copy under path.
            FileStream fs = new FileStream(path + @"\" + "el" + DateTime.Now.ToString("yyyy-MM-dd") + ".xls", FileMode.Create, FileAccess.Write);
            fs.Write(bt, 0, bt.Length);
            fs.Flush();
            fs.Close();
            // The download name is the path argument with ".xlsx" appended.
            return File(bt, ExcelExportHelper.ExcelContentType, path + ".xlsx");
        }

        /// <summary>
        /// 转化为DataTable
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [NonAction]
        public static DataTable ListToDataTable<T>(List<T> data)
        {
            // One column per property TypeDescriptor reports for T, in that order; each item
            // becomes one row.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable();
            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                // DataColumn does not accept Nullable types, so int? becomes an int column.
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }
            // One array is reused for every row; Rows.Add copies the values into the new row, so
            // later changes to the array do not touch earlier rows.
            object[] values = new object[props.Count];
            foreach (T item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }
                table.Rows.Add(values);
            }
            return table;
        }

        // 擷取檔案：from ftp/http

        [NonAction]
        public void DownloadFile(string filePath, string url, string RemoteHost, string RemoteUser, string RemotePass)
        {
            try
            {
                // The local file is created and truncated before the FTP request is made.
                using (FileStream outputStream = new FileStream(filePath, FileMode.Create))
                {
                    FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(new Uri(url));
                    ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
                    // Binary mode keeps image bytes unchanged in transfer.
                    ftpRequest.UseBinary = true;
                    ftpRequest.Credentials = new NetworkCredential(RemoteUser, RemotePass);
                    FtpWebResponse response = (FtpWebResponse)ftpRequest.GetResponse();
                    Stream ftpStream = response.GetResponseStream();
                    byte[] buffer = new byte[1024];
                    // Copies in 1 KB chunks until Read returns 0 at end of stream.
                    int read = ftpStream.Read(buffer, 0, buffer.Length);
                    while (read > 0)
                    {
                        outputStream.Write(buffer, 0, read);
                        read = ftpStream.Read(buffer, 0, buffer.Length);
                    }
                    ftpStream.Close();
                    outputStream.Close();
                    response.Close();
                }
            }
            catch (Exception e)
            {
                // Failures are only written to the log and not rethrown, so the caller goes on
                // with the next image; a file that failed mid-transfer stays empty or partial and
                // is zipped as such.
                Logger.Write(e.Message);
            }
        }

        /// <summary>
        /// IV导入IV文件数据，IE手动导入，这个导入的IV数据，ELsource参数传值IV
        /// </summary>
        [HttpPost("api/report/IVInport")]
        public IActionResult DoNormalPack(IVInportModel model)
        {
            try
            {
                // The service returns null or empty on success; any other text is passed back as
                // the failure reason.
                var result = _componentProductionReportService.IVInport(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }

                return Success();

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }
            return Failure(Lang.KH2(130694L, "获取数据异常"));
        }

        /// <summary>
        /// 本地图像判定照片
        /// </summary>
        [HttpPost("api/report/Componentupdate")]
        public IActionResult componentupdate(ComponentVerdictModel model)
        {
            try
            {
                // Same contract as the IV import: returned text means the verdict was refused.
                var result = _componentProductionReportService.ComponentVerdict(model);
                if (!string.IsNullOrEmpty(result))
                {
                    return Failure(result);
                }

                return Success();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message + "--" + ex.StackTrace);
            }

            // This fallback uses a different localization key from the import above, with the same
            // literal.
            return Failure(Lang.KH2(130668L, "获取数据异常"));
        }


        /// <summary>
        /// 组件图像判定查询
        /// </summary>
        [HttpPost("api/report/getComponentVerdict")]
        public IActionResult GetComponentVerdictInfo(searchComponentVerdictList model)
        {
            // No try/catch, so a service exception is not turned into a Failure response.
            List<searchComponentVerdictList> result = _componentProductionReportService.GetComponentVerdict(model.serial_nbr, model.grade, model.create_date, model.endtime);
            return Success(result);
        }




    }
}

/*
 * Supplies the lamination-station services: listing the material lots a workstation has bound for
 * a work order, removing one binding and returning what remains, reading and writing workstation
 * attributes, calling external interfaces over HTTP, and moving a module serial through the M15
 * step. The lot lists loop over the bound lots and run one SQL query per lot against
 * pack_material_lot, joined to the part, supplier and part-type tables. For Supervision orders, an
 * earlier query per lot first finds the primary BOM part, and its number, description and supplier
 * are written into the returned row. LaminationVisit checks the serial, workstation, open work
 * order and route, then compares the order's M15 BOM with the bound lots. Only then does it update
 * status and write the visit and component-lot trace rows in one transaction. Each failed check
 * sets msg, writes a Log entry and returns false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Apewer;
using Apewer.Internals;
using Microsoft.Extensions.Localization;
using NPOI.HSSF.Util;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Application.Services.Service.Base;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Domain.ViewModel.BZGX;
using WebMes_L8.Domain.ViewModel.LaminScan;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Entity.L8.LisModel;
using WebMes_L8.Infrastructure.Helpers;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPreparation;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
    public partial class LaminationService: ILaminationService
    {
        /// <summary>
        /// Prepares a value for use inside a single-quoted SQL literal in the queries below by
        /// doubling each single quote, so O'Brien becomes O''Brien. A null input gives null, which
        /// string interpolation then writes as nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 获取该机台所绑定的"工单的lot" (没有绑定的不算)
        /// </summary>
        /// <param name="wks_id"></param>
        /// <param name="workorder"></param>
        /// <returns></returns>
        public List<object> GetLotListOld(string wks_id, string workorder)
        {
            // The work order's Order_Type picks which of the two query shapes is used for every
            // lot in the loop.
            var mfg = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();
            var lotList = new List<object>();
            // Only lots bound to this exact workstation and work order are listed. With no
            // bindings the loop is skipped and an empty list is returned.
            var ls = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder);
            if (ls.Count != 0)
            {
                var ls2 = ls.Select(s => s.lot_nbr);
                foreach (var lotnbr in ls2)
                {
                    if (mfg.Order_Type == "Supervision")
                    {
                        // Looks up the primary BOM part of the same part type as this lot. The row
                        // must belong to the work order, be marked is_primary, and carry the
                        // primary_part that the lot's own BOM line points to. The result replaces
                        // the lot's own part and supplier fields in the next query.
                        var v_p_sql = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='{SqlText(workorder)}'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='{SqlText(lotnbr)}')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{SqlText(workorder)}' and a.lot_nbr='{SqlText(lotnbr)}')";
                        var v_p_data = _packMaterialLotRepository.GetDataBySql(v_p_sql);
                        // A lot whose primary-part lookup returns no rows adds nothing to the
                        // result.
                        if (v_p_data.Count != 0)
                        {
                            // Only the first matching row is used when several primary rows
                            // qualify.
                            var v_p = new BaseService<lotGetMode>().ConvertDynamicToDto(v_p_data).FirstOrDefault();


                            // The part number, description, supplier code and supplier name come
                            // from the primary part as literals, while the quantities, dates and
                            // part type still come from the lot's own row. In this branch the lot
                            // is matched by lot_nbr alone, with no work-order filter.
                            var sql = $@" SELECT a.lot_nbr,a.lot_qty,'{SqlText(v_p.v_p_part_nbr)}' part_nbr,c.part_type,
                                        '{SqlText(v_p.v_p_part_desc)}' part_desc, '{SqlText(v_p.v_p_supplier_code)}' supplier_code,'{SqlText(v_p.v_p_supplier)}'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '{SqlText(lotnbr)}'";
                            var r = _packMaterialLotRepository.GetDataBySql(sql);
                            // Each lot's rows are merged into the running list with Union, keeping
                            // the order of the loop.
                            lotList = lotList.Union(r).ToList();
                        }
                    }
                    else
                    {
                        // For other order types the lot is returned with its own part and supplier
                        // details, filtered by both lot number and work order.
                        var sql = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '{SqlText(lotnbr)}' and a.workorder = '{SqlText(workorder)}'";
                        var r = _packMaterialLotRepository.GetDataBySql(sql);
                        lotList = lotList.Union(r).ToList();
                    }

                }
            }
            return lotList;
        }

        public List<LotListModel> GetLotList(string workorder)
        {
            // Delegates to the repository with an empty second argument.
            return _workOrderInfoRepository.GetLotList(workorder, "");
        }

        //获取子批号
        public List<object> getLotInfoAfterDelete(string wks_id, string workorder, string vLot)
        {
            // The binding is deleted before the remaining bindings are read, so the removed lot
            // does not appear in the returned list.
            _wksComponentRepository.DeleteExact(s => s.wks_id == wks_id && s.workorder == workorder && s.lot_nbr == vLot);

            var mfg = _workOrderRepository.GetWoListByWorkOrder(workorder).FirstOrDefault();

            // The remaining lots go through the same per-lot logic as GetLotListOld, so the caller
            // gets the refreshed list in the same row shape.
            var ls = _wksComponentRepository.QueryList(s => s.wks_id == wks_id && s.workorder == workorder).Select(s => s.lot_nbr);
            var labelList = new List<object>();
            foreach (var x in ls)
            {
                if (mfg.Order_Type == "Supervision")
                {
                    // Same primary-part lookup as in GetLotListOld, except that the part-type
                    // subquery uses an inner join, so a lot whose part has no master_part row
                    // yields no part type.
                    var v_p_sql = $@"  select  a.part_nbr v_p_part_nbr,
                                               c.descriptions v_p_part_desc,
                                               a.supplier_code v_p_supplier_code,
                                               d.descriptions v_p_supplier
                                     FROM pack_material_lot a,
                                          config_bom_mfg b,
                                          mes_level4_iface.dbo.master_part c,
                                          mes_level4_iface.dbo.master_supplier d
                                    where a.workorder='{SqlText(workorder)}'
                                    and a.workorder=b.workorder
                                    and a.part_nbr=b.bom_part_nbr
                                    and b.is_primary='1'
                                    and a.part_nbr=c.bom_part_nbr
                                    and a.supplier_code=d.supplier_code
                                    and c.part_type=(SELECT c.part_type
                                    FROM pack_material_lot a
                                    inner join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                    where a.lot_nbr ='{SqlText(x)}')  and a.part_nbr=(
                                      select b.primary_part
                                      from pack_material_lot a
                                      left join config_bom_mfg b on a.part_nbr=b.bom_part_nbr and a.workorder=b.workorder
                                      where a.workorder='{SqlText(workorder)}' and a.lot_nbr='{SqlText(x)}')";
                    var v_p_data = _packMaterialLotRepository.GetDataBySql(v_p_sql);
                    // As in GetLotListOld, when no primary part matches, the lot is skipped and
                    // nothing about it is returned.
                    var v_p = new BaseService<lotGetMode>().ConvertDynamicToDto(v_p_data).FirstOrDefault();
                    if (v_p == null) continue;

                    // Unlike the Supervision branch of GetLotListOld, this detail query also
                    // filters on the work order.
                    var sql = $@" SELECT a.lot_nbr,a.lot_qty,'{SqlText(v_p.v_p_part_nbr)}' part_nbr,c.part_type,
                                        '{SqlText(v_p.v_p_part_desc)}' part_desc, '{SqlText(v_p.v_p_supplier_code)}' supplier_code,'{SqlText(v_p.v_p_supplier)}'  supplier, a.orig_batch_nbr,
                                       a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                       a.create_date,a.operator,d.descriptions part_type_desc, isnull(a.supplier_lot, '') supplier_lot
                                         FROM pack_material_lot a
                                       left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code = b.supplier_code
                                       left join mes_level4_iface.dbo.master_part c  on a.part_nbr = c.bom_part_nbr
                                       left join mes_level4_iface.dbo.df_part_type d on c.part_type = d.part_type
                                       where a.lot_nbr = '{SqlText(x)}' and  a.workorder='{SqlText(workorder)}'";
                    var r_0 = _packMaterialLotRepository.GetDataBySql(sql);
                    labelList = labelList.Union(r_0).ToList();
                }
                else
                {
                    // Non-Supervision lots keep their own part and supplier columns, matching
                    // GetLotListOld's other branch.
                    var sql_ = $@" SELECT a.lot_nbr,a.lot_qty,a.part_nbr,c.part_type,
                                             c.descriptions part_desc,a.supplier_code,b.descriptions supplier,a.orig_batch_nbr,
                                             a.workorder,a.schedule_nbr,a.uom,a.lot_qty_remaining,a.serial_requirement,
                                             a.create_date,a.operator,d.descriptions part_type_desc,isnull(a.supplier_lot,'') supplier_lot
                                             FROM pack_material_lot a
                                             left join mes_level4_iface.dbo.master_supplier b  on a.supplier_code=b.supplier_code
                                             left join mes_level4_iface.dbo.master_part c  on a.part_nbr=c.bom_part_nbr
                                             left join mes_level4_iface.dbo.df_part_type d on c.part_type=d.part_type
                                             where a.lot_nbr= '{SqlText(x)}' and  a.workorder='{SqlText(workorder)}'";
                    var r_1 = _packMaterialLotRepository.GetDataBySql(sql_);
                    labelList = labelList.Union(r_1).ToList();
                }
            }

            return labelList;
        }
        /// <summary>
        /// 设置配置属性表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool SetWksAttr(config_workstation_attribute model)
        {
            // Returns the repository's insert result unchanged.
            return _configWorkstationAttributeRepository.Insert(model);

        }
        /// <summary>
        /// 获取配置属性表
        /// </summary>
        /// <param name="wksId"></param>
        /// <param name="attrname"></param>
        /// <returns></returns>
        public List<config_workstation_attribute> GetWksAttr(string wksId, string attrname)
        {
            // Filters the attributes by workstation id and attribute name inside the repository.
            return _configWorkstationAttributeRepository.GetAttributeList(wksId, attrname);
        }
        /// <summary>
        /// Sends body as JSON with a POST and returns the response text. On a WebException it
        /// returns the server's error body if one can be read, or else the exception text. Any
        /// other exception is logged, and the method returns null.
        /// </summary>
        private static string PostIcbDataTJYL(string url, Json body)
        {
            try
            {
                // The body bytes come from the Json's string form and also set ContentLength
                // below, so the header matches what is written.
                var p1 = body.ToString().Bytes();

                var request = (HttpWebRequest)WebRequest.Create(url);
                // A 1000 ms timeout: a slower server raises a WebException, which the catch
                // handles.
                request.Timeout = 1000;
                request.Method = "POST";
                request.AllowAutoRedirect = true;

                request.ContentType = "application/json";

                request.ContentLength = p1.Length;
                request.GetRequestStream().Write(p1);

                // The response stream is read through Apewer's Read(1024) and Text() helpers and
                // returned as the result.
                return ((HttpWebResponse)request.GetResponse()).GetResponseStream().Read(1024).Text();
            }
            catch (Exception ex)
            {
                // Every failure is logged first, whatever its type, before the WebException
                // handling below.
                Logger.Write(nameof(LaminationService), nameof(PostIcbDataTJYL), ex.GetType().Name, ex.Message());
                if (ex is WebException err)
                {
                    try
                    {
                        // A WebException for an HTTP error status can still carry the server's
                        // response, and its body is returned instead of the exception text.
                        var resp = err.Response;
                        if (resp != null)
                        {
                            return resp.GetResponseStream().Read(1024).Text();
                        }
                    }
                    catch { }
                    // Reached when there is no response, or when reading it threw (that inner
                    // error is swallowed).
                    return ex.ToString();
                }
            }
            // Reached only for exceptions other than WebException, since the try either returns or
            // throws.
            return null;
        }
        /// <summary>
        /// Fills a URL template with the serial and workstation, performs a GET and extracts a
        /// value from a JSON envelope. It returns the result field on success, the msg field when
        /// the inner object is not successful, and a fixed failure text for a non-200 status. Other
        /// cases return null or a WebException response body.
        /// </summary>
        private static string GetIcbDataDLYL(string url, string serialnbr, string wks_id)
        {
            try
            {
                url = url.Replace("{barcode}", serialnbr);
                url = url.Replace("{wks}", wks_id);
                // A 30000 ms timeout, far longer than the 1000 ms used by PostIcbDataTJYL.
                var res = NetworkUtility.HttpGet(url, 30000);
                string status = res.ResponseStatus;
                string data = res.ResponseData.Text();
                // The status is compared as the string "200", so any other code, including other
                // 2xx codes, returns the failure text.
                if (status == "200")
                {
                    var p1 = Json.From(data);
                    // The inner object is read from data, and from result when data is absent, so
                    // both envelope layouts are accepted.
                    var p2 = Json.From(p1["data"]);
                    if (p2 == null)
                    {
                        p2 = Json.From(p1["result"]);
                    }
                    // Success is recognised either by succeeded equal to "true" or by type equal
                    // to "success". Both branches then give the same inner handling: result when
                    // the inner success is "true", otherwise msg.
                    if (p1["succeeded"].ToString() == "true")
                    {

                        if (p2["success"] == "true")
                        {
                            return p2["result"].ToString();
                        }
                        else
                        {
                            return p2["msg"].ToString();
                        }
                    }
                    else if(p1["type"].ToString()== "success")
                    {
                        if (p2["success"] == "true")
                        {
                            return p2["result"].ToString();
                        }
                        else
                        {
                            return p2["msg"].ToString();
                        }
                    }
                    else
                    {
                        // When neither success marker is present, the message and errors fields
                        // are read and the raw response is logged. Control then falls through to
                        // return null.
                        var code = p1["message"].ToString();
                        var msg = p1["errors"].ToString();
                        Logger.Write("虚拟id获取", "OK", data);
                    }
                }
                else
                {
                    // A non-200 status returns this text rather than null, so the caller receives
                    // a message string in place of data.
                    return "接口访问失败";
                }

            }
            catch (Exception ex)
            {
                Logger.Write(nameof(LaminationService), nameof(GetIcbDataDLYL), ex.GetType().Name, ex.Message());

                // As in PostIcbDataTJYL, the error response body is returned when it can be read.
                // Otherwise this method returns null rather than the exception text.
                if (ex is WebException err)
                {
                    try
                    {
                        var resp = err.Response;
                        if (resp != null)
                        {
                            return resp.GetResponseStream().Read(1024).Text();
                        }
                    }
                    catch { }
                }
            }
            // Reached by the unrecognised-envelope branch and by exceptions with no readable
            // response.
            return null;
        }
        /// <summary>
        /// 叠层过站
        /// </summary>
        /// <param name="Sn"></param>
        /// <param name="WksId"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool LaminationVisit(string Sn, string WksId, out string msg)
        {

            // Carries the serial and workstation into every Log call, so each outcome, pass or
            // fail, is recorded against the same input.
            var message = new AutoVisitM15
            {
                sn = Sn,
                wks_id = WksId,
            };
            //STEP 1：过站输入校验
            if (Sn.IsEmpty())
            {
                msg = "序列号输入为空";
                Log(message, "序列号输入为空", "错误");
                return false;
            }
            if (WksId.IsEmpty())
            {
                msg = "叠层机台号输入为空";
                Log(message, "叠层机台号输入为空", "错误");
                return false;
            }
            // The serial must already exist in the assembly status table. Its workorder,
            // process_idx and serial_status drive all the later checks.
            var snInfo = _assemblyStatusRepository.QuerySingle(x => x.serial_nbr == Sn);
            //STEP 2：信息有效性校验
            if (snInfo == null)
            {
                msg = "组件序列号未生码，无法过站";
                Log(message, "组件序列号未生码，无法过站", "错误");
                return false;
            }
            // The workstation must be configured for process code M15; a workstation of any other
            // process is rejected.
            var wks = _configWorkStationRepository.QuerySingle(x => x.wks_id == WksId && x.process_code == "M15");
            if (wks == null)
            {
                msg = "叠层机台号无效，无法过站";
                Log(message, "叠层机台号无效，无法过站", "错误");
                return false;
            }
            // Only work orders with wo_status "O" are accepted. The extra work-order info row
            // supplies the ProcessGroupId used for the route lookups.
            var workorderInfo = _workOrderRepository.QuerySingle(x => x.workorder == snInfo.workorder && x.wo_status == "O");
            if (workorderInfo == null)
            {
                msg = "工单号:" + snInfo.workorder + "无效或者已关闭，无法过站";
                Log(message, "工单号:" + snInfo.workorder + "无效或者已关闭，无法过站", "错误");
                return false;
            }
            var woInfo = _workOrderInfoRepository.QuerySingle(x => x.workorder == snInfo.workorder);
            if (woInfo == null)
            {
                msg = "工单号:" + snInfo.workorder + "无效，无法过站";
                Log(message, "工单号:" + snInfo.workorder + "无效，无法过站", "错误");
                return false;
            }

            // The M15 step is looked up in the order's process group, comparing the group id as a
            // string.
            var p = _cfgProcessRepository.QuerySingle(x => x.process_group_id.ToString() == woInfo.ProcessGroupId && x.process_code == "M15");
            if (p == null)
            {
                msg = "工单号:" + snInfo.workorder + "工艺路线未配置叠层站点，无法过站";
                Log(message, "工单号:" + snInfo.workorder + "工艺路线未配置叠层站点，无法过站", "错误");
                return false;
            }
            // The module must stand right before M15. For example, process_idx 3 passes only if
            // M15 is step 4. On a mismatch, the expected next step is looked up so the log can
            // name it.
            if (snInfo.process_idx + 1 != p.process_idx)
            {
                var processNext =  _cfgProcessRepository.QuerySingle(x => x.process_group_id.ToString() == woInfo.ProcessGroupId && x.process_idx == snInfo.process_idx + 1);
                if (processNext == null)
                {
                    msg = "组件:" + Sn + "当前站点不在叠层，过站失败";
                    Log(message, "组件:" + Sn + "当前站点不在[叠层]，未找到下一站点配置", "错误");
                    return false;
                }
                // The expected next step's code is translated to its description only for the log
                // text. The msg returned to the caller stays generic.
                var processCurr = _dfProcessRepository.QuerySingle(x => x.process_code == processNext.process_code);
                if (processCurr == null)
                {
                    msg = $"站点代码[{processNext.process_code}]信息匹配失败";
                    Log(message, $"站点代码[{processNext.process_code}]信息匹配失败", "错误");
                    return false;
                }
                msg = "组件:" + Sn + "当前站点不在叠层，过站失败";
                Log(message, $"组件:{Sn}当前站点不在[叠层]，应该去往:[{processCurr.descriptions}]站点" , "错误");
                return false;
            }
            //STEP 3：组件状态检查 如果Process_idx+1 与当前站点序号一致 则正常下一站点，否则说明不在此站点，报错，OK则 Next
            if (snInfo.serial_status != "G")
            {
                msg = "组件:" + Sn + "当前状态不为Good，过站失败";
                Log(message, "组件:" + Sn + "当前状态不为Good，过站失败", "错误");
                return false;
            }
            //STEP 4:MBOM内此工单的叠层物料与工站绑定的子批比较 数量、种类是否匹配 匹配进行step 5 否则报错
            var ls1 = _cfgBomMfgRepository.QueryList(x => x.workorder == snInfo.workorder && x.process_code == "M15");
            if (ls1 == null || ls1.Count == 0)
            {
                msg = "工单:" + snInfo.workorder + "未维护叠层站点的物料，请先维护物料后再进行过站";
                Log(message, "工单:" + snInfo.workorder + "未维护叠层站点的物料，请先维护物料后再进行过站", "错误");
                return false;
            }

            // The lots bound to this workstation for the same work order, compared one to one with
            // the BOM lines below.
            var ls2 = _wksComponentRepository.QueryList(x => x.workorder == snInfo.workorder && x.wks_id == WksId);
            if (ls2 == null || ls2.Count == 0)
            {
                msg = "机台号:" + WksId + "未绑定工单:" + snInfo.workorder + "的子批号，请绑定物料子批号";
                Log(message, "机台号:" + WksId + "未绑定工单:" + snInfo.workorder + "的子批号，请绑定物料子批号", "换料");
                return false;
            }

            // The counts must match exactly. For example, two BOM lines with three bound lots
            // fails here, before any part comparison.
            if (ls1.Count != ls2.Count)
            {
                msg = "机台号:" + WksId + "在工单:" + snInfo.workorder + "绑定的子批号的数量与mbom中不一致，请换料";
                Log(message, "机台号:" + WksId + "在工单:" + snInfo.workorder + "绑定的子批号的数量与mbom中不一致，请换料", "换料");
                return false;
            }
            //验证种类匹配
            var bListCheck = new bool[ls1.Count];
            // Marks each BOM line whose primary_part appears among the bound lots' part numbers.
            // The check runs only in that direction. For example, BOM parts A and B with bound
            // lots for A and A pass the count check but leave B unmarked, which fails below.
            for (var i = 0; i < ls1.Count; i++)
            {
                for (var j = 0; j < ls2.Count; j++)
                {
                    if (ls1[i].primary_part == ls2[j].part_nbr)
                        bListCheck[i] = true;
                }
            }

            foreach (var b in bListCheck)
            {
                if (!b)
                {
                    msg = "机台号:" + WksId + "在工单:" + snInfo.workorder + "绑定的子批号与mbom中对应的料号不一致，请换料";
                    Log(message, "机台号:" + WksId + "在工单:" + snInfo.workorder + "绑定的子批号与mbom中对应的料号不一致，请换料", "换料");
                    return false;
                }
            }

            //数量验证
            var ls3 = new List<pack_material_lot>();
            // Each bound lot's stock record is loaded, and a missing record stops the visit before
            // any quantity is compared.
            foreach (var item in ls2)
            {
                var vLot = _packMaterialLotRepository.QuerySingle(x => x.lot_nbr == item.lot_nbr);
                if (vLot == null)
                {
                    msg = "子批号:" + item.lot_nbr + "查询异常";
                    Log(message, "子批号:" + item.lot_nbr + "查询异常", "错误");
                    return false;
                }

                ls3.Add(vLot);
            }

            foreach (var item in ls3)
            {
                // A lot must hold at least one module's requirement. For example, 3 remaining
                // against a serial_requirement of 5 fails, while 5 against 5 passes.
                if (item.lot_qty_remaining < item.serial_requirement)
                {
                    msg = "子批号:" + item.lot_nbr + "数量不足，请更换子批";
                    Log(message, "子批号:" + item.lot_nbr + "数量不足，请更换子批", "换料");
                    return false;
                }
            }

            // One trace row is built per BOM line, before the transaction, so that all lookups are
            // done before anything is written.
            var ls4 = new List<trace_componnet_lot>();
            foreach (var it in ls1)
            {

                // The part type and part number come from the BOM line, and the lot and supplier
                // are filled in by the matching loop below.
                var item = new trace_componnet_lot
                {
                    serial_nbr = Sn,
                    wks_id = WksId,
                    wks_visit_date = DateTime.Now,
                    part_type = it.part_type,
                    part_nbr = it.primary_part
                };
                // Each bound lot is matched by part_type, and the first match wins. If no bound
                // lot has the BOM line's part type, the row is still added with lot_nbr and
                // supplier_code left unset.
                foreach (var material in ls2)
                {
                    //前置校验：机台挂点的批次料号先得存在。
                    var dt = _packMaterialLotRepository.QuerySingle(x => x.lot_nbr == material.lot_nbr);
                    // The stock record is re-read for each candidate lot, even though the quantity
                    // check already loaded every one of them.
                    if (dt == null)
                    {
                        msg = "子批查询为空";
                        Log(message, "子批查询为空", "错误");
                        return false;
                    }
                    if (it.part_type == material.part_type)
                    {
                        item.lot_nbr = material.lot_nbr;
                        item.supplier_code = dt.supplier_code;
                        break;
                    }
                }

                ls4.Add(item);
            }
            //没有问题后将该组件的序列号状态表更新（current_station+尾站lots管控+sfcs）
            _unitOfWork.BeginTran();
            try
            {
                // Moves the serial one step forward. Since the route check passed, the new
                // process_idx equals the M15 step's index.
                snInfo.process_idx += 1;
                snInfo.process_code = "M15";
                snInfo.last_update = DateTime.Now;
                _assemblyStatusRepository.UpdateSingle(snInfo);
                //尾站lots管控
                var visit = new trace_workstation_visit
                {
                    serial_nbr = snInfo.serial_nbr,
                    schedule_nbr = snInfo.workorder,
                    wks_id = WksId,
                    wks_visit_date = DateTime.Now,
                    visit_type = "P",
                    shift_type = 1
                };
                // The id returned for the new visit row links every component-lot trace row to
                // this visit, so the visit must be added before the list.
                var aiid = _traceWorkstationVisitRepository.AddSingle(visit);
                foreach (var x in ls4)
                {
                    x.wks_visit_aiid = aiid;
                }
                // All component-lot rows are added in one call inside the same transaction as the
                // status update and visit row.
                _traceComponnetLotRepository.AddList(ls4);
                // The success message and log are written before CommitTran. If the commit throws,
                // the catch below replaces msg with the exception message.
                msg = "组件:" + Sn + "叠层过站成功";
                Log(message, "组件:" + Sn + "叠层过站成功", null);
                _unitOfWork.CommitTran();
                return true;
            }
            catch (Exception e)
            {
                // Any failure in the status update or trace inserts rolls back the whole
                // transaction, so the serial stays at its previous step with no visit recorded.
                msg = e.Message;
                _unitOfWork.RollBackTran();
                Log(message, e.Message, "错误");
                Logger.Write("LaminationVisit", e.Message);
                return false;
            }
        }
    }
}

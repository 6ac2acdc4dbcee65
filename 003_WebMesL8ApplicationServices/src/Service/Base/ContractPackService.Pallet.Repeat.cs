/*
 * Creates, closes, deletes and inspects packing pallets and the module records (assembly_status)
 * bound to them, through injected repositories and a shared unit of work. CreatPallet builds a
 * number from a prefix, a zero-padded sequence and a suffix, records the sequence, then inserts
 * the pallet row. CreatFixPallet inserts a pallet under a number the caller supplies.
 * DeletePallet, ClosePallet and RemoveSerial each run raw SQL inside one transaction, commit only
 * when every statement touched rows, and roll back otherwise. Values placed into that SQL pass
 * through EscapeSqlLiteral first.
 */
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Repository;
using WebMes_L8.Core;
using System;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Application.Services.IService.IPack;
using WebMes_L8.Application.Services.IService.IWorkOrder;
using System.Linq;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Application.Services.IService.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ContractPackService : IContractPackService
    {
        ///<summary>获取指定托盘客户编码,客户等级</summary>
        /// <param name="palletNbr">Pallet Nbr.</param>
        /// <returns> 客户编码,客户等级</returns>
        public List<string> GetCustomerGradeWoByPalletNbr(string palletNbr)
        {
            // Assumes the pallet exists, since model is dereferenced at once; the grade and work
            // order are read from the pallet row itself.
            var model = _packPalletsRepository.QuerySingle(t => t.pallet_nbr == palletNbr);
            var workOrder = model.workorder;
            var customerGrade = model.final_grade;

            // Reads the customer description for the pallet's work order, left-joining the
            // customers table held in another database.
            string sql9 = @"SELECT wm.workorder,c.cust_desc from mes_main.dbo.wo_mfg wm
                            left join mes_level4_iface.dbo.customers c on wm.customer=c.cust_id
                            where wm.workorder='"+ EscapeSqlLiteral(workOrder) + "'";
            // Customer is null when the work order has no row or no matching customer.
            var d = (List<dynamic>)_workOrderRepository.GetDataBysql(sql9);
            var customer = d.FirstOrDefault()?.cust_desc;
            // Callers read the result by position: index 0 is customer, 1 is final grade, 2 is
            // work order.
            List<string> listr = new List<string>();
            listr.Add(customer);
            listr.Add(customerGrade);
            listr.Add(workOrder);
            return listr; ;
        }

        /// <summary>
        /// 创建新托盘
        /// </summary>
        /// <param name="mode">亮检队列信息</param>
        /// <returns>新托盘</returns>
        public NewPalletNum CreatPallet(NewPalletGet mode)
        {

            // Callers tell the outcome apart by which field is set: ErrorMsg on failure, palletNum
            // on success.
            NewPalletNum res = new NewPalletNum();

            #region 获取电池片信息
            bool is_DownshiftPack = false;
            // Each removal of "!!:" shortens the string by 3, so a difference of exactly 3 means
            // exactly one occurrence. For example "A!!:B" (5 chars) becomes "AB" (2 chars), giving
            // 3 and a downshift pack, while "A!!:B!!:C" gives 6 and does not.
            if (mode.v_packrule_string.Length - mode.v_packrule_string.Replace("!!:", "").Length == 3)
            {
                is_DownshiftPack = true;
            }
            // cell and workorderMfg are dereferenced unchecked below, so the product code and work
            // order must exist.
            var cell = _cfgProductRepository.QueryList(s => s.product_code == mode.v_product_code).FirstOrDefault();
            #endregion

            //工单信息
            var workorderMfg = _workOrderRepository.QueryList(s => s.workorder == mode.v_workorder).FirstOrDefault();

            // Looks up one row for the scanned serial and joins its JBOX and frame component lots
            // to their material config tables; the left joins keep the row when either component
            // is missing.
            string sql = @"SELECT  top 1 c.serial_nbr,isnull(f.frame_length_desc,'') jbox_type,'' as frame_length_desc
                 FROM  [mes_main].[dbo].[assembly_status] c
                  left join [mes_main].[dbo].[trace_componnet_lot] d1  on d1.serial_nbr =c.serial_nbr   and d1.part_type = 'JBOX'
                  left join [mes_main].[dbo].[config_mat_jbox] e on e.part_nbr = d1.part_nbr
                  left join [mes_main].[dbo].[trace_componnet_lot] d2 on d2.serial_nbr =c.serial_nbr  and d2.part_type = 'frame'
                  left join [mes_main].[dbo].[config_mat_frame] f on f.part_nbr = d2.part_nbr  where c.serial_nbr='" + EscapeSqlLiteral(mode.v_serial) + "'";
            var data = _assemblyStatusRepository.GetAssemblyStatusBySql(sql);

            // packInfo is null when the serial has no assembly_status row, and it is dereferenced
            // below, so the serial must exist.
            PackInfoMode packInfo = new BaseService<PackInfoMode>().ConvertDynamicToDto(data).FirstOrDefault();

            //修改前缀+后缀拼接 去包装流水表查找最新的流水号
            #region 把前缀+后缀拼接作为新的包装流水前缀 
            string v_pre_suffix = mode.v_prefix_string + mode.v_suffix_string;

            // The sequence is keyed by prefix plus suffix together, so each prefix and suffix pair
            // counts on its own.
            var v_seq_nbr = _seqctrlPalletOemRepository.QueryList(s => s.pre_suffix == v_pre_suffix).FirstOrDefault()?.seq_nbr; //获得流水号
            string palletNum;
            #endregion

            #region [根据PalletStatus组件最后一个流水号_创建新流水号]
            // With no stored sequence the first number is 1; otherwise it is the stored value plus
            // 1.
            v_seq_nbr = Convert.ToInt16((v_seq_nbr == null ? 1 : v_seq_nbr + 1)); //不为空的话,流水号从1开始+1,如果为空的话流水号从1开始

            // A v_seq_length of 0 turns off both the width check and the padding. For example
            // prefix "P", suffix "X", length 4 and stored 41 give 42 and "P0042X". With length 2
            // and stored 99, the next value 100 has three digits, so the request is rejected as
            // full.
            if (v_seq_nbr.Value.ToString().Length <= mode.v_seq_length || mode.v_seq_length == 0)
            {
                //产生托盘号
                palletNum = mode.v_prefix_string + v_seq_nbr.Value.ToString().PadLeft(mode.v_seq_length, '0') + mode.v_suffix_string;

                //记录产生托盘号
                var model = new seq_ctrl_pallet_oem()
                {
                    pre_suffix = v_pre_suffix,
                    seq_nbr = v_seq_nbr.Value
                };
                // The sequence record is saved before the pallet row is built; if saving fails, no
                // pallet is created and the error is returned.
                bool isSaveable = _seqctrlPalletOemRepository.Saveable(model);
                if (!isSaveable)
                {
                    res.ErrorMsg = "记录包装码记录表失败!!";
                    return res;
                }
                var pallet_pallets = new pack_pallets();
                pallet_pallets.pallet_nbr = palletNum;
                pallet_pallets.wks_id = mode.v_wks;
                // A new pallet starts empty and open; RemoveSerial later decrements pallet_qty,
                // and DeletePallet only deletes rows that still have pallet_status 0.
                pallet_pallets.pallet_qty = 0;
                pallet_pallets.pack_date = DateTime.Now;
                pallet_pallets.product_code = mode.v_product_code;
                pallet_pallets.workorder = mode.v_workorder;
                pallet_pallets.mark_label = mode.v_mark_label;
                pallet_pallets.power_grade = Convert.ToInt16(mode.v_power_grade);
                pallet_pallets.final_grade = mode.v_final_grade;
                pallet_pallets.current_grade = mode.v_current_grade;
                pallet_pallets.cell_color = mode.v_cell_color;
                pallet_pallets.FullNumber = mode.FullNumber;
                pallet_pallets.is_bond = 0;
                pallet_pallets.bonded_code = "N/A";
                pallet_pallets.pitch_hole = "N/A";
                pallet_pallets.jbox_type = packInfo.jbox_type;
                pallet_pallets.cell_crys_type_id = cell.crys_type_id.ToString();
                pallet_pallets.workorder_original = mode.v_workorder_orginal;
                pallet_pallets.packrule_string = mode.v_packrule_string;
                pallet_pallets.product_code_original = mode.v_product_code_original;
                pallet_pallets.shift_type = Convert.ToByte(mode.v_shift_type);
                pallet_pallets.power_grade_group_id = workorderMfg.power_grade_group_id;
                pallet_pallets.mod_color = workorderMfg.mod_color;
                pallet_pallets.frame_length_desc = packInfo.frame_length_desc;
                pallet_pallets.is_DownshiftPack = is_DownshiftPack;//新增降档包装逻辑，需要再此处判断。  mode.v_packrule_string 中有三个工单参数，说明该托盘中组件用的是拆包新工单.是降档包装
                pallet_pallets.FullNumber = mode.FullNumber;
                pallet_pallets.Operators = mode.Operators;

                // The number returned to the caller is the one just built, and it is only set
                // after this insert succeeds.
                var num = _packPalletsRepository.AddSingleBool(pallet_pallets);
                if (!num)
                {
                    res.ErrorMsg = "包装表插入失败!!";
                    return res;
                }
            }
            else
            {
                res.ErrorMsg = "包装流水号数量已满!!";
                return res;
            }
            #endregion
            res.palletNum = palletNum;
            return res;
        }



        /// <summary>
        /// 固定栈板,创建新托盘
        /// </summary>
        /// <param name="mode">亮检队列信息</param>
        /// <returns>新托盘</returns>
        public NewPalletNum CreatFixPallet(NewPalletGet mode)
        {

            // Differs from CreatPallet in three ways. No sequence is read or saved. No assembly
            // lookup is made, so jbox_type and frame_length_desc stay null. Container and material
            // code are also stored.
            NewPalletNum res = new NewPalletNum();

            #region 获取电池片信息
            bool is_DownshiftPack = false;
            if (mode.v_packrule_string.Length - mode.v_packrule_string.Replace("!!:", "").Length == 3)
            {
                is_DownshiftPack = true;
            }
            var cell = _cfgProductRepository.QueryList(s => s.product_code == mode.v_product_code).FirstOrDefault();
            #endregion

            //工单信息
            var workorderMfg = _workOrderRepository.QueryList(s => s.workorder == mode.v_workorder).FirstOrDefault();

            // The caller's pallet number is used as given; nothing here checks it against existing
            // pallets.
            string palletNum = mode.palletNumber;
            var pallet_pallets = new pack_pallets();
            pallet_pallets.pallet_nbr = palletNum;
            pallet_pallets.wks_id = mode.v_wks;
            pallet_pallets.pallet_qty = 0;
            pallet_pallets.pack_date = DateTime.Now;
            pallet_pallets.product_code = mode.v_product_code;
            pallet_pallets.workorder = mode.v_workorder;
            pallet_pallets.mark_label = mode.v_mark_label;
            pallet_pallets.power_grade = Convert.ToInt16(mode.v_power_grade);
            pallet_pallets.final_grade = mode.v_final_grade;
            pallet_pallets.current_grade = mode.v_current_grade;
            pallet_pallets.cell_color = mode.v_cell_color;
            pallet_pallets.FullNumber = mode.FullNumber;
            pallet_pallets.is_bond = 0;
            pallet_pallets.bonded_code = "N/A";
            pallet_pallets.pitch_hole = "N/A";
            pallet_pallets.jbox_type = null;
            pallet_pallets.cell_crys_type_id = cell.crys_type_id.ToString();
            pallet_pallets.workorder_original = mode.v_workorder_orginal;
            pallet_pallets.packrule_string = mode.v_packrule_string;
            pallet_pallets.product_code_original = mode.v_product_code_original;
            pallet_pallets.shift_type = Convert.ToByte(mode.v_shift_type);
            pallet_pallets.power_grade_group_id = workorderMfg.power_grade_group_id;
            pallet_pallets.mod_color = workorderMfg.mod_color;
            pallet_pallets.frame_length_desc = null;
            pallet_pallets.is_DownshiftPack = is_DownshiftPack;//新增降档包装逻辑，需要再此处判断。  mode.v_packrule_string 中有三个工单参数，说明该托盘中组件用的是拆包新工单.是降档包装
            pallet_pallets.FullNumber = mode.FullNumber;
            pallet_pallets.Operators = mode.Operators;
            pallet_pallets.container_nbr = mode.v_container_nbr;
            pallet_pallets.material_code = mode.material_code;

            // An insert failure returns a localized message through Lang.KH2 rather than a fixed
            // string.
            var num = _packPalletsRepository.AddSingleBool(pallet_pallets);
            if (!num)
            {
                res.ErrorMsg = Lang.KH2(20946, "包装表插入失败");
                return res;
            }
            res.palletNum = palletNum;
            return res;
        }


        /// <summary>
        /// 删除托盘
        /// </summary>
        /// <param name="pallet_nbr">托盘编号</param>
        /// <returns>删除结果 true or false</returns>
        public bool DeletePallet(string pallet_nbr)
        {
            // Both statements share this transaction, so modules are never left unbound from a
            // pallet row that still exists, or the reverse.
            _unitOfWork.BeginTran();
            try
            {
                // Modules are unbound first by clearing their pallet number and pack date.
                string sql = $@"update assembly_status set pallet_nbr=null, pack_date=null where pallet_nbr='{EscapeSqlLiteral(pallet_nbr)}'";
                int cell = _assemblyStatusRepository.ExecuteSql(sql); // 消除托盘下的组件

                // Only open pallets (pallet_status 0) are deleted; a pallet closed by ClosePallet
                // affects 0 rows here.
                string sqlP = $@"delete from pack_pallets where pallet_nbr='{EscapeSqlLiteral(pallet_nbr)}' AND pallet_status =0";
                int pallet = _packPalletsRepository.ExecuteSql(sqlP); // 删除托盘记录

                // Both counts must be at least 1, so an empty pallet or a closed one returns false
                // and everything rolls back.
                if (pallet < 1 || cell < 1)
                {
                    _unitOfWork.RollBackTran();
                    return false;
                }
                _unitOfWork.CommitTran();
                return true;
            }
            catch (Exception)
            {
                _unitOfWork.RollBackTran();
                return false;
            }
        }

        /// <summary>
        /// 关闭托盘
        /// </summary>
        /// <param name="pallet_nbr">托盘编号</param>
        /// <param name="container_nbr">料箱编号</param>
        /// <returns>关闭结果 true or false</returns>
        public bool ClosePallet(string pallet_nbr, string container_nbr)
        {
            _unitOfWork.BeginTran();
            try
            {
                // Sets status, container and end time in one statement; its row count is not
                // checked.
                string sql = $@"update pack_pallets set pallet_status=1, container_nbr='{EscapeSqlLiteral(container_nbr)}', end_time=getdate() where pallet_nbr='{EscapeSqlLiteral(pallet_nbr)}'";
                _assemblyStatusRepository.ExecuteSql(sql);


                // This second update's row count alone decides success; 0 rows means the pallet
                // number was not found.
                string sqlP = $@"update pack_pallets set pallet_status=1, end_time=getdate() where pallet_nbr='{EscapeSqlLiteral(pallet_nbr)}'";
                int pallet = _packPalletsRepository.ExecuteSql(sqlP); // 关闭托盘
                if (pallet < 1)
                {
                    _unitOfWork.RollBackTran();
                    return false;
                }
                _unitOfWork.CommitTran();
                return true;
            }
            catch (Exception)
            {
                _unitOfWork.RollBackTran();
                return false;
            }
        }

        /// <summary>
        /// 托盘组件查询
        /// </summary>
        /// <param name="pallet_nbr">托盘编号</param>
        /// <returns>托盘组件列表</returns>
        public List<assembly_status> GetPalletInfo(string pallet_nbr)
        {
            // Modules come back in packing order by pack_seq.
            return _assemblyStatusRepository.QueryList(s => s.pallet_nbr == pallet_nbr).OrderBy(s => s.pack_seq).ToList();
        }

        /// <summary>
        /// 托盘组件移除
        /// </summary>
        /// <param name="serial_nbr">组件ID</param>
        /// <returns>移除结果 true or false</returns>
        public bool RemoveSerial(string serial_nbr, ref string error)
        {
            _unitOfWork.BeginTran();
            try
            {
                // Assumes the serial exists, since serial is dereferenced at once.
                var serial = _assemblyStatusRepository.QuerySingle(s => s.serial_nbr == serial_nbr);
                string pallet_nbr = serial.pallet_nbr;

                // A pallet is never emptied one module at a time; the last module can only leave
                // through DeletePallet.
                if (_assemblyStatusRepository.QueryList(s => s.pallet_nbr == pallet_nbr).Count == 1)
                {
                    error = Lang.KH2(20952, "无法移除托盘中最后一块组件，请尝试删除此托盘重新入托");
                    _unitOfWork.RollBackTran();
                    return false;
                }

                // Clears pack_seq as well as the pallet link; the remaining modules keep their own
                // pack_seq values.
                string sqlC = $@"update assembly_status set pallet_nbr=null, pack_date=null,pack_seq=null where serial_nbr='{EscapeSqlLiteral(serial_nbr)}'";
                int cell = _assemblyStatusRepository.ExecuteSql(sqlC); // 去除组件下的托盘码

                // Keeps pallet_qty in step with the bound modules, for example a pallet holding 3
                // modules drops to 2.
                string sqlP = $@"update  pack_pallets set pallet_qty=pallet_qty-1 where pallet_nbr='{EscapeSqlLiteral(pallet_nbr)}'";
                int pallet = _packPalletsRepository.ExecuteSql(sqlP); // 托盘码数量减一

                // Both updates must touch rows; otherwise the unbind is undone too.
                if (cell < 1 || pallet < 1)
                {
                    _unitOfWork.RollBackTran();
                    return false;
                }
                _unitOfWork.CommitTran();
                return true;
            }
            catch (Exception)
            {
                _unitOfWork.RollBackTran();
                return false;
            }
        }

        /// <summary>
        /// 托盘组件查询
        /// </summary>
        /// <param name="serial_nbr">客户码</param>
        /// <returns>托盘组件</returns>
        public assembly_status SerialCheck(string serial_nbr)
        {
            // Returns null when no module has this serial.
            return _assemblyStatusRepository.QueryList(s => s.serial_nbr == serial_nbr).FirstOrDefault();
        }

        /// <summary>
        /// 保存装配信息
        /// </summary>
        /// <param name="assembly_Status"></param>
        /// <returns></returns>
        public bool SaveAssemblyStatus(assembly_status assembly_Status)
        {
            // The result is whatever the repository's UpdateSingle reports for the whole entity.
            return _assemblyStatusRepository.UpdateSingle(assembly_Status);
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a T-SQL string literal, for example
        /// O'Neil becomes O''Neil. A null input returns null, and string concatenation then inserts
        /// nothing between the quotes.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}

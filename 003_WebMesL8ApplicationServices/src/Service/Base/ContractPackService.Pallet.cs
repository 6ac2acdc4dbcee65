/*
 * Creates, reads, closes and dismantles packing pallets: a pallet row lives in pack_pallets, and
 * modules belong to it through the pallet_nbr column of their assembly_status rows. CreatFixPallet
 * inserts an empty pallet row with a zero count. DeletePallet, ClosePallet and RemoveSerial each
 * open a transaction on the shared unit of work, run raw SQL through two repositories, then commit
 * or roll back before returning. Their string values pass through EscapeSqlValue before being
 * concatenated into SQL. GetPalletInfo, SerialCheck and SaveAssemblyStatus are single repository
 * calls with no transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IMaterial;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;
using WebMes_L8.Infrastructure.unitOfWork;
using WebMes_L8.Domain.ViewModel;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ContractPackService : IContractPackService
    {
        /// <summary>
        /// 组木托盘
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public NewPalletNum CreatFixPallet(NewPalletGet mode)
        {
            NewPalletNum newPalletNum = new NewPalletNum();
            bool isDownshiftPack = false;
            // Each removed "!!:" shortens the string by three characters, so a difference of
            // exactly 3 means exactly one occurrence. For example, "A!!:B" (5) becomes "AB" (2),
            // giving 3 and true; two occurrences give 6 and leave the flag false.
            if (mode.v_packrule_string.Length - mode.v_packrule_string.Replace("!!:", "").Length == 3)
            {
                isDownshiftPack = true;
            }
            // The product config supplies the crystal type, and the work order supplies the power
            // grade group and module colour copied into the pallet row below.
            config_products Cfgproduct = _cfgProductRepository.QueryList(s => s.product_code == mode.v_product_code).FirstOrDefault();
            wo_mfg woMfg = _workOrderRepository.QueryList(s => s.workorder == mode.v_workorder).FirstOrDefault();
            string pallet_nbr = mode.palletNumber;

            //托盘表插入记录
            pack_pallets entity = new pack_pallets();
            entity.pallet_nbr = pallet_nbr;
            entity.wks_id = mode.v_wks;
            // The pallet starts with a count of 0; RemoveSerial later decrements this same column.
            entity.pallet_qty = 0;
            entity.pack_date = DateTime.Now;
            entity.product_code = mode.v_product_code;
            entity.workorder = mode.v_workorder;
            entity.mark_label = mode.v_mark_label;
            entity.power_grade = Convert.ToInt16(mode.v_power_grade);
            entity.final_grade = mode.v_final_grade;
            entity.current_grade = mode.v_current_grade;
            entity.cell_color = mode.v_cell_color;
            entity.FullNumber = mode.FullNumber;
            entity.is_bond = 0;
            entity.bonded_code = "N/A";
            entity.pitch_hole = "N/A";
            entity.jbox_type = null;
            entity.cell_crys_type_id = Cfgproduct.crys_type_id.ToString();
            entity.workorder_original = mode.v_workorder_orginal;
            entity.packrule_string = mode.v_packrule_string;
            entity.product_code_original = mode.v_product_code_original;
            entity.shift_type = Convert.ToByte(mode.v_shift_type);
            entity.power_grade_group_id = woMfg.power_grade_group_id;
            entity.mod_color = woMfg.mod_color;
            entity.frame_length_desc = null;
            entity.is_DownshiftPack = isDownshiftPack;
            entity.FullNumber = mode.FullNumber;
            entity.Operators = mode.Operators;
            entity.container_nbr = mode.v_container_nbr;
            entity.material_code = mode.material_code;
            // If the insert fails, only ErrorMsg is set and palletNum stays unset, so callers can
            // tell the two outcomes apart.
            if (!_packPalletsRepository.AddSingleBool(entity)) {
                newPalletNum.ErrorMsg=Lang.KH2(20946L, "包装表插入失败", new string[0]);
                return newPalletNum;
            }

            newPalletNum.palletNum = pallet_nbr;
            return newPalletNum;;

        }
        /// <summary>
        /// 删除包装表信息和托盘表信息
        /// </summary>
        /// <param name="pallet_nbr"></param>
        /// <returns></returns>
        public bool DeletePallet(string pallet_nbr)
        {
            _unitOfWork.BeginTran();
            try
            {
                // This first step unlinks every module on the pallet and clears its pack date; the
                // row count is kept for the check below.
                string updateStr = "update assembly_status set pallet_nbr=null, pack_date=null where pallet_nbr='" + EscapeSqlValue(pallet_nbr) + "'";
                int unlinkedModules = _assemblyStatusRepository.ExecuteSql(updateStr);

                string pallet_str = "delete from pack_pallets where pallet_nbr='" + EscapeSqlValue(pallet_nbr) + "' AND pallet_status =0";
                // The condition requires both steps to touch at least one row. A pallet with no
                // linked modules, or one whose pallet_status is not 0, therefore makes this return
                // false, and the rollback restores the module links.
                if (_packPalletsRepository.ExecuteSql(pallet_str) < 1|| unlinkedModules<1)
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
        /// 关托仓储方法
        /// </summary>
        /// <param name="pallet_nbr"></param>
        /// <param name="container_nbr"></param>
        /// <returns></returns>
        public bool ClosePallet(string pallet_nbr, string container_nbr)
        {
            _unitOfWork.BeginTran();
            try
            {
                // This statement writes to pack_pallets even though it is sent through the
                // assembly status repository; it sets the status, container and end time, and its
                // row count is not checked.
                string updateStr = "update pack_pallets set pallet_status=1, container_nbr='" + EscapeSqlValue(container_nbr) + "', end_time=getdate() where pallet_nbr='" + EscapeSqlValue(pallet_nbr) + "'";
                _assemblyStatusRepository.ExecuteSql(updateStr);

                string pallet_str = "update pack_pallets set pallet_status=1, end_time=getdate() where pallet_nbr='" + EscapeSqlValue(pallet_nbr) + "'";
                // Only this row count decides the outcome; if pallet_nbr matches no row, the
                // rollback also undoes the container update above.
                if (_packPalletsRepository.ExecuteSql(pallet_str) < 1)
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
        /// 获得托盘信息
        /// </summary>
        /// <param name="pallet_nbr"></param>
        /// <returns></returns>
        public List<assembly_status> GetPalletInfo(string pallet_nbr)
        {
            // Modules come back in their packing order, pack_seq ascending.
            return _assemblyStatusRepository.QueryList(s => s.pallet_nbr == pallet_nbr).OrderBy(s=>s.pack_seq).ToList();
        }

        /// <summary>
        /// 移除件仓储
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        public bool RemoveSerial(string serial_nbr, ref string error)
        {
            _unitOfWork.BeginTran();
            try
            {
                assembly_status entity = _assemblyStatusRepository.QuerySingle(s => s.serial_nbr == serial_nbr);
                string pallet_nbr = entity.pallet_nbr;
                // A pallet may not be left empty by this method; removing its last module requires
                // DeletePallet instead, and the error text tells the caller so.
                if (_assemblyStatusRepository.QueryList(s => s.pallet_nbr == pallet_nbr).Count == 1) {
                    error = Lang.KH2(20952L, "无法移除托盘中最后一块组件，请尝试删除此托盘重新入托", new string[0]);
                    _unitOfWork.RollBackTran();
                    return false;
                }
                string updateStr = "update assembly_status set pallet_nbr=null, pack_date=null,pack_seq=null where serial_nbr='" + EscapeSqlValue(serial_nbr) + "'";
                int flag = _assemblyStatusRepository.ExecuteSql(updateStr);

                // The stored count drops by one to match the module just unlinked; nothing here
                // stops it from going below zero.
                string plaStr = "update  pack_pallets set pallet_qty=pallet_qty-1 where pallet_nbr='" + EscapeSqlValue(pallet_nbr) + "'";
                int flag2 = _packPalletsRepository.ExecuteSql(plaStr);

                // Both updates must affect a row, or the unlink and the decrement are rolled back
                // together. Exceptions also end in a rollback with error left unchanged.
                if (flag < 1 || flag2 < 1)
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
        /// 件号对比仓储
        /// </summary>
        /// <param name="serial_nbr"></param>
        /// <returns></returns>
        public assembly_status SerialCheck(string serial_nbr) 
        {
            // Returns the first module with that serial number, or null when none exists.
            return _assemblyStatusRepository.QueryList(s=>s.serial_nbr==serial_nbr).FirstOrDefault();
        }

        public bool SaveAssemblyStatus(assembly_status assembly_Status)
        {
            // Returns the repository's success flag for updating the given row.
            return _assemblyStatusRepository.UpdateSingle(assembly_Status);
        }

        /// <summary>
        /// SQL字符串值转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Each single quote is doubled so the value stays inside its SQL literal; for example,
            // A'1 becomes A''1. A null input returns null, which string concatenation turns into
            // an empty literal ''.
            return value?.Replace("'", "''");
        }
    }
}

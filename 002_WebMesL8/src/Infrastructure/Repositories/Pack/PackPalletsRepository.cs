using WebMes_L8.Infrastructure.Entity.L8;
using System;
using System.Collections.Generic;
using System.Linq;
using Apewer.Source;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;
using SqlSugar;
using WebMes_L8.Domain.Enum;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// Repository for packing pallets: lookups, attribute reads, status and work order updates, and
    /// related sales orders.
    /// </summary>
    public class PackPalletsRepository: Repository<pack_pallets>, IPackPalletsRepository
    {
        public PackPalletsRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 根据Mark_Label获取实体信息
        /// </summary>
        /// <param name="markLabel"></param>
        /// <returns></returns>
        public List<pack_pallets> GetPackPalletByMarkLabel(string markLabel)
        {
            return Db.Queryable<pack_pallets>().Where(it => it.mark_label == markLabel).ToList();
        }

        /// <summary>
        /// 通过托盘编码,获取包装托盘信息
        /// </summary>
        /// <param name="codes"></param>
        /// <returns></returns>
        public List<pack_pallets> GetPackPalletByCodeList(string[] codes)
        {
            List<string> codesList = codes.ToList();
            // Only pallets with pallet_status 3 are returned; codes with any other status are left
            // out silently.
            return Db.Queryable<pack_pallets>().Where(it => codesList.Contains(it.pallet_nbr)&&it.pallet_status==(int)PalletStatusEnum.已入库).ToList();
        }

        /// <summary>
        /// 根据托盘号查询包装托盘
        /// </summary>
        /// <param name="palletNbrs">托盘号</param>
        /// <returns></returns>
        public List<pack_pallets> GetPackPalletByNbr(string[] palletNbrs)
        {
            return Db.SqlQueryable<pack_pallets>("select * from [mes_main].[dbo].[pack_pallets] where pallet_nbr in (@palletNbrs)").AddParameters(new { palletNbrs = palletNbrs }).ToList();
        }

        /// <summary>
        /// 查询托盘属性数据
        /// </summary>
        public object GetAttributeData(string palletNbr)
        {
            // frame_type and jbox_type keep only the text before the first ':' of attr_valuecode.
            // For example, "A1:xyz" gives "A1". Every module on the pallet produces a row, and
            // only the first is returned.
            var sql = @"
            SELECT ISNULL(SUBSTRING(f.attr_valuecode, 1, CHARINDEX(':', f.attr_valuecode + ':') - 1), '') frame_type,
                   ISNULL(SUBSTRING(e.attr_valuecode, 1, CHARINDEX(':', e.attr_valuecode + ':') - 1), '') jbox_type,
                   ISNULL(g.attr_valuecode, '') cell_type
            FROM [mes_main].[dbo].[pack_pallets] a
                LEFT JOIN [mes_main].[dbo].[assembly_status] c
                    ON c.pallet_nbr = a.pallet_nbr
                LEFT JOIN [mes_main].[dbo].[trace_componnet_lot] d1
                    ON d1.serial_nbr = c.serial_nbr
                       AND d1.part_type = 'JBOX'
                LEFT JOIN [mes_main].dbo.config_mat_attr e
                    ON e.part_nbr = d1.part_nbr
                       AND e.attr_code = 'jbox_type'
                LEFT JOIN [mes_main].[dbo].[trace_componnet_lot] d2
                    ON d2.serial_nbr = c.serial_nbr
                       AND d2.part_type = 'LFRAME'
                LEFT JOIN [mes_main].dbo.config_mat_attr f
                    ON f.part_nbr = d2.part_nbr
                       AND f.attr_code = 'frame_type'
                LEFT JOIN [mes_main].[dbo].[trace_componnet_lot] d3
                    ON d3.serial_nbr = c.serial_nbr
                       AND d3.part_type = 'CELL'
                LEFT JOIN [mes_main].dbo.config_mat_cell_attr g
                    ON g.part_nbr = d3.part_nbr
                       AND g.lot_nbr = d3.lot_nbr
                       AND g.attr_code = 'cell_type'
            WHERE a.pallet_nbr = @palletNbr";

            // Returns one row for the pallet; the values are empty strings where no attribute was
            // found.
            var data = Db.SqlQueryable<object>(sql)
                .AddParameters(new
                {
                    palletNbr = palletNbr
                }).First();
            return data;
        }

        public int ExecuteSql(string sql)
        {
            return Db.Ado.ExecuteCommand(sql);
        }

        /// <summary>
        /// 获取托盘信息列表
        /// </summary>
        /// <param name="palletNumbers"></param>
        /// <returns></returns>
        public List<object> GetPalletInfoList(string palletNumbers)
        {
            // Only pallets with pallet_status '1' are returned; any other status gives an empty
            // list.
            var sql = @"SELECT
       e.pallet_nbr,       e.power_grade,       e.final_grade,       e.current_grade,       e.cell_crys_type_id,       e.mod_color,       f.crys_type_id,       f.crys_type_desc,       f.mod_spec_id ,
       f.mod_spec_desc,       f.cell_qty,       ISNULL(e.oba_spot_check, '') obaspotcheck,	   f.crys_type_value,       f.mod_spec_value,       e.[wks_id],       e.[pallet_qty],       e.[pack_date],
       e.[product_code],       e.[workorder],       e.[mark_label],       e.[cell_color],       e.[tpt_type],       e.[is_bond],       e.[bonded_code],       e.[pitch_hole],       e.[jbox_type],
       e.[pallet_status],       e.[container_nbr],       e.[shelve_code],       e.[workorder_original],       e.[packrule_string],       e.[product_code_original],       e.[shift_type],       e.[power_grade_group_id],
       e.[end_time],       e.[check_nbr],       e.[pallet_station],st.check_status,st.check_status_desc,e.detention_status,e.stack_pallet_no
        FROM mes_main.dbo.pack_pallets e
        LEFT JOIN mes_main.dbo.config_products f ON e.product_code = f.product_code
	    left join pallets_check pa on pa.check_nbr  =e.check_nbr
        left join df_check_status st on pa.check_status=st.check_status

            WHERE e.pallet_nbr =@palletNbr and e.pallet_status = '1'";
            return Db.SqlQueryable<object>(sql).AddParameters(new { palletNbr = palletNumbers }).ToList();
        }

        /// <summary>
        /// 托盘详情
        /// </summary>
        /// <param name="palletNbr">托盘编码</param>
        /// <returns></returns>
        public object GetPalletDetail(string palletNbr)
        {
            // Joins only the module with pack_seq 1, so the result holds at most one serial number
            // for the pallet.
            var sqlParam = @"
select a.pallet_nbr, b.serial_nbr, a.workorder, a.product_code, a.power_grade, a.current_grade, a.final_grade
from mes_main.dbo.pack_pallets a
left join mes_main.dbo.assembly_status b on a.pallet_nbr = b.pallet_nbr and b.pack_seq = 1
where a.pallet_nbr = @palletNbr
";
            return Db.SqlQueryable<object>(sqlParam).AddParameters(new { palletNbr = palletNbr }).First();
        }

        public bool UpdatePalletStatus(string palletNbr)
        {
            // Rejects an empty pallet number before any database work.
            if (palletNbr.IsEmpty()) throw new ArgumentNullException();
            var sql = $@"
update mes_main.dbo.pack_pallets
set pallet_status = {4}
where pallet_nbr = @pallet_nbr
";
            var parameters = new List<global::System.Data.IDataParameter>
            {
                new global::System.Data.SqlClient.SqlParameter("@pallet_nbr", palletNbr)
            };
            using (var source = NewSource())
            {
                var execute = source.Execute(sql, parameters);

                if (!execute.Success)
                    throw new Exception(execute.Message);

                // An update that touches no rows is treated as a failure, so an unknown pallet
                // number throws instead of returning.
                if (execute.Rows < 1)
                    throw new Exception(Lang.KH2(130289L, "托盘【{0}】状态更新失败", new string[1]
                    {
                        palletNbr
                    }));
                return true;
            }
        }

        public List<OrderData> getOdersByPallets(string pack_pallets)
        {
            // The non-null and non-empty filters turn the left joins into inner joins, so pallets
            // without a work order or a sales order contribute nothing. DISTINCT collapses orders
            // that are shared by several pallets.
            var sql=
                @"select DISTINCT c.* from pack_pallets a
left join wo_mfg b on b.workorder = a.workorder
left join OrderData c on c.SaleOrder = b.sale_order
where b.workorder is not null and b.workorder <> ''  and c.SaleOrder is not null  and c.SaleOrder <>'' and  a.pallet_nbr in (@palletNbrs)";
             // The input is a comma-separated pallet list, which is split and expanded into IN
             // parameters.
             return   Db.SqlQueryable<OrderData>(sql).AddParameters(new { palletNbrs = pack_pallets.Split(',') }).ToList();

        }

        /// <summary>
        /// 更新托盘状态
        /// </summary>
        public bool UpdatePalletStatus(string[] palletNbrs, int status)
        {
            // An empty array throws before any SQL is built.
            if (palletNbrs.Count() < 1) throw new ArgumentNullException();
            var parameters = new List<global::System.Data.IDataParameter>();
            // The status is written as an integer literal; the pallet numbers are bound as
            // parameters. No row count is checked, so the method returns true even when no pallet
            // matched.
            var sql = $@"
update mes_main.dbo.pack_pallets
set pallet_status = {status}
where pallet_nbr in ({BuildPalletInList(palletNbrs, parameters)})
";
            using (var source = NewSource())
            {
                var execute = source.Execute(sql, parameters);

                if (!execute.Success)
                    throw new Exception(execute.Message);

                return true;
            }
        }

        /// <summary>
        /// 更换tool线订单号
        /// </summary>
        /// <param name="palletNbrs"></param>
        /// <param name="WorkOrderImport"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="Exception"></exception>
        public bool UpdatePalletWorkorder(string[] palletNbrs, New_WorkOrder_info WorkOrderImport)
        {
            if (palletNbrs.Count() < 1) throw new ArgumentNullException();
            // A null work order or product code is stored as an empty string. Both the current and
            // the original columns receive the new values.
            var parameters = new List<global::System.Data.IDataParameter>
            {
                new global::System.Data.SqlClient.SqlParameter("@workorder", (object)WorkOrderImport.workorder ?? string.Empty),
                new global::System.Data.SqlClient.SqlParameter("@product_code", (object)WorkOrderImport.product_code ?? string.Empty)
            };
            var sql = $@"
update mes_main.dbo.pack_pallets
set workorder = @workorder, workorder_original = @workorder,product_code = @product_code, product_code_original = @product_code
where pallet_nbr in ({BuildPalletInList(palletNbrs, parameters)})
";
            using (var source = NewSource())
            {
                var execute = source.Execute(sql, parameters);

                if (!execute.Success)
                    throw new Exception(execute.Message);

                return true;
            }
        }

        private static string BuildPalletInList(string[] palletNbrs, List<global::System.Data.IDataParameter> parameters)
        {
            var names = new List<string>();
            for (var i = 0; i < palletNbrs.Length; i++)
            {
                var name = "@pallet_nbr" + i;
                names.Add(name);
                parameters.Add(new global::System.Data.SqlClient.SqlParameter(name, (object)palletNbrs[i] ?? string.Empty));
            }
            return string.Join(",", names);
        }
    }
}

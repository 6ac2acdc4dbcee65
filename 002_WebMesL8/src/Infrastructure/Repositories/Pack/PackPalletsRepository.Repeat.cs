/*
 * Reads and updates packing pallets in mes_main.dbo.pack_pallets and looks up related module
 * attributes and sales orders. Lookups use the shared SqlSugar client Db, either as LINQ queries
 * returning entities or as raw SQL with named parameters returning untyped rows. The status and
 * work-order updates instead open an Apewer client through NewSource, run one statement, dispose
 * the client, and turn a failed execute into an exception. Lists of pallet numbers are bound as
 * one parameter per item (@pallet0, @pallet1, ...) rather than written into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using Apewer;
using Apewer.Source;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IPack;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Pack
{
    /// <summary>
    /// 托盘Repository
    /// </summary>
    public class PackPalletsRepository : Repository<pack_pallets>, IPackPalletsRepository
    {
        public PackPalletsRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// 根据打印标签获取托盘信息
        /// </summary>
        /// <param name="markLabel"></param>
        /// <returns></returns>
        public List<pack_pallets> GetPackPalletByMarkLabel(string markLabel)
        {
            // The label must match exactly; an unknown label yields an empty list.
            return Db.Queryable<pack_pallets>().Where(it => it.mark_label == markLabel).ToList();
        }

        /// <summary>
        /// 根据托盘号获取托盘集合
        /// </summary>
        /// <param name="codes"></param>
        /// <returns></returns>
        public List<pack_pallets> GetPackPalletByCodeList(string[] codes)
        {
            var codesList = codes.ToList();
            // Contains on the list becomes an IN filter on pallet_nbr, and only pallets whose
            // status is 3 are returned.
            return Db.Queryable<pack_pallets>().Where(it => codesList.Contains(it.pallet_nbr) && it.pallet_status == 3)
               .ToList();
        }

        /// <summary>
        /// 根据托盘号获取托盘集合 不过滤托盘状态
        /// </summary>
        /// <param name="palletNbrs"></param>
        /// <returns></returns>
        public List<pack_pallets> GetPackPalletByNbr(string[] palletNbrs)
        {
            var codesList = palletNbrs.ToList();
            // The same IN lookup as above but for any status; numbers that are not found are
            // simply missing from the result.
            return Db.Queryable<pack_pallets>().Where(it => codesList.Contains(it.pallet_nbr))
               .ToList();
        }

public object GetAttributeData(string palletNbr)
        {
            // Follows each module on the pallet to its JBOX, LFRAME and CELL component lots and
            // reads their material attributes, keeping only the text before the first ':' of the
            // type codes, e.g. 'ABC:xyz' gives 'ABC'. Every join is a LEFT JOIN, so a missing part
            // yields '' through ISNULL.
            var sql = $@"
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
            WHERE a.pallet_nbr = @pallet_nbr";

            // A pallet holds several modules, so the query can return several rows; First takes
            // one of them, and the SQL has no ORDER BY to say which.
            return Db.SqlQueryable<object>(sql).AddParameters(new { pallet_nbr = palletNbr }).First();
        }

        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public int ExecuteSql(string sql)
        {
            // Runs the given text as it stands and returns the affected-row count.
            return Db.Ado.ExecuteCommand(sql);
        }

        /// <summary>
        /// 查询托盘信息
        /// </summary>
        /// <param name="palletNumbers"></param>
        /// <returns></returns>
        public List<object> GetPalletInfoList(string palletNumbers)
        {
            // Adds crystal and module-spec details from config_products and the check status
            // description from the pallet's check record. Only one exact pallet number whose
            // status is '1' is matched, even though the parameter name is plural.
            var sql = @$"SELECT
       e.pallet_nbr,       e.power_grade,       e.final_grade,       e.current_grade,       e.cell_crys_type_id,       e.mod_color,       f.crys_type_id,       f.crys_type_desc,       f.mod_spec_id ,
       f.mod_spec_desc,       f.cell_qty,       ISNULL(e.oba_spot_check, '') obaspotcheck,	   f.crys_type_value,       f.mod_spec_value,       e.[wks_id],       e.[pallet_qty],       e.[pack_date],
       e.[product_code],       e.[workorder],       e.[mark_label],       e.[cell_color],       e.[tpt_type],       e.[is_bond],       e.[bonded_code],       e.[pitch_hole],       e.[jbox_type],
       e.[pallet_status],       e.[container_nbr],       e.[shelve_code],       e.[workorder_original],       e.[packrule_string],       e.[product_code_original],       e.[shift_type],       e.[power_grade_group_id],
       e.[end_time],       e.[check_nbr],       e.[pallet_station],st.check_status,st.check_status_desc,e.detention_status,e.stack_pallet_no
        FROM mes_main.dbo.pack_pallets e
        LEFT JOIN mes_main.dbo.config_products f ON e.product_code = f.product_code
	    left join pallets_check pa on pa.check_nbr  =e.check_nbr
        left join df_check_status st on pa.check_status=st.check_status

            WHERE e.pallet_nbr =@palletNumbers and e.pallet_status = '1'";
            var list = Db.SqlQueryable<object>(sql).AddParameters(new { palletNumbers }).ToList();
            return list;
        }

        public object GetPalletDetail(string palletNbr)
        {
            // Only the module with pack_seq 1 is joined, so there is one row per pallet; if that
            // module is absent, serial_nbr is null.
            var sql = @$"
select a.pallet_nbr, b.serial_nbr, a.workorder, a.product_code, a.power_grade, a.current_grade, a.final_grade
from mes_main.dbo.pack_pallets a
left join mes_main.dbo.assembly_status b on a.pallet_nbr = b.pallet_nbr and b.pack_seq = 1
where a.pallet_nbr = @palletNbr
";
            return Db.SqlQueryable<object>(sql).AddParameters(new { palletNbr }).First();
        }

        public bool UpdatePalletStatus(string palletNbr)
        {
            // An empty pallet number is rejected before any SQL is sent.
            if (palletNbr.IsEmpty())
                throw new ArgumentNullException();
            // The new status is always the constant 4; only the pallet number is a parameter.
            string sql = $@"
update mes_main.dbo.pack_pallets
set pallet_status = {4}
where pallet_nbr = @palletNbr
";
            using (IDbClient source = NewSource())
            {
                // The client is disposed when the using block ends, on success or on an exception.
                IExecute execute = source.Execute(sql, new[] { new SqlParameter("@palletNbr", palletNbr) });
                // A failed execute throws with its message. Zero affected rows also throws, with a
                // localized message naming the pallet, so a true return means at least one row
                // changed.
                if (!execute.Success)
                    throw new Exception(execute.Message);
                // 没有数据更新
                if (execute.Rows < 1)
                    throw new Exception(Lang.KH2(130289, "托盘【{0}】状态更新失败", palletNbr));
                return true;
            }
        }

        public List<OrderData> getOdersByPallets(string pack_pallets)
        {
            // Splits the comma list into numbered parameters, e.g. 'P1,P2' gives IN
            // (@pallet0,@pallet1). Items are not trimmed, so 'P1, P2' looks for ' P2'.
            var parameters = pack_pallets.Split(',').Select((p, i) => new SqlSugar.SugarParameter("@pallet" + i, p)).ToArray();
            // Goes from pallet to work order through wo_mfg.sale_order to OrderData. The WHERE
            // tests on b and c drop pallets without a work order or sales order, and DISTINCT
            // collapses an order that is shared by several pallets.
            var sql = $@"select DISTINCT c.* from pack_pallets a
left join wo_mfg b on b.workorder = a.workorder
left join OrderData c on c.SaleOrder = b.sale_order
where b.workorder is not null and b.workorder <> ''  and c.SaleOrder is not null  and c.SaleOrder <>'' and  a.pallet_nbr in ({string.Join(",", parameters.Select(p => p.ParameterName))})";
            var list = Db.SqlQueryable<OrderData>(sql).AddParameters(parameters).ToList();
            return list;
        }

        /// <summary>
        /// 修改托盘状态 目前用于分托保属性后重新更改托盘状态使用
        /// </summary>
        /// <param name="palletNbrs"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool UpdatePalletStatus(string[] palletNbrs, int status)
        {
            // An empty array throws; null entries are bound as empty strings.
            if (palletNbrs.Count() < 1)
                throw new ArgumentNullException();
            var parameters = palletNbrs.Select((p, i) => new SqlParameter("@pallet" + i, p ?? string.Empty)).ToList();
            // The status is written into the SQL as an int. Unlike the single-pallet overload, a
            // call that matches no rows still returns true.
            string sql = $@"
update mes_main.dbo.pack_pallets
set pallet_status = {status}
where pallet_nbr in ({string.Join(",", parameters.Select(p => p.ParameterName))})
";
            using (IDbClient source = NewSource())
            {
                IExecute execute = source.Execute(sql, parameters);
                if (!execute.Success)
                    throw new Exception(execute.Message);
                return true;
            }
        }

        /// <summary>
        /// Writes the same work order and product code into both the current and the original
        /// columns of every listed pallet, with null values stored as empty strings; the affected
        /// row count is not checked.
        /// </summary>
        public bool UpdatePalletWorkorder(string[] palletNbrs, New_WorkOrder_info WorkOrderImport)
        {
            if (palletNbrs.Count() < 1)
                throw new ArgumentNullException();
            var parameters = palletNbrs.Select((p, i) => new SqlParameter("@pallet" + i, p ?? string.Empty)).ToList();
            string sql = $@"
update mes_main.dbo.pack_pallets
set workorder = @workorder, workorder_original = @workorder,product_code = @product_code, product_code_original = @product_code
where pallet_nbr in ({string.Join(",", parameters.Select(p => p.ParameterName))})
";
            // These are appended after the pallet parameters, and because all parameters are
            // named, their position in the list does not matter.
            parameters.Add(new SqlParameter("@workorder", WorkOrderImport.workorder ?? string.Empty));
            parameters.Add(new SqlParameter("@product_code", WorkOrderImport.product_code ?? string.Empty));
            using (IDbClient source = NewSource())
            {
                IExecute execute = source.Execute(sql, parameters);
                if (!execute.Success)
                    throw new Exception(execute.Message);
                return true;
            }
        }
    }
}

/*
 * Reads virtual-id configuration from mes_main.dbo.config_virtualId and the related write-detail
 * and print-request tables, always limited to rows with _flag 1. String filters go in as named
 * parameters, often with nulls bound as empty strings, while numeric bounds and sort clauses are
 * appended to the SQL text. QueryWriteDetailByWksId returns an empty array for an empty wksId, and
 * DispatchPrint picks one of three queries by which location filter is set.
 */
using Apewer;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IManufacture;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Manufacture
{
    public class VirtualIdRepository : Repository<ConfigVirtualId>, IVirtualIdRepository
    {
        public VirtualIdRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }


        public ConfigVirtualId[] QueryConfigByWorkOrder(string workOrder)
        {
            string sql = "select * from mes_main.dbo.config_virtualId where _flag = 1 and workorder = @workorder";
            // A null work order is bound as empty, matching only configs whose workorder is empty.
            var conditions = new Dictionary<string, object>() { { "@workorder", workOrder ?? "" } };
            return Query<ConfigVirtualId>(sql, conditions);
        }

        public ConfigVirtualId[] AllConfigs()
        {
            string sql = $"select * from mes_main.dbo.config_virtualId where _flag = 1";
            return Query<ConfigVirtualId>(sql);
        }

        public ConfigVirtualId QueryConfigSingle(string wksId, string workOrder)
        {
            // With a work order, both work order and workstation must match; without one, a config
            // with status 1 on that workstation is chosen.
            string sql = workOrder.NotEmpty() ?
                "select * from mes_main.dbo.config_virtualId where _flag = 1  and workorder = @workorder and wks_id = @wksid" :
                "select * from mes_main.dbo.config_virtualId where _flag = 1  and status = 1 and wks_id = @wksid ";
            // Both keys are always bound, though the status branch refers only to @wksid.
            var conditions = new Dictionary<string, object>()
            {
                { "@wksid", wksId ?? "" },
                { "@workorder", workOrder ?? "" },
            };
            // First keeps the first row returned, with null as the fallback; there is no ORDER BY.
            return Query<ConfigVirtualId>(sql, conditions).First(default(ConfigVirtualId));
        }

        public ConfigVirtualId[] QueryConfig(string wksId)
        {
            string sql = "select * from mes_main.dbo.config_virtualId where _flag = 1 and  wks_id = @wksid";
            var conditions = new Dictionary<string, object>() { { "@wksid", wksId ?? "" } };
            return Query<ConfigVirtualId>(sql, conditions);
        }

        public VirtualIdWriteDetail[] QueryWriteDetailByWksId(string wksId, long begin = 0, long end = 0, Sort sort = Sort.Descend)
        {
            if (wksId.NotEmpty())
            {
                // Joining left but requiring c._flag = 1 keeps only details whose config row
                // exists and is live.
                string sql = $@"
select d.*
from virtualid_write_detail d
left join config_virtualid c on d.config_key = c._key
where c._flag = 1 and d._flag =1
and c.wks_id = @wksid
";
                // A half-open write_stamp range where zero leaves a side unbounded, e.g. begin 100
                // and end 200 keeps stamps from 100 up to but not including 200.
                if (begin != 0) { sql += $@"and d.write_stamp >= {begin}
"; }
                if (end != 0) { sql += $@"and d.write_stamp < {end}
"; }
                // Any other sort value adds no ORDER BY.
                if (sort == Sort.Ascend) { sql += $@"order by d._created
"; }
                else if (sort == Sort.Descend) { sql += $@"order by d._created desc
"; }
                var conditions = new Dictionary<string, object>() { { "@wksid", wksId } };
                return Query<VirtualIdWriteDetail>(sql, conditions);
            }
            // An empty wksId short-circuits to an empty array without querying.
            return new VirtualIdWriteDetail[0];
        }

        public VirtualIdPrintRequest[] DispatchPrint(string areaCode, string lineId, string wksId, long after)
        {
            // wksId wins over areaCode; with neither, all live requests are listed.
            if (wksId.NotEmpty())
            {
                string filter = "";
                // after is a long and goes into the SQL text; a nonzero value keeps only later
                // _created values.
                if (after != 0) { filter += $" and _created > {after} "; }
                string sql = $@"
select *
from virtualid_print_request
where _flag = 1 and wks_id = @wksid {filter}
order by _created desc";
                var conditions = new global::System.Collections.Generic.Dictionary<string, object>()
                {
                    { "@wksid", wksId },
                };
                return Query<VirtualIdPrintRequest>(sql, conditions);
            }
            else if (areaCode.NotEmpty())
            {
                string filter = "";
                if (after != 0) { filter += $" and r._created > {after} "; }
                var conditions = new global::System.Collections.Generic.Dictionary<string, object>();
                if (areaCode.NotEmpty()) { filter += " and w.area_code = @areacode "; conditions.Add("@areacode", areaCode); }
                if (lineId.NotEmpty()) { filter += " and w.line_id = @lineid "; conditions.Add("@lineid", lineId); }
                // The workstation join lets area and line filters act on config_workstation;
                // @areacode is always bound in this branch because the base WHERE references it.
                string sql = $@"
select r.*
from virtualid_print_request r 
inner join config_workstation w on r.wks_id = w.wks_id
where r._flag = 1 and w.area_code = @areacode {filter}
order by r._created desc
";
                return Query<VirtualIdPrintRequest>(sql, conditions);
            }
            else
            {
                string filter = "";
                if (after != 0) { filter += $" and _created > {after} "; }
                // With no location filter, the query takes no parameters.
                string sql = "select * from virtualid_print_request where _flag = 1 " + filter + " order by _created desc";
                return Query<VirtualIdPrintRequest>(sql);
            }
        }
    }
}

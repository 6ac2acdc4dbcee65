/*
 * Reads virtual-id configuration from mes_main.dbo.config_virtualId and the related write-detail
 * and print-request tables, always limited to rows with _flag 1. Config queries embed escaped
 * values as quoted literals, while DispatchPrint binds workstation, area and line values as
 * parameters and appends only the numeric time bound as text. An empty wksId gives an empty array
 * from QueryWriteDetailByWksId, and DispatchPrint picks its branch by which location filter is
 * set.
 */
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
            string sql = $"select * from mes_main.dbo.config_virtualId where _flag = 1 and workorder = '{Escape(workOrder)}'";
            return Query<ConfigVirtualId>(sql);
        }

        public ConfigVirtualId[] AllConfigs()
        {
            string sql = $"select * from mes_main.dbo.config_virtualId where _flag = 1";
            return Query<ConfigVirtualId>(sql);
        }
        public ConfigVirtualId QueryConfigSingle(string wksId, string workOrder)
        {
            // With a work order, the row must match both work order and workstation; without one,
            // any config with status 1 on the workstation qualifies.
            string sql = workOrder.NotEmpty() ? "select * from mes_main.dbo.config_virtualId where _flag = 1  and workorder = '" + Escape(workOrder) + "' and wks_id = '" + Escape(wksId) + "'"
                            : "select * from mes_main.dbo.config_virtualId where _flag = 1  and status = 1 and wks_id = '" + Escape(wksId) + "' ";
            // Only the first row is kept, in whatever order the database returns them.
            return Query<ConfigVirtualId>(sql).FirstOrDefault();

        }

        public ConfigVirtualId[] QueryConfig(string wksId)
        {
            string sql = "select * from mes_main.dbo.config_virtualId where _flag = 1 and  wks_id = '" + Escape(wksId) + "'";
            return Query<ConfigVirtualId>(sql);
        }
        // 查询IEE写入详情
        public VirtualIdWriteDetail[] QueryWriteDetailByWksId(string wksId, long begin = 0, long end = 0, Sort sort = Sort.Descend)
        {
            if (wksId.NotEmpty())
            {
                // The left join plus c._flag = 1 in the WHERE clause keeps only details whose
                // config row exists and is live.
                string sql = $@"
select d.*
from virtualid_write_detail d
left join config_virtualid c on d.config_key = c._key
where c._flag = 1 and d._flag =1
and c.wks_id = '{Escape(wksId)}'
";
                // begin and end form a half-open range on write_stamp and zero leaves that side
                // open, e.g. begin 100 and end 0 keeps every stamp from 100 up.
                if (begin != 0) sql += $"and d.write_stamp >= {begin}\r\n";
                if (end != 0) sql += $"and d.write_stamp < {end}\r\n";

                // A sort value other than Ascend or Descend leaves the result unordered.
                if (sort == Sort.Ascend)
                    sql += $"order by d._created\r\n";
                else if (sort == Sort.Descend)
                    sql += $"order by d._created desc\r\n";

                return Query<VirtualIdWriteDetail>(sql, true);
            }
            else
            {
                return new VirtualIdWriteDetail[0];
            }
        }

        // 查询IEE写入分发任务
        public VirtualIdPrintRequest[] DispatchPrint(string areaCode, string lineId, string wksId, long after)
        {
            // Branch priority is wksId first, then areaCode, then no location filter.
            if (wksId.NotEmpty())
            {
                string filter = "";
                // A nonzero after keeps requests created strictly later; every branch lists newest
                // first.
                if (after != 0) filter += $" and _created > {after} ";

                string sql = $@"
select *
from virtualid_print_request
where _flag = 1 and wks_id = @wksid {filter}
order by _created desc";
                var parames = new Dictionary<string, object>
                {
                    { "@wksid", wksId }
                };
                return Query<VirtualIdPrintRequest>(sql, parames);
            }
            else if (areaCode.NotEmpty())
            {
                string filter = "";
                if (after != 0) filter += $" and r._created > {after} ";

                var parames = new Dictionary<string, object>();
                if (areaCode.NotEmpty())
                {
                    filter += " and w.area_code = @areacode ";
                    parames.Add("@areacode", areaCode);
                }
                if (lineId.NotEmpty())
                {
                    filter += " and w.line_id = @lineid ";
                    parames.Add("@lineid", lineId);
                }
                // Joining config_workstation lets the area and line filters act on the
                // workstation's area_code and line_id.
                string sql = $@"
select r.*
from virtualid_print_request r 
inner join config_workstation w on r.wks_id = w.wks_id
where r._flag = 1 and w.area_code = @areacode {filter}
order by r._created desc
";
                return Query<VirtualIdPrintRequest>(sql, parames);
            }
            else
            {
                string filter = "";
                if (after != 0) filter += $" and _created > {after} ";
                // With no location filter, every live request is returned, optionally only those
                // after the given _created value.
                string sql = "select * from virtualid_print_request where _flag = 1 " + filter + " order by _created desc";
                return Query<VirtualIdPrintRequest>(sql);
            }

        }

    }
}

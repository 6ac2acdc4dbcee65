using System;
using System.Collections.Generic;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
  public  class CellDefectDetailRepository : Repository<cell_defect_detail>, ICellDefectDetailRepository
    {
        public CellDefectDetailRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        /// <summary>
        /// Rows are matched on the raw request time and on its China-date form, so a record saved
        /// under either spelling of the day is found; UNION also drops rows returned by both
        /// halves.
        /// </summary>
        public List<cell_defect_detail> ListGetCellDefectInfo(CellDefecListResquest requst,string userName) {
            // The request time is read as UTC; an unparsable value throws here.
            var time = DateTimeOffset.Parse(requst.Time).DateTime;
            // Uses the Windows zone id, so this lookup throws on hosts that only know IANA ids.
            TimeZoneInfo chinaTimZone = TimeZoneInfo.FindSystemTimeZoneById("China Standard Time");
            // Example: 2023-05-01T17:00Z converts to 2023-05-02 01:00 China time, so Time2 becomes
            // "2023-05-02".
            DateTime chinatime =TimeZoneInfo.ConvertTimeFromUtc(time, chinaTimZone);
            var chinaDate = chinatime.ToString("yyyy-MM-dd");
            string sql = $@"select * from mes_level2_iface.dbo.cell_defect_detail where _flag = 1 and area_code = @AreaCode and belong_date = @Time 
                        UNION
                        select * from mes_level2_iface.dbo.cell_defect_detail where _flag = 1 and area_code = @AreaCode and belong_date = @Time2";
            return Db.SqlQueryable<cell_defect_detail>(sql).AddParameters(new { AreaCode = requst.AreaCode, Time = requst.Time, Time2 = chinaDate }).ToList();
        }



        /// <summary>
        /// 新增或者编辑
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public string OperateCellDefect(CellDefectAddOrEditRequest request, string userName)
        {
            //校验
            string sqlQuery = $@"SELECT
	* 
FROM
	mes_level2_iface.dbo.cell_defect_detail 
WHERE
	_flag = 1 
	AND area_code = @area_code 
	AND line_id = @line_id 
	AND belong_date = @belong_date
	AND shift_type = @shift_type
	AND supplier_name = @supplier_name";
            // One active row is allowed per area, line, date, shift and supplier; these values
            // drive the duplicate check for both insert and edit.
            var queryParameters = new
            {
                area_code = request.area_code,
                line_id = request.line_id,
                belong_date = request.belong_date,
                shift_type = request.shift_type,
                supplier_name = request.supplier_name
            };
            // A positive id means edit; zero or a negative id means insert.
            if (request.id > 0)
            {
                var information = Db.SqlQueryable<cell_defect_detail>($"select * from mes_level2_iface.dbo.cell_defect_detail where _flag = 1 and id = '{request.id}'").ToList();
                // A missing or soft-deleted row (_flag not 1) cannot be edited.
                if (information.Count <= 0)
                {
                    return "编辑信息查找失败，已删除。";
                }
                // Excludes the row being edited so it is not counted as its own duplicate.
                sqlQuery += $" and id <> '{request.id}'";
                var isExist = Db.SqlQueryable<cell_defect_detail>(sqlQuery).AddParameters(queryParameters).Count();
                if (isExist > 0)
                {
                    return "相同数据已存在，修改失败。";
                }
                // The loaded row is updated in place so fields not copied below, such as
                // create_time and _flag, keep their stored values.
                var infoData = information.First();
                infoData.area_code = request.area_code;
                infoData.line_id = request.line_id;
                infoData.belong_date = request.belong_date;
                infoData.shift_type = request.shift_type;
                infoData.supplier_name = request.supplier_name;
                infoData.input_num = request.input_num;
                infoData.material_bbtj_num = request.material_bbtj_num;
                infoData.material_qj_num = request.material_qj_num;
                infoData.material_yh_num = request.material_yh_num;
                infoData.materia_other_num = request.materia_other_num;
                infoData.scribing_xf_num = request.scribing_xf_num;
                infoData.scribing_hp_num = request.scribing_hp_num;
                infoData.weld_fragment_num1 = request.weld_fragment_num1;
                infoData.weld_fragment_num2 = request.weld_fragment_num2;
                infoData.weld_fragment_num3 = request.weld_fragment_num3;
                infoData.weld_fragment_num4 = request.weld_fragment_num4;
                infoData.weld_fragment_num5 = request.weld_fragment_num5;
                infoData.weld_fragment_num6 = request.weld_fragment_num6;
                infoData.weld_fragment_num7 = request.weld_fragment_num7;
                infoData.weld_fragment_num8 = request.weld_fragment_num8;
                infoData.weld_fragment_num9 = request.weld_fragment_num9;
                infoData.weldp_bd_num1 = request.weldp_bd_num1;
                infoData.weldp_bd_num2 = request.weldp_bd_num2;
                infoData.weldp_bd_num3 = request.weldp_bd_num3;
                infoData.weldp_bd_num4 = request.weldp_bd_num4;
                infoData.weldp_bd_num5 = request.weldp_bd_num5;
                infoData.weldp_bd_num6 = request.weldp_bd_num6;
                infoData.weldp_bd_num7 = request.weldp_bd_num7;
                infoData.weldp_bd_num8 = request.weldp_bd_num8;
                infoData.weldp_bd_num9 = request.weldp_bd_num9;
                infoData.weldp_fragment_num1 = request.weldp_fragment_num1;
                infoData.weldp_fragment_num2 = request.weldp_fragment_num2;
                infoData.weldp_fragment_num3 = request.weldp_fragment_num3;
                infoData.weldp_fragment_num4 = request.weldp_fragment_num4;
                infoData.weldp_fragment_num5 = request.weldp_fragment_num5;
                infoData.weldp_fragment_num6 = request.weldp_fragment_num6;
                infoData.weldp_fragment_num7 = request.weldp_fragment_num7;
                infoData.weldp_fragment_num8 = request.weldp_fragment_num8;
                infoData.weldp_fragment_num9 = request.weldp_fragment_num9;
                infoData.lab_back_num1 = request.lab_back_num1;
                infoData.lab_fragment_num1 = request.lab_fragment_num1;
                infoData.lab_back_num2 = request.lab_back_num2;
                infoData.lab_fragment_num2 = request.lab_fragment_num2;
                infoData.lab_back_num3 = request.lab_back_num3;
                infoData.lab_fragment_num3 = request.lab_fragment_num3;
                infoData.lab_back_num4 = request.lab_back_num4;
                infoData.lab_fragment_num4 = request.lab_fragment_num4;
                infoData.lab_back_num5 = request.lab_back_num5;
                infoData.lab_fragment_num5 = request.lab_fragment_num5;
                infoData.lab_back_num6 = request.lab_back_num6;
                infoData.lab_fragment_num6 = request.lab_fragment_num6;
                infoData.lab_back_num7 = request.lab_back_num7;
                infoData.lab_fragment_num7 = request.lab_fragment_num7;
                infoData.lab_back_num8 = request.lab_back_num8;
                infoData.lab_fragment_num8 = request.lab_fragment_num8;
                infoData.lab_back_num9 = request.lab_back_num9;
                infoData.lab_fragment_num9 = request.lab_fragment_num9;
                infoData.other_fragment_num = request.other_fragment_num;
                infoData.total_count = request.total_count;
                infoData.total_fragment_rate = request.total_fragment_rate;
                // The editor overwrites create_user.
                infoData.create_user = userName;
                infoData.llremark = request.llremark;
                infoData.hpremark = request.hpremark;
                infoData.hjxfremark = request.hjxfremark;
                infoData.hjcremark = request.hjcremark;
                infoData.dfremark = request.dfremark;
                var res = Db.Updateable(infoData).ExecuteCommand();
                if (res <= 0)
                {
                    return "修改失败";
                }
                // An empty string signals success; any other return is the message to show.
                return string.Empty;
            }
            else
            {
                var isExist = Db.SqlQueryable<cell_defect_detail>(sqlQuery).AddParameters(queryParameters).Count();
                if (isExist > 0)
                {
                    return "新增的记录已存在，请查询后进行修改数据。";
                }
                // The request object itself is inserted, so it must be a cell_defect_detail; id is
                // left as sent.
                var cellDefect = request;
                // New rows start active; deletion later sets _flag to 2.
                cellDefect._flag = 1;
                cellDefect.create_time=DateTime.Now;
                cellDefect.create_user = userName;
                var res = Db.Insertable<cell_defect_detail>(cellDefect).ExecuteCommand();
                if (res <= 0)
                {
                    return "新增失败";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Soft delete: the row stays in the table with _flag 2, and all readers here filter on
        /// _flag 1.
        /// </summary>
        public string DeleteCellDefect(CellDefectDetailDeleteRequest request)
        {
            //校验
            var information = Db.SqlQueryable<cell_defect_detail>("select * from mes_level2_iface.dbo.cell_defect_detail where _flag = 1 and id = @id").AddParameters(new { id = request.Id }).ToList();
            // Already-deleted or unknown ids return the not-found message instead of failing
            // silently.
            if (information.Count <= 0)
            {
                return "编辑信息查找失败，已删除。";
            }
            var infoData = information.First();
            infoData._flag = 2;
            var res = Db.Updateable(infoData).ExecuteCommand();
            if (res <= 0)
            {
                return "删除失败";
            }
            return string.Empty;
        }

    }
}

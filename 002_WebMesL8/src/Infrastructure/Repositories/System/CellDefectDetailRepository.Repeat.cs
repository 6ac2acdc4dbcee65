/*
 * Keeps one live row of cell defect counts per area, line, date, shift and supplier in
 * cell_defect_detail, where _flag 1 marks a live row and 2 a deleted one. The listing reads live
 * rows for an area on two dates. The save method either edits an existing live row or inserts a
 * new one after a duplicate check on those five keys, and the delete method only changes the flag.
 * Save and delete report success as an empty string and failure as a message for the caller to
 * show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class CellDefectDetailRepository : Repository<cell_defect_detail>
    , ICellDefectDetailRepository
    {
        public CellDefectDetailRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }


        /// <summary>
        /// 获取产线的不良记录
        /// </summary>
        /// <param name="requst"></param>
        /// <returns></returns>
        public List<cell_defect_detail> ListGetCellDefectInfo(CellDefecListResquest requst, string userName)
        {
            // requst.Time must parse as a DateTimeOffset or a FormatException escapes. DateTime
            // drops the offset, and ConvertTimeFromUtc then treats that clock time as UTC, so
            // 16:30 becomes 00:30 of the next day in China Standard Time and the formatted date is
            // one day later.
            var yesterDayDateTemp = DateTimeOffset.Parse(requst.Time).DateTime;
            var timeZone = TimeZoneInfo.FindSystemTimeZoneById("China Standard Time");
            var yenterday = TimeZoneInfo.ConvertTimeFromUtc(yesterDayDateTemp, timeZone);
            var yesDateTime = yenterday.ToString("yyyy-MM-dd");
            // The first branch matches belong_date against the raw request text and the second
            // against the converted date. UNION merges the two and drops rows that appear in both,
            // so a record is never listed twice.
            var sql = @"select * from mes_level2_iface.dbo.cell_defect_detail where _flag = 1 and area_code = @areaCode and belong_date = @time 
                        UNION
                        select * from mes_level2_iface.dbo.cell_defect_detail where _flag = 1 and area_code = @areaCode and belong_date = @yesDate";
            return Db.SqlQueryable<cell_defect_detail>(sql)
                .AddParameters(new { areaCode = requst.AreaCode, time = requst.Time, yesDate = yesDateTime })
                .ToList();
        }
        
        /// <summary>
        /// 操作不良检查记录
        /// </summary>
        /// <param name="request"></param>
        /// <param name="userName"></param>
        /// <returns></returns>
        public string OperateCellDefect(CellDefectAddOrEditRequest request, string userName)
        {
            // The five columns in this filter form the duplicate key. Only live rows count, so a
            // deleted row never blocks a new one.
            var sqlSearch = @"SELECT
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
            // One parameter object serves both paths, and id is only referenced once the edit path
            // appends its exclusion clause.
            var searchParams = new
            {
                area_code = request.area_code,
                line_id = request.line_id,
                belong_date = request.belong_date,
                shift_type = request.shift_type,
                supplier_name = request.supplier_name,
                id = request.id
            };

            //如果是修改就先进行修改
            if (request.id > 0)
            {
                //先查询出来是否存在对应记录
                var list = Db.SqlQueryable<cell_defect_detail>(@"select * from mes_level2_iface.dbo.cell_defect_detail where _flag = 1 and id = @id").AddParameters(new { id = request.id }).ToList();

                // A missing or already deleted id stops the edit before any write.
                if (list.Count <= 0)
                {
                    return "编辑信息查找失败，已删除。";
                }

                // Excluding the edited row itself lets a save that keeps the same key pass, while
                // any other live row with that key rejects the change.
                sqlSearch = sqlSearch + " and id <> @id";

                var search = Db.SqlQueryable<cell_defect_detail>(sqlSearch).AddParameters(searchParams).Count();

                if (search > 0)
                {
                    return "相同数据已存在，修改失败。";
                }

                // The loaded entity is overwritten field by field, so columns not copied here,
                // such as _flag and create_time, keep their stored values. create_user is replaced
                // by the user making this edit.
                var entity = list.First();
                //更新数据
                entity.area_code = request.area_code;
                entity.line_id = request.line_id;
                entity.belong_date = request.belong_date;
                entity.shift_type = request.shift_type;
                entity.supplier_name = request.supplier_name;
                entity.input_num = request.input_num;
                entity.material_bbtj_num = request.material_bbtj_num;
                entity.material_qj_num = request.material_qj_num;
                entity.material_yh_num = request.material_yh_num;
                entity.materia_other_num = request.materia_other_num;
                entity.scribing_xf_num = request.scribing_xf_num;
                entity.scribing_hp_num = request.scribing_hp_num;
                entity.weld_fragment_num1 = request.weld_fragment_num1;
                entity.weld_fragment_num2 = request.weld_fragment_num2;
                entity.weld_fragment_num3 = request.weld_fragment_num3;
                entity.weld_fragment_num4 = request.weld_fragment_num4;
                entity.weld_fragment_num5 = request.weld_fragment_num5;
                entity.weld_fragment_num6 = request.weld_fragment_num6;
                entity.weld_fragment_num7 = request.weld_fragment_num7;
                entity.weld_fragment_num8 = request.weld_fragment_num8;
                entity.weld_fragment_num9 = request.weld_fragment_num9;
                entity.weldp_bd_num1 = request.weldp_bd_num1;
                entity.weldp_bd_num2 = request.weldp_bd_num2;
                entity.weldp_bd_num3 = request.weldp_bd_num3;
                entity.weldp_bd_num4 = request.weldp_bd_num4;
                entity.weldp_bd_num5 = request.weldp_bd_num5;
                entity.weldp_bd_num6 = request.weldp_bd_num6;
                entity.weldp_bd_num7 = request.weldp_bd_num7;
                entity.weldp_bd_num8 = request.weldp_bd_num8;
                entity.weldp_bd_num9 = request.weldp_bd_num9;

                entity.weldp_fragment_num1 = request.weldp_fragment_num1;
                entity.weldp_fragment_num2 = request.weldp_fragment_num2;
                entity.weldp_fragment_num3 = request.weldp_fragment_num3;
                entity.weldp_fragment_num4 = request.weldp_fragment_num4;
                entity.weldp_fragment_num5 = request.weldp_fragment_num5;
                entity.weldp_fragment_num6 = request.weldp_fragment_num6;
                entity.weldp_fragment_num7 = request.weldp_fragment_num7;
                entity.weldp_fragment_num8 = request.weldp_fragment_num8;
                entity.weldp_fragment_num9 = request.weldp_fragment_num9;
                entity.lab_back_num1 = request.lab_back_num1;
                entity.lab_fragment_num1 = request.lab_fragment_num1;
                entity.lab_back_num2 = request.lab_back_num2;
                entity.lab_fragment_num2 = request.lab_fragment_num2;
                entity.lab_back_num3 = request.lab_back_num3;
                entity.lab_fragment_num3 = request.lab_fragment_num3;
                entity.lab_back_num4 = request.lab_back_num4;
                entity.lab_fragment_num4 = request.lab_fragment_num4;
                entity.lab_back_num5 = request.lab_back_num5;
                entity.lab_fragment_num5 = request.lab_fragment_num5;
                entity.lab_back_num6 = request.lab_back_num6;
                entity.lab_fragment_num6 = request.lab_fragment_num6;
                entity.lab_back_num7 = request.lab_back_num7;
                entity.lab_fragment_num7 = request.lab_fragment_num7;
                entity.lab_back_num8 = request.lab_back_num8;
                entity.lab_fragment_num8 = request.lab_fragment_num8;
                entity.lab_back_num9 = request.lab_back_num9;
                entity.lab_fragment_num9 = request.lab_fragment_num9;
                entity.other_fragment_num = request.other_fragment_num;
                entity.total_count = request.total_count;
                entity.total_fragment_rate = request.total_fragment_rate;
                entity.create_user = userName;
                entity.llremark = request.llremark;
                entity.hpremark = request.hpremark;
                entity.hjxfremark = request.hjxfremark;
                entity.hjcremark = request.hjcremark;
                entity.dfremark = request.dfremark;
                
                // An update that affects no row is reported as failure, even though the row was
                // found just before.
                if (Db.Updateable(entity).ExecuteCommand() <= 0)
                {
                    return "修改失败";
                }
            }
            else
            {
                //如果已经有了这条记录就不再添加
                var searchOldData = Db.SqlQueryable<cell_defect_detail>(sqlSearch).AddParameters(searchParams).Count();
                if (searchOldData > 0)
                {
                    return "新增的记录已存在，请查询后进行修改数据。";
                }

                // The request object itself is marked live, stamped with local server time and the
                // current user, and inserted as a cell_defect_detail, so this call changes the
                // caller's request.
                var entity = request;
                entity._flag = 1;
                entity.create_time = DateTime.Now;
                entity.create_user = userName;

                if (Db.Insertable(entity as cell_defect_detail).ExecuteCommand() <= 0)
                {
                    return "新增失败";
                }
            }
            // An empty string is the success signal shared with DeleteCellDefect.
            return "";
        }

        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public string DeleteCellDefect(CellDefectDetailDeleteRequest request)
        {
            //先查询出来是否存在对应记录
            var list = Db.SqlQueryable<cell_defect_detail>(@"select * from mes_level2_iface.dbo.cell_defect_detail where _flag = 1 and id = @id").AddParameters(new { id = request.Id }).ToList();
            // Only live rows are found, so deleting the same id a second time returns the
            // not-found message.
            if (list.Count <= 0)
            {
                return "编辑信息查找失败，已删除。";
            }

            // Deletion is soft: the row stays in the table with _flag set to 2, which every query
            // in this class filters out.
            var entity = list.First();
            //更新数据
            entity._flag = 2;
            if (Db.Updateable(entity).ExecuteCommand() <= 0)
            {
                return "删除失败";
            }
            return "";
        }

    }
}

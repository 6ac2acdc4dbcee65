/*
 * Reads the active positions of a sorting line together with the line's default position, and
 * updates that default. The reads use the SqlSugar client Db. The update runs on a connection from
 * Config.MesLevel2 rather than Db, and reports failure by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class SeparatorPositionsRepository : Repository<separator_positions>, ISeparatorPositionsRepository
    {
        public SeparatorPositionsRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }

        /// <summary>
        /// Only positions with active_flag 1 are returned. A line with none gives an empty list.
        /// </summary>
        public List<separator_positions> GetPositionsList(string lineId)
        {
            return Db.Queryable<separator_positions>().Where(it => it.active_flag == 1 && it.line_id == lineId).ToList();
        }
        /// <summary>
        /// Collects return_value from the line's active positions. It then takes default_position
        /// from the first active line that matches both area and line id, and turns it into a
        /// string.
        /// </summary>
        public GetDefaultPositionAndList GetDefaultPositionAndList(string area,string lineId)
        {
            var query = Db.Queryable<separator_positions>().Where(x => x.active_flag == 1 && x.line_id == lineId);
            string[] positionList = query.Select(b=>b.return_value).ToArray();
            separator_lines model= Db.Queryable<separator_lines>().Where(x => x.active_flag == 1 && x.area_code==area && x.line_id==lineId).ToList().FirstOrDefault();
           
            return new GetDefaultPositionAndList { positionList = positionList, defaultPosition=Convert.ToString(model?.default_position) ?? string.Empty};
        }
        /// <summary>
        /// position is an int, so it is written into the SQL text as a number, while area and line
        /// are bound as parameters, with null becoming an empty string. A failed command throws
        /// SqlException carrying the result. Zero affected rows throws an Exception with the
        /// message "没有找到线别。".
        /// </summary>
        public void UpdateDefaultPosition(string area,string line,int position)
        {
            // The using block disposes the connection once the update finishes or throws.
            using (var mesLevel2 = Config.MesLevel2())
            {
                var sql = $"UPDATE separator_lines SET default_position={position} WHERE area_code = @area AND line_id = @line ";
                var parameters = new IDataParameter[]
                {
                    new global::System.Data.SqlClient.SqlParameter("@area", area ?? string.Empty),
                    new global::System.Data.SqlClient.SqlParameter("@line", line ?? string.Empty)
                };
                var exec = mesLevel2.Execute(sql, parameters, false);
                if (!exec.Success) throw new SqlException(exec, null);
                if (exec.Rows < 1) throw new Exception("没有找到线别。");

            }
        }
    }
}

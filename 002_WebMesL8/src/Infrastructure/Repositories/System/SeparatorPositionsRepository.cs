using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Apewer.Source;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
   public class SeparatorPositionsRepository:Repository<separator_positions>, ISeparatorPositionsRepository
    {
        public SeparatorPositionsRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<separator_positions> GetPositionsList(string lineId)
        {
            return Db.Queryable<separator_positions>().Where(it => it.active_flag == 1 && it.line_id == lineId).ToList();
        }


        /// <summary>
        /// Gives the return_value of each active position on the line, plus that line's default
        /// position. When no active line matches both the area and the line id, the default is "".
        /// </summary>
        public GetDefaultPositionAndList GetDefaultPositionAndList(string area,string lineId)
        {

            var positions =Db.Queryable<separator_positions>()
                    .Where(x => x.active_flag == 1 && x.line_id == lineId).Select(b => b.return_value).ToArray();
            var separatorLine = Db.Queryable<separator_lines>()
                .Where(x => x.active_flag == 1 && x.area_code == area && x.line_id == lineId).ToList().FirstOrDefault();

            var getDefaultPositionAndList = new GetDefaultPositionAndList()
            {
                positionList = positions,
               defaultPosition = separatorLine?.default_position ?? ""
            };
            return getDefaultPositionAndList;
        }

        /// <summary>
        /// This uses its own Level2 connection instead of the unit of work, so it does not join any
        /// open transaction.
        /// </summary>
        public void UpdateDefaultPosition(string area, string line, string position)
        {
            using (var cn = Config.MesLevel2())
         {
            
            string sql = "UPDATE separator_lines SET default_position=@position WHERE area_code =@area AND line_id = @line ";
            var parameters = new IDataParameter[]
            {
               new global::System.Data.SqlClient.SqlParameter("@position", position ?? ""),
               new global::System.Data.SqlClient.SqlParameter("@area", area ?? ""),
               new global::System.Data.SqlClient.SqlParameter("@line", line ?? "")
            };
            var execute = cn.Execute(sql, parameters, false);
            // A failed statement is raised as a SqlException carrying the result.
            if (!execute.Success)
            {
               throw new SqlException(execute, null);
            }

            // Zero affected rows means the area/line pair does not exist, and that is reported as
            // an error rather than returning quietly.
            if (execute.Rows < 1)
            {
              throw new Exception("没有找到线别。");
            }
         }

        }
    }
}

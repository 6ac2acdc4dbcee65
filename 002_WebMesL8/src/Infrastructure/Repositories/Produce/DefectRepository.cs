using System.Collections.Generic;
using System.Linq;
using SqlSugar;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;
using defects = WebMes_L8.Infrastructure.Entity.L8.defects;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class DefectRepository : Repository<defects>, IDefectRepository
    {
        public DefectRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        { }

         

        public List<defects> GetCheckDataByWks(string wksId)
        {
            return Db.Queryable<defects>().Where(it => it.wks_id == wksId).ToList();
        }

        /// <summary>
        /// Inserts every record in one command and returns the affected row count; an empty list
        /// inserts nothing.
        /// </summary>
        public int AddDefects(List<defects> defectsList)
        {
            return Db.Insertable(defectsList).ExecuteCommand();

        }

        public List<object> GetDefectListForQuality(string serialNbr)
        {
          
            // Type 555 rows are always kept and show '-' for type and group; other rows are
            // dropped unless their type exists in config_defect_type.
            string sqltext =  @"SELECT top(2000)a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,
            CASE WHEN a.defect_type_id = 555 THEN '-' ELSE b.defect_type_desc END as defect_type_name,
            CASE WHEN a.defect_type_id = 555 THEN '-' ELSE c.defect_group_name END as defect_group_name,
            a.remark,a.defect_position,a.according_std,a.operator,
            ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
            case 
            when a.process_code_desc <> '' then a.process_code_desc
            else e.wks_desc 
            end wks_desc
            ,a.process_code
            ,a.defect_cell_qty
            FROM defects a
            left join config_defect_type b
            on a.defect_type_id=b.defect_type_id
            left join config_defect_group c
            on b.defect_group_id=c.defect_group_id
            left join config_workstation e
	            on a.wks_id=e.wks_id
            where a.serial_nbr=@serial_nbr
              and (a.defect_type_id = 555 or (a.defect_type_id <> 555 and b.defect_type_id is not null))
            order by a.create_date desc";

            return Db.SqlQueryable<object>(sqltext)
                    .AddParameters(new { serial_nbr = serialNbr })
                    .ToList();
        }
    }
}

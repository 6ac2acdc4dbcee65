/*
 * Reads and inserts defect records. Defects can be listed by workstation, inserted as a batch, or
 * listed for one serial number with their type, group and station descriptions joined in.
 */
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class DefectRepository : Repository<defects>, IDefectRepository
    {
        public DefectRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {

        }
        public List<defects> GetCheckDataByWks(string wksId)
        {
            return Db.Queryable<defects>().Where(it => it.wks_id == wksId).ToList();
        }

        /// <summary>
        /// Inserts the whole list in one SqlSugar insert and returns the number
        /// of rows written.
        /// </summary>
        public int AddDefects(List<defects> defectsList)
        {
            return Db.Insertable<defects>(defectsList).ExecuteCommand();
        }

        /// <summary>
        /// Returns up to 2000 of the serial number's defects, newest first, as dynamic rows. The
        /// inner joins drop defects whose type or group is missing, while the left join keeps
        /// defects with no known workstation. need_ChangeCell_flag falls back to 1 when null.
        /// wks_desc takes process_code_desc when it is a non-empty string, and otherwise the
        /// workstation description. A null process_code_desc also falls to the workstation
        /// description, because NULL &lt;&gt; '' is not true.
        /// </summary>
        public List<dynamic> GetDefectListForQuality(string serialNbr)
        {
            var sql = @"SELECT top(2000)a.aiid,a.serial_nbr,a.wks_id,a.create_date,a.defect_type_id,
            b.defect_type_desc as defect_type_name,b.defect_group_id,c.defect_group_name,
            a.remark,a.defect_position,a.according_std,a.operator,
            ISNULL(b.need_ChangeCell_flag,1) need_ChangeCell_flag,
            case 
            when a.process_code_desc <> '' then a.process_code_desc
            else e.wks_desc 
            end wks_desc
            ,a.process_code
            ,a.defect_cell_qty
            FROM defects a
            inner join config_defect_type b
            on a.defect_type_id=b.defect_type_id
            inner join config_defect_group c
            on b.defect_group_id=c.defect_group_id
            left join config_workstation e
	            on a.wks_id=e.wks_id
            where a.serial_nbr=@serial_nbr
            order by a.create_date desc";

            return Db.SqlQueryable<dynamic>(sql).AddParameters(new { serial_nbr=serialNbr} ).ToList();
        }


    }
}

using Apewer.Source;
using SqlSugar;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces.IProduce;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    /// <summary>
    /// 目检数据层
    /// </summary>
    public class QcVisitRepository: Repository<qc_visit>, IQcVisitRepository
    {
        public QcVisitRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// 根据工位获取对应的检查信息
        /// </summary>
        /// <param name="wksId"></param>
        /// <returns></returns>
        public List<qc_visit> GetCheckDataByWks(string wksId)
        {
            // Matches wks_id exactly and returns an empty list when no visit has that workstation.
            return Db.Queryable<qc_visit>().Where(it => it.wks_id == wksId).ToList();
        }

        #region 目检保存
        /// <summary>
        /// 目检保存
        /// </summary>
        /// <returns></returns>
        public int InsertQCVisist(List<qc_visit> qcVisit)
        {
            int result = 0;
            foreach (var item in qcVisit)
            {
                // GetUni may write a new GUID onto an earlier visit row before this insert runs,
                // so that row and the new one end up sharing the same UniqueId.
                dynamic uni = GetUni(item.serial_nbr);
                if (uni == null)
                {
                    // Stops at the first serial with no earlier H or PENDING visit. Items already
                    // inserted in this loop stay in the table, and the remaining items are
                    // skipped.
                    return 0;
                }
                item.UniqueId = uni.uni;
                result = Db.Insertable(item).ExecuteCommand();
            }

            // Holds only the count from the last insert, not a total. For example, three items
            // that each insert one row return 1.
            return result;
        }
        /// <summary>
        /// 目检保存
        /// </summary>
        /// <returns></returns>
        public int InsertQCVisistFX(List<qc_visit> qcVisit)
        {
            int result = 0;
            foreach (var item in qcVisit)
            {
                // The earlier visit is looked up per item, so items sharing a serial number all
                // resolve to the same latest P or PENDING row.
                dynamic uni = GetUniFX(item.serial_nbr);
                // Unlike InsertQCVisist, the item is inserted even when no earlier P or PENDING
                // visit exists, and its UniqueId keeps whatever value it came with.
                if (uni != null)
                {
                    item.UniqueId = uni.uni;
                }
                result = Db.Insertable(item).ExecuteCommand();
            }
            return result;
        }

        public int InQCHVisist(List<qc_visit> qcVisit)
        {
            return Db.Insertable(qcVisit).ExecuteCommand();
        }

        /// <summary>
        /// 电针目检保存
        /// </summary>
        /// <returns></returns>
        public int InDHQCVisist(List<dh_defects> qcVisit)
        {
            return Db.Insertable(qcVisit).ExecuteCommand();
        }

        /// <summary>
        /// 插入记录日志
        /// </summary>
        /// <param name="vidSelRequestLog"></param>
        /// <returns></returns>
        public string InsertVidRequestLog(vid_sel_request_log vidSelRequestLog)
        {
            string error = "";
            // This connection is opened and disposed here, separately from Db.
            using (SqlClient client = Config.MesLevel2())
            {
                    error = client.Insert(vidSelRequestLog, autoIncrement: true);
            }
            return error;
        }





        /// <summary>
        /// 插入电针目检表
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string InsertDHVisit(dhqc_visit model)
        {
            string error = "";
            using (SqlClient client = Config.MesMain())
            {
                    error =  client.Insert(model, autoIncrement: true);
            }
            return error;
        }


        /// <summary>
        /// 品检画面查询目检记录画面
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public List<object> GetQcListForQuality(string serialNbr)
        {
            string strSql = $@"select a.serial_nbr,a.schedule_nbr,a.serial_status,a.create_date,
a.visit_type,a.operator,b.nickname,c.visit_type_desc,a.wks_id,a.exterior_grade
from qc_visit a
left join mes_auth.dbo.df_user b
	on a.operator = b.username
left join df_wks_visit_type c
	on a.visit_type=c.visit_type	
where a.serial_nbr = @serial_nbr ";
            var parms = new SugarParameter[] 
            {
                new SugarParameter("@serial_nbr", serialNbr)
            };
            // The serial number is bound as a parameter, and the rows come back as untyped
            // objects.
            return Db.SqlQueryable<object>(strSql).AddParameters(parms).ToList();
        }

        /// <summary>
        /// 查询抓废记录
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public List<object> GetZFListForQuality(string serialNbr)
        {
            // The STUFF(... FOR XML PATH('')) subquery joins one visit's defect descriptions into
            // a comma list. STUFF then removes the leading comma, so ",A,B" becomes "A,B".
            string strSql =
            $@"  select
		*,
		defect_type_desc = stuff((
			select ',' + d.defect_type_desc
			from [mes_main].[dbo].[qc_visit] a2
			left join [mes_main].[dbo].[defects] b on a2.UniqueId = b.UniqueId and a2.serial_nbr = b.serial_nbr
			left join mes_auth.dbo.df_user c on a2.operator = c.username
			left join mes_main.dbo.config_defect_type d on b.defect_type_id = d.defect_type_id
			where x.aiid = a2.aiid
		FOR XML PATH('')), 1, 1, '')
	from (
		select a.serial_nbr,a.create_date,a.operator,c.nickname,a.Mark remark,e.descriptions jbox_supplier,b.jbox_position,b.process_model, a.aiid--max(a.aiid) as aiid
		from [mes_main].[dbo].[qc_visit] a
		left join [mes_main].[dbo].[defects] b on a.UniqueId = b.UniqueId and a.serial_nbr = b.serial_nbr
		left join mes_auth.dbo.df_user c on a.operator = c.username
		left join mes_main.dbo.config_defect_type d on b.defect_type_id = d.defect_type_id
        left join mes_level4_iface.dbo.master_supplier e on b.jbox_supplier = e.supplier_code
		where a.serial_nbr = @serial_nbr and a.wks_id = 'ZF'
		group by a.serial_nbr,a.create_date,a.operator,c.nickname,a.Mark,e.descriptions,b.jbox_position,b.process_model,a.aiid
	) x";
            // Only visits with wks_id 'ZF' are returned. The inner GROUP BY includes the defect
            // columns, so one aiid can appear on several rows.
            var parms = new SugarParameter[]
            {
                new SugarParameter("@serial_nbr", serialNbr)
            };
            return Db.SqlQueryable<object>(strSql).AddParameters(parms).ToList();
        }

        /// <summary>
        /// 获取QCH的UniqueId 
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public dynamic GetUni(string serialNbr)
        {
            const string strQchSql = @"
            SELECT top (1) ISNULL(UniqueId, '') uni
              FROM mes_main.dbo.qc_visit 
             WHERE serial_nbr = @serial_nbr
                   AND visit_type = 'H' 
            ORDER BY create_date DESC";

            const string strQcSql = @"
            SELECT top (1) ISNULL(UniqueId, '') uni
              FROM mes_main.dbo.qc_visit 
             WHERE serial_nbr = @serial_nbr
                   AND visit_type = 'PENDING' 
            ORDER BY create_date DESC";

            // The latest H visit is checked first. PENDING is consulted only when the serial has
            // no H row at all, so an H row with an empty UniqueId still takes priority.
            dynamic uni = Db.SqlQueryable<object>(strQchSql).AddParameters(new SugarParameter("@serial_nbr", serialNbr)).First();
            if (uni != null)
            {
                // ISNULL turns a null UniqueId into an empty string, so an empty value means the
                // id was never assigned. A new GUID is created and stored back so later visits can
                // link to this row.
                if (uni.uni == "")
                {
                    uni.uni = global::System.Guid.NewGuid().ToString();
                    // The subquery picks the latest H row by create_date again, so the update hits
                    // the same row that was read above, matched by aiid.
                    string strUpdateSql = $@"update mes_main.dbo.qc_visit set UniqueId='{uni.uni}' where aiid = (SELECT top (1)  aiid
              FROM mes_main.dbo.qc_visit  WHERE serial_nbr = @serial_nbr AND visit_type = 'H'   ORDER BY create_date DESC)";
                    Db.Ado.ExecuteCommand(strUpdateSql, new SugarParameter("@serial_nbr", serialNbr));
                }
            }
            else
            {
                uni = Db.SqlQueryable<object>(strQcSql).AddParameters(new SugarParameter("@serial_nbr", serialNbr)).First();
                // When neither an H nor a PENDING visit exists, null is returned and nothing is
                // written.
                if (uni != null && uni.uni == "")
                {
                    uni.uni = global::System.Guid.NewGuid().ToString();
                    string strUpdateSql = $@"update mes_main.dbo.qc_visit set UniqueId='{uni.uni}' where aiid = (SELECT top (1)  aiid
              FROM mes_main.dbo.qc_visit  WHERE serial_nbr = @serial_nbr AND visit_type = 'PENDING'   ORDER BY create_date DESC)";
                    Db.Ado.ExecuteCommand(strUpdateSql, new SugarParameter("@serial_nbr", serialNbr));
                }
            }
            return uni;
        }
       
        /// <summary>
        /// 获取QC和P的UniqueId
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public dynamic GetUniFX(string serialNbr)
        {
            const string strPSql = @"
            SELECT top (1) ISNULL(UniqueId, '') uni
              FROM mes_main.dbo.qc_visit 
             WHERE serial_nbr = @serial_nbr
                   AND visit_type in ( 'P', 'PENDING')
            ORDER BY create_date DESC";//P为主压班，PENDING为溢胶切除班

            // P and PENDING rows are ranked together by create_date, and the most recent of either
            // type wins.
            dynamic uni = Db.SqlQueryable<object>(strPSql).AddParameters(new SugarParameter("@serial_nbr", serialNbr)).First();

            // As in GetUni, an empty UniqueId gets a new GUID, which is written to the same latest
            // P or PENDING row by aiid.
            if (uni != null && uni.uni == "")
            {
                uni.uni = global::System.Guid.NewGuid().ToString();
                string strUpdateSql = $@"update mes_main.dbo.qc_visit set UniqueId='{uni.uni}' where aiid = (SELECT top (1)  aiid
                FROM mes_main.dbo.qc_visit  WHERE serial_nbr = @serial_nbr  AND visit_type in ( 'P', 'PENDING')  ORDER BY create_date DESC)";
                Db.Ado.ExecuteCommand(strUpdateSql, new SugarParameter("@serial_nbr", serialNbr));
            }
            return uni;
        }

        /// <summary>
        /// 获取BF的UniqueId 
        /// </summary>
        /// <param name="serialNbr"></param>
        /// <returns></returns>
        public dynamic GetUniBF(string serialNbr)
        {
            const string strQchSql = @"
            SELECT top (1) ISNULL(UniqueId, '') uni
              FROM mes_main.dbo.qc_visit 
             WHERE serial_nbr = @serial_nbr
                   AND visit_type = 'S' 
            ORDER BY create_date DESC";

            const string strQcSql = @"
            SELECT top (1) ISNULL(UniqueId, '') uni
              FROM mes_main.dbo.qc_visit 
             WHERE serial_nbr = @serial_nbr
                   AND visit_type = 'S' 
            ORDER BY create_date DESC";

            // Only visit_type 'S' rows are considered, using the same latest-row and GUID
            // back-fill rules as GetUni.
            dynamic uni = Db.SqlQueryable<object>(strQchSql).AddParameters(new SugarParameter("@serial_nbr", serialNbr)).First();
            if (uni != null)
            {
                if (uni.uni == "")
                {
                    uni.uni = global::System.Guid.NewGuid().ToString();
                    string strUpdateSql = $@"update mes_main.dbo.qc_visit set UniqueId='{uni.uni}' where aiid = (SELECT top (1)  aiid
              FROM mes_main.dbo.qc_visit  WHERE serial_nbr = @serial_nbr AND visit_type = 'S'   ORDER BY create_date DESC)";
                    Db.Ado.ExecuteCommand(strUpdateSql, new SugarParameter("@serial_nbr", serialNbr));
                }
            }
            else
            {
                uni = Db.SqlQueryable<object>(strQcSql).AddParameters(new SugarParameter("@serial_nbr", serialNbr)).First();
                if (uni != null && uni.uni == "")
                {
                    uni.uni = global::System.Guid.NewGuid().ToString();
                    string strUpdateSql = $@"update mes_main.dbo.qc_visit set UniqueId='{uni.uni}' where aiid = (SELECT top (1)  aiid
              FROM mes_main.dbo.qc_visit  WHERE serial_nbr = @serial_nbr AND visit_type = 'S'   ORDER BY create_date DESC)";
                    Db.Ado.ExecuteCommand(strUpdateSql, new SugarParameter("@serial_nbr", serialNbr));
                }
            }
            return uni;
        }
        #endregion

        public bool DoPackConditionRecord(string conditionId, string serial, string workorder, string customerGroup)
        {
            var record = new pack_condition_file
            {
                Key = global::System.Guid.NewGuid().ToString(),
                condition_id = int.Parse(conditionId),
                serial_nbr = serial,
                workorder = workorder,
                customer_group = customerGroup,
            };
            return string.IsNullOrEmpty(Insert(record));
        }
    }
}

/*
 * Stores quality-inspection visits and defects for serial-numbered products and reads back a
 * product's inspection history. Before a visit is inserted, GetUni, GetUniFX or GetUniBF finds the
 * newest earlier visit of a given type for the same serial and returns its UniqueId. If that visit
 * has no id yet, they create a Guid and write it onto that row, so the new record and the earlier
 * one share the id. Most calls go through the unit-of-work Db, but the request log and dhqc_visit
 * insert each open their own Apewer SqlClient connection from Config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Utilities;
using Apewer.Source;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Security.Principal;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Repositories.Produce
{
    public class QcVisitRepository : Repository<qc_visit>, Interfaces.IProduce.IQcVisitRepository
    {
        /// <summary>
        /// The unit of work is handed to the base Repository, which supplies the Db used by most
        /// methods here.
        /// </summary>
        public QcVisitRepository(Infrastructure.unitOfWork.IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public List<qc_visit> GetCheckDataByWks(string wksId)
        {
            return Db.Queryable<qc_visit>().Where(it => it.wks_id == wksId).ToList();
        }

        /// <summary>
        /// Inserts records one by one and returns only the last insert's count. It returns 0 at the
        /// first serial for which GetUni finds no 'H' or 'PENDING' visit, and records inserted
        /// before that serial stay in the table.
        /// </summary>
        public int InsertQCVisist(List<qc_visit> qcVisit)
        {
            int ss = 0;
            foreach (qc_visit s in qcVisit)
            {
                // GetUni may update an earlier visit row before this insert runs, so that row can
                // get a new UniqueId even if this insert later fails.
                dynamic query = this.GetUni(s.serial_nbr);
                if (query == null)
                {
                    return 0;
                }
                else
                {
                    s.UniqueId = query.uni;
                }
                ss = Db.Insertable<qc_visit>(s).ExecuteCommand();              
            }
            return ss;
        }
        /// <summary>
        /// Unlike InsertQCVisist, a serial with no earlier 'P' or 'PENDING' visit is still
        /// inserted, with UniqueId left as the caller set it.
        /// </summary>
        public int InsertQCVisistFX(List<qc_visit> qcVisit)
        {
            int ss = 0;
            foreach (qc_visit s in qcVisit)
            {
                dynamic query = this.GetUniFX(s.serial_nbr);
                if (query != null)
                {
                    s.UniqueId = query.uni;
                }
                ss = Db.Insertable<qc_visit>(s).ExecuteCommand();
            }
            return ss;
        }

        /// <summary>
        /// Sends the whole list as one insert and returns the affected row count, with no UniqueId
        /// lookup.
        /// </summary>
        public int InQCHVisist(List<qc_visit> qcVisit)
        {
            int ss = 0;            
                ss = Db.Insertable<qc_visit>(qcVisit).ExecuteCommand();            
            return ss;
        }

        /// <summary>
        /// Despite the method name, this inserts dh_defects rows, not qc_visit rows.
        /// </summary>
        public int InDHQCVisist(List<dh_defects> qcVisit)
        {
            int ss = 0;
            ss = Db.Insertable<dh_defects>(qcVisit).ExecuteCommand();
            return ss;
        }

        public string InsertVidRequestLog(vid_sel_request_log vidSelRequestLog)
        {
            var result = "";
            // Uses a connection from Config.MesLevel2 instead of Db, and the using block disposes
            // it right after the insert. The result is whatever string Insert returns.
            using (SqlClient sqla2 = Config.MesLevel2())
            {
                result = sqla2.Insert(vidSelRequestLog, null, true);
            }
            return result;
        }

        public string InsertDHVisit(dhqc_visit model)
        {
            var result = "";
            // Same pattern as the request log, but the connection comes from Config.MesMain.
            using (SqlClient sqla2 = Config.MesMain())
            {
                result = sqla2.Insert(model, null, true);
            }
            return result;
        }

        public List<Object> GetQcListForQuality(string serialNbr)
        {
            // The left joins keep visits whose operator has no df_user row or whose visit_type has
            // no description; nickname and visit_type_desc are then null.
            string sql = @"select a.serial_nbr,a.schedule_nbr,a.serial_status,a.create_date,
a.visit_type,a.operator,b.nickname,c.visit_type_desc,a.wks_id,a.exterior_grade
from qc_visit a
left join mes_auth.dbo.df_user b
	on a.operator = b.username
left join df_wks_visit_type c
	on a.visit_type=c.visit_type	
where a.serial_nbr = @serial_nbr ";
            return Db.SqlQueryable<Object>(sql).AddParameters(new { serial_nbr = serialNbr }).ToList();
        }

        public List<Object> GetZFListForQuality(string serialNbr)
        {
            // The inner query gives one row per ZF visit (aiid). For each aiid, the outer STUFF
            // with FOR XML PATH joins the defect descriptions with commas and drops the leading
            // comma. For example, two defects A and B build ",A,B", which becomes "A,B".
            string sql = @"  select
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
            return Db.SqlQueryable<Object>(sql).AddParameters(new { serial_nbr = serialNbr }).ToList();
        }

        /// <summary>
        /// Looks first at the newest 'H' visit and falls back to the newest 'PENDING' visit only
        /// when no 'H' visit exists. A null result means neither exists.
        /// </summary>
        public Object GetUni(string serialNbr)
        {
            // ISNULL turns a missing UniqueId into an empty string, so an empty uni means the
            // visit exists but has no id yet.
            string queryH = @"
            SELECT top (1) ISNULL(UniqueId, '') uni
              FROM mes_main.dbo.qc_visit 
             WHERE serial_nbr = @serial_nbr
                   AND visit_type = 'H' 
            ORDER BY create_date DESC";
            string sql = @"
            SELECT top (1) ISNULL(UniqueId, '') uni
              FROM mes_main.dbo.qc_visit 
             WHERE serial_nbr = @serial_nbr
                   AND visit_type = 'PENDING' 
            ORDER BY create_date DESC";
            dynamic uni = Db.SqlQueryable<Object>(queryH).AddParameters(new { serial_nbr = serialNbr }).First();

            if (uni != null)
            {
                // Sets a fresh Guid on the returned object so callers receive it. The update then
                // stores the same Guid on that row, which it finds by aiid using the same
                // top-1-by-create_date selection.
                if (uni.uni == "")
                {
                    uni.uni = Guid.NewGuid().ToString();
                    string upSql = "update mes_main.dbo.qc_visit set UniqueId=@uni where aiid = (SELECT top (1)  aiid\r\n              FROM mes_main.dbo.qc_visit  WHERE serial_nbr = @serial_nbr AND visit_type = 'H'   ORDER BY create_date DESC)";
                    Db.Ado.ExecuteCommand(upSql, new { uni = (string)uni.uni, serial_nbr = serialNbr });
                }

            }
            else
            {
                // Reached only when no 'H' visit exists. An empty id is filled the same way, but
                // on the newest 'PENDING' row.
                uni = Db.SqlQueryable<Object>(sql).AddParameters(new { serial_nbr = serialNbr }).First();
                if (uni != null)
                {
                    if (uni.uni == "")
                    {
                        uni.uni = Guid.NewGuid().ToString();
                        string upSql = "update mes_main.dbo.qc_visit set UniqueId=@uni where aiid = (SELECT top (1)  aiid\r\n              FROM mes_main.dbo.qc_visit  WHERE serial_nbr = @serial_nbr AND visit_type = 'PENDING'   ORDER BY create_date DESC)";
                        Db.Ado.ExecuteCommand(upSql, new { uni = (string)uni.uni, serial_nbr = serialNbr });
                    }

                }

            }
            return uni;
        }

        /// <summary>
        /// Runs a single query over 'P' and 'PENDING' visits, taking the newest of either type,
        /// with no fallback. A null result is returned unchanged.
        /// </summary>
        public Object GetUniFX(string serialNbr)
        {
            string queryH = @"
            SELECT top (1) ISNULL(UniqueId, '') uni
              FROM mes_main.dbo.qc_visit 
             WHERE serial_nbr = @serial_nbr
                   AND visit_type in ( 'P', 'PENDING')
            ORDER BY create_date DESC";
            dynamic uni = Db.SqlQueryable<Object>(queryH).AddParameters(new { serial_nbr = serialNbr }).First();

            if (uni != null)
            {
                if (uni.uni == "")
                {
                    uni.uni = Guid.NewGuid().ToString();
                    // The subquery repeats the lookup's filter and order, so the Guid lands on the
                    // same row that was just read.
                    string upSql = "update mes_main.dbo.qc_visit set UniqueId=@uni where aiid = (SELECT top (1)  aiid\r\n                FROM mes_main.dbo.qc_visit  WHERE serial_nbr = @serial_nbr  AND visit_type in ( 'P', 'PENDING')  ORDER BY create_date DESC)";
                    Db.Ado.ExecuteCommand(upSql, new { uni = (string)uni.uni, serial_nbr = serialNbr });
                }

            }            
            return uni;
        }
        /// <summary>
        /// Reads the newest 'S' visit and, when its UniqueId is empty, stores a new Guid on it just
        /// as GetUni does.
        /// </summary>
        public Object GetUniBF(string serialNbr)
        {
            string queryH = @"
            SELECT top (1) ISNULL(UniqueId, '') uni
              FROM mes_main.dbo.qc_visit 
             WHERE serial_nbr = @serial_nbr
                   AND visit_type = 'S' 
            ORDER BY create_date DESC";
            string sql = @"
            SELECT top (1) ISNULL(UniqueId, '') uni
              FROM mes_main.dbo.qc_visit 
             WHERE serial_nbr = @serial_nbr
                   AND visit_type = 'S' 
            ORDER BY create_date DESC";
            dynamic uni = Db.SqlQueryable<Object>(queryH).AddParameters(new { serial_nbr = serialNbr }).First();

            if (uni != null)
            {
                if (uni.uni == "")
                {
                    uni.uni = Guid.NewGuid().ToString();
                    string upSql = "update mes_main.dbo.qc_visit set UniqueId=@uni where aiid = (SELECT top (1)  aiid\r\n              FROM mes_main.dbo.qc_visit  WHERE serial_nbr = @serial_nbr AND visit_type = 'S'   ORDER BY create_date DESC)";
                    Db.Ado.ExecuteCommand(upSql, new { uni = (string)uni.uni, serial_nbr = serialNbr });
                }

            }
            else
            {
                // This query text is identical to queryH, so it runs only after queryH has already
                // returned null.
                uni = Db.SqlQueryable<Object>(sql).AddParameters(new { serial_nbr = serialNbr }).First();
                if (uni != null)
                {
                    if (uni.uni == "")
                    {
                        uni.uni = Guid.NewGuid().ToString();
                        string upSql = "update mes_main.dbo.qc_visit set UniqueId=@uni where aiid = (SELECT top (1)  aiid\r\n              FROM mes_main.dbo.qc_visit  WHERE serial_nbr = @serial_nbr AND visit_type = 'S'   ORDER BY create_date DESC)";
                        Db.Ado.ExecuteCommand(upSql, new { uni = (string)uni.uni, serial_nbr = serialNbr });
                    }

                }

            }
            // Returns null, or the object whose uni holds the existing or newly written id.
            return uni;
        }

    }
}

/*
 * Reads the rfid_burn_log table in mes_level2_iface in api_time order and saves single log
 * records. Each method is one independent statement on Db, so there is no shared state and no
 * required call order.
 */
using Apewer;
using System.Collections.Generic;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.ISystem;
using WebMes_L8.Infrastructure.unitOfWork;

namespace WebMes_L8.Infrastructure.Repositories.System
{
    public class RfidBurnLogRepository : Repository<rfid_burn_log>, IRfidBurnLogRepository
    {
        public RfidBurnLogRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
        /// <summary>
        /// 查询Rfid烧录日志
        /// </summary>
        /// <returns></returns>
        public List<rfid_burn_log> ListGetRfidBurnInfo()
        {
            // Returns every log row in ascending api_time order, so the oldest entries come first
            // and the result grows with the table.
            string sql = "select * from mes_level2_iface.dbo.rfid_burn_log order by api_time ";
            return Db.SqlQueryable<rfid_burn_log>(sql).ToList();
        }
        /// <summary>
        /// 插入RFID烧录日志
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Insert(rfid_burn_log data)
        {
            // Saveable writes the record as a new row or as an update to the row sharing its
            // primary key. The method returns true when a row was affected.
            return Db.Saveable(data).ExecuteCommand() > 0;
        }
    }
}

/*
 * Repository contract for separator_pack_log, adding an Addlog call that reports its outcome as a
 * string rather than a bool.
 */
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Infrastructure.Interfaces.IWorkOrder
{
    public interface ISeparatorPacklogRepository : IRepository<separator_pack_log>
    {

        /// <summary>
        /// 添加日志：正常的添加成功日志，!=1成功，都是失败
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        string Addlog(separator_pack_log log);
    }
}

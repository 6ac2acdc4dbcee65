/*
 * Works out which container number a pallet rule should use, tracking it in
 * seq_ctrl_container_pallet rows keyed by the rule's remark as the primary container. The newest
 * row for that remark decides the result. No row means the remark itself starts a new series. A
 * count equal to the rule's container_complete rolls over to the next numbered container. Any
 * other count keeps the current container.
 */
using System;
using System.Linq;

namespace WebMes_L8.Application.Utils
{
    public partial class PalletCodeGenerate
    {
        private string GetContainer(dynamic rule)
        {
            string container = rule.remark;
            string newContainer = "";
            // Single quotes are doubled so the remark stays inside the string literal, and the row
            // with the newest create_date is the one used.
            string sqlStr = $"select top 1  *  from mes_main.dbo.seq_ctrl_container_pallet where primary_container ='{container?.Replace("'", "''")}' order by create_date desc";
            dynamic oldOne = _workOrderRepository.GetBySQL(sqlStr).ToList()?.FirstOrDefault();
            if (oldOne == null)
            {
                var model = new Infrastructure.Entity.L8.seq_ctrl_container_pallet
                {
                    _key = Apewer.TextUtility.Key(),
                    primary_container = rule.remark,
                    now_container = rule.remark,
                    nbr = "1",
                    create_date = DateTime.Now.Lucid(),
                };
                if (_workOrderRepository.AddCtrlPallet(model) <= 0)
                {
                    throw new Exception("托盘柜号记录保存失败");
                }
                newContainer = rule.remark;
            }
            else
            {
                // nbr is stored as text, so int.Parse throws if it is not numeric, and every row
                // this method adds starts its count at 1.
                if (int.Parse(oldOne.nbr) == rule.container_complete)
                {
                    // The last four characters hold the sequence, so ABC0007 becomes ABC0008, and
                    // 9999 becomes 10000 because PadLeft never trims.
                    int nbr = int.Parse(oldOne.now_container.Substring(oldOne.now_container.Length - 4)) + 1;
                    newContainer = oldOne.now_container.Substring(0, oldOne.now_container.Length - 4) + nbr.ToString().PadLeft(4, '0');
                    var model = new Infrastructure.Entity.L8.seq_ctrl_container_pallet
                    {
                        _key = Apewer.TextUtility.Key(),
                        primary_container = rule.remark,
                        now_container = newContainer,
                        nbr = "1",
                        create_date = DateTime.Now.Lucid(),
                    };
                    if (_workOrderRepository.AddCtrlPallet(model) <= 0)
                    {
                        throw new Exception("托盘柜号记录保存失败");
                    }
                }
                else
                {
                    newContainer = oldOne.now_container;
                }
            }
            return newContainer;
        }
    }
}

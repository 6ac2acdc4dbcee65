/*
 * Maps the stacking auto pass-station table; it adds no members, so all columns come from
 * AutoVisitBase.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;

namespace WebMes_L8.Infrastructure.Entity.L8
{
    
    [Caption("叠层自动过站"), TableAttribute("AutoVisitM15", "mes_main", AllProperties = true)]
    [SugarTable("AutoVisitM15", "mes_main")]
	public class AutoVisitM15 : AutoVisitBase
	{

    }
}

/*
 * Decides whether a separator rule setting applies, by comparing its three grades with those held
 * in data.
 */
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Application.Services.IService.IEL;
using Microsoft.CSharp;
using WebMes_L8.Core._1._1_1_Aria.Wip.Lot;
using System.Dynamic;

namespace WebMes_L8.Application.Services.Service.Base
{
    public partial class ELTestDataService : IELTestDataService
    {
        private sealed partial class rx
        {
            internal bool IsMatch(Ruler_SeparatorRuleSetting s)
            {
                // One equal grade is enough, but any "A" grade in the setting rules it out:
                // El_Grade "B" equal to data's el_grade with Final_grade "A" returns false.
                return (s.El_Grade == data.el_grade || s.Exterior_grade == data.exterior_grade || s.Final_grade == data.final_grade)
                    && (s.El_Grade != "A" && s.Exterior_grade != "A" && s.Final_grade != "A");
            }
        }
    }
}

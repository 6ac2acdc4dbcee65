/*
 * Predicates that test one Ruler_SeparatorRuleSetting against the values held in data or serial.
 * The plain variants need exact equality, while the OrOther variants also accept a rule field that
 * is the "其它" literal or empty, so such a rule matches any value. Serial status and the
 * A-excluding check read data; the grade and colour checks read serial.
 */
using NPOI.SS.Formula.Functions;
using AutoMapper;
using WebMes_L8.Application.Models.BaseModel;
using WebMes_L8.Application.Services.IService.Base;
using WebMes_L8.Application.Services.IService.IEL;
using WebMes_L8.Application.ViewModel.Dispatching.Procedure;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.Base
{
	public partial class ELTestDataService : IELTestDataService
	{
		private sealed partial class SeparatorRuleMatch
		{
			internal bool MatchesAnyGradeExcludingA(Ruler_SeparatorRuleSetting s)
			{
				// True only when at least one of the three grades matches data and none of the
				// rule's three grades is "A"; a rule with El "B" matching and Exterior "A" is
				// rejected.
				return (s.El_Grade == data.el_grade || s.Exterior_grade == data.exterior_grade || s.Final_grade == data.final_grade) && (s.El_Grade != "A" && s.Exterior_grade != "A" && s.Final_grade != "A");
			}

			internal bool MatchesSerialStatus(Ruler_SeparatorRuleSetting s)
			{
				return s.Serial_status == data.v_serial_status;
			}

			internal bool MatchesSerialStatusOrOther(Ruler_SeparatorRuleSetting s)
			{
				// A rule whose status is "其它" or empty matches every serial status.
				return s.Serial_status == data.v_serial_status || s.Serial_status == "其它" || s.Serial_status.IsEmpty();
			}

			internal bool MatchesElGrade(Ruler_SeparatorRuleSetting s)
			{
				return s.El_Grade == serial.el_grade;
			}

			internal bool MatchesElGradeOrOther(Ruler_SeparatorRuleSetting s)
			{
				// Checked in order: exact match, then the "其它" literal, then an empty rule value;
				// any hit returns true.
				if (!(s.El_Grade == serial.el_grade))
				{
					if (!(s.El_Grade == "其它"))
					{
						return s.El_Grade.IsEmpty();
					}
					return true;
				}
				return true;
			}

			internal bool MatchesExteriorGrade(Ruler_SeparatorRuleSetting s)
			{
				return s.Exterior_grade == serial.exterior_grade;
			}

			internal bool MatchesExteriorGradeOrOther(Ruler_SeparatorRuleSetting s)
			{
				if (!(s.Exterior_grade == serial.exterior_grade))
				{
					if (!(s.Exterior_grade == "其它"))
					{
						return s.Exterior_grade.IsEmpty();
					}
					return true;
				}
				return true;
			}

			internal bool MatchesFinalGrade(Ruler_SeparatorRuleSetting s)
			{
				return s.Final_grade == serial.final_grade;
			}

			internal bool MatchesFinalGradeOrOther(Ruler_SeparatorRuleSetting s)
			{
				if (!(s.Final_grade == serial.final_grade))
				{
					if (!(s.Final_grade == "其它"))
					{
						return s.Final_grade.IsEmpty();
					}
					return true;
				}
				return true;
			}

			internal bool MatchesModuleColor(Ruler_SeparatorRuleSetting s)
			{
				return s.Module_Color == serial.Module_Color;
			}

			internal bool MatchesModuleColorOrOther(Ruler_SeparatorRuleSetting s)
			{
				// The same fallback order as the grade variants, applied to module colour.
				if (!(s.Module_Color == serial.Module_Color))
				{
					if (!(s.Module_Color == "其它"))
					{
						return s.Module_Color.IsEmpty();
					}
					return true;
				}
				return true;
			}
		}
	}
}

/*
 * Builds two pallet-code segments: a two-character grade code from a serial's stored final grade
 * and the pack type, and a work-order sequence fetched from the repository.
 */
using AutoMapper;
using System;
using System.Linq;
using WebMes_L8.Domain.Enum;
using WebMes_L8.Domain.ViewModel;
using WebMes_L8.Infrastructure.Entity.L8;
using WebMes_L8.Infrastructure.Interfaces;
using WebMes_L8.Infrastructure.Interfaces.IWorkOrder;

namespace WebMes_L8.Application.Utils
{
	public partial class PalletCodeGenerate
	{
        private string GetFinalGradeByDH(string serial_nbr, int packType)
        {
            // Doubling single quotes keeps a serial containing an apostrophe inside the quoted
            // literal.
            var SQL = "select final_grade from mes_main.dbo.assembly_status where serial_nbr = '" + serial_nbr?.Replace("'", "''") + "'";
            var db = _workOrderRepository.GetBySQL(SQL).ToList();
            // With no matching row, final_grade is null, so every check fails and "**" is
            // returned.
            dynamic model = db != null ? db.FirstOrDefault() : null;
            string final_grade = (string)model?.final_grade;
            if(packType == (int)PackTypeEnum.正常包装 && final_grade == "Q1")
            {
                return "01";
            }
            if (packType == (int)PackTypeEnum.正常包装 && final_grade == "Q2")
            {
                return "02";
            }
            if (packType == (int)PackTypeEnum.正常包装 && final_grade == "Q3")
            {
                return "03";
            }
            // Under 降档包装 only Q1 and Q2 map (04, 05); a Q3 falls through to "**".
            if (packType == (int)PackTypeEnum.降档包装 && final_grade == "Q1")
            {
                return "04";
            }
            if (packType == (int)PackTypeEnum.降档包装 && final_grade == "Q2")
            {
                return "05";
            }
            return "**";//不在分型分选作业
        }

        private string CreateWorkOrderSequence(dynamic rule)
        {
            var sequence = "";
            // Returns "" without a repository call unless the rule has a positive length and a
            // remark.
            if (rule.CodeSection_Lenght <= 0) return sequence;

            //以工单号为主 和料号为主 工单+SEQ 产品料号+SEQ
            string remark = (string)rule.remark;

            if (string.IsNullOrEmpty(remark)) return sequence;
            sequence = _workOrderRepository.GetWorkOrderSeq(_model.WorkOrder, remark);
            return sequence;
        }


    }
}

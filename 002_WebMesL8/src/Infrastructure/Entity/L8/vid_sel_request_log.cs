/*
 * Records each virtual id reported by a machine, used to fetch stacking-welding machine images,
 * together with the machine number and the visit time.
 */
using Apewer;
using Apewer.Source;
using SqlSugar;
using System;
using System.ComponentModel.DataAnnotations;


namespace WebMes_L8.Infrastructure.Entity.L8
{
    /// <summary>
    /// This table is mapped under mes_level2_iface rather than mes_main, unlike the other entities
    /// here.
    /// </summary>
    [Table("vid_sel_request_log", "mes_level2_iface", AllProperties = true)]
    [SugarTable("vid_sel_request_log", "mes_level2_iface")]
    [Caption("接收当前反馈的虚拟ID（用来取叠焊机图片）", null, null)]
    public class vid_sel_request_log
    {

        [Caption("ID", null, null)]
        [PrimaryKey, Incremental]
        [SugarColumn(IsPrimaryKey = true, IsIdentity = true)]
        public int Id { get; set; }

        [Caption("虚拟 ID", null, null)]
        public string vid { get; set; }

        [Caption("机台号", null, null)]
        public string wks_id { get; set; }

        [Caption("时间", null, null)]
        public DateTime visit_time { get; set; }
    }
}

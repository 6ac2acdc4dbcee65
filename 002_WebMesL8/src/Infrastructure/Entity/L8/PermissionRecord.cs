/*
 * Logs one change to a permission account in the mes_auth schema, recording which button, when,
 * what changed and who made the change, with the time kept as text.
 */
using SqlSugar;
using Apewer;
using Apewer.Source;

namespace WebMes_L8.Infrastructure.Entity.L8

{
    [Caption("使用权限修改记录")]
    [Table("PermissionRecord", "mes_auth", AllProperties = true)]
    [SugarTable("PermissionRecord", "mes_auth")]
    public class PermissionRecord
    {
        public PermissionRecord()
        {
            // Fills the key at construction, so each new log row already has a key before any
            // caller sets the other fields.
            this.key = TextUtility.Key();
        }
        [Caption("主键")]
        public string key { set; get; }
        [Caption("按钮名称")]
        public string button_name { set; get; }//按钮名称
        [Caption("时间")]
        public string createTime { set; get; }//时间
        [Caption("修改的内容")]
        public string changeDesc { set; get; }//修改的内容
        [Caption("操作人")]
        public string operatorName { set; get; }//操作人
        [Caption("权限账号")]
        public string permissionAccount { set; get; }//权限账号

    }
}

/*
 * Shapes for option lists. OptionBaseResponse is a code with a description and a group code.
 * ROptionPageModel is one row of a paged option list, with type, status, creator and a linked
 * code.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public class OptionBaseResponse
    {
        public string code { get; set; }
        public string desc { get; set; }
        public string groupCode { get; set; }
    }
    /// <summary>
    /// R选项 分页数模
    /// </summary>
    public class ROptionPageModel
    {

        public string Id { get; set; }

        public string TypeId { get; set; }

        public string TypeName { get; set; }

        public string Remark { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// The only int here, so an unset status reads as 0.
        /// </summary>
        public int Status { get; set; }

        public string CreateTime { get; set; }

        public string CreateUserId { get; set; }

        public string CreateUserName { get; set; }

        public string NccCode { get; set; }

    }
}

/*
 * Carries a pair of string keys; the member notes say what each one may refer to.
 */
namespace WebMes_L8.Domain.ViewModel
{
    public  class Key
    {
        /// <summary>
        /// 可能是bom里面的materialkey，也可能是rstockinlog表的key
        /// </summary>
        public string key { get; set; }
        /// <summary>
        /// 这个是bom里面的materialkey,可能为空.
        /// </summary>
        public string entrykey { get; set; }
    }
}

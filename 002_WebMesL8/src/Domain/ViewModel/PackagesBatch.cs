/*
 * All three values, including number, are strings, so quantities need parsing before any
 * arithmetic.
 */
namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 包材批次与数量明细
    /// </summary>
    public  class PackagesBatch
    {
        public string batch_number { get; set; }
        public string material_code { get; set; }
        public string number { get; set; }
    }
}

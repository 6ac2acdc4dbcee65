namespace WebMes_L8.Domain.ViewModel
{
    /// <summary>
    /// 供应商请求基础类
    /// </summary>
    public class MasterSupplierRequest
    {
        
        /// <summary>
        /// 生效码
        /// </summary>
        public string ActiveFlag { get; set; }

        /// <summary>
        /// 选择项
        /// </summary>
        public string SelectItems { get; set; }
        /// <summary>
        /// 代码or描述
        /// </summary>
        public string SelectCorDec { get; set; }

    }
    
    
    /// <summary>
    /// 获取客户受约束的请求基础类
    /// </summary>
    public class GetCustomerRequest
    {
        /// <summary>
        /// 生效代码
        /// </summary>
        public string ActiveFlag { get; set; }
        /// <summary>
        /// 客户代码or描述
        /// </summary>
        public string SelectCorDec { get; set; }

    }

    
}

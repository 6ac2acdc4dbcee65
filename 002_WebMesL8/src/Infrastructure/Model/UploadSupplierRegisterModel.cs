namespace WebMes_L8.Infrastructure.Model
{
    /// <summary>
    /// Supplier registration request. Scope can list several product categories at once.
    /// </summary>
    public class RegisterModel
    {
        /// <summary>
        /// 公司名字
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// 公司地址
        /// </summary>
        public string CompanyAddress { get; set; }
        /// <summary>
        /// 法人
        /// </summary>
        public string Representative { get; set; }
        /// <summary>
        /// 注册资本
        /// </summary>
        public string Fund { get; set; }
        /// <summary>
        /// 经营范围
        /// </summary>
        public string BusinessScope { get; set; }
        /// <summary>
        /// 公司简介
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public string Contact { get; set; }
        /// <summary>
        /// 手机
        /// </summary>
        public string MobilePhone { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        public string Telephone { get; set; }
        /// <summary>
        /// 传真
        /// </summary>
        public string Fax { get; set; }
        /// <summary>
        /// 电子邮箱
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// 供应商产品认样认领范围
        /// </summary>
        public string[] Scope { get; set; }
    }

    /// <summary>
    /// Certificate fields are strings for one company, located by Id.
    /// </summary>
    public class UpdateCompanyCertificationModel
    {
        /// <summary>
        /// 公司ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 营业执照
        /// </summary>
        public string BusinessLicense { get; set; }
        /// <summary>
        /// 税务登记证
        /// </summary>
        public string TaxRegistrationCertificate { get; set; }
        /// <summary>
        /// 法人身份证
        /// </summary>
        public string CorporateIdentityCard { get; set; }
        /// <summary>
        /// 组织机构代码证
        /// </summary>
        public string OrganizationCodeCertificate { get; set; }
        /// <summary>
        /// 开户许可证
        /// </summary>
        public string OpenBankAccountPermission { get; set; }
    }
}

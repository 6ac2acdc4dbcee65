using Apewer.Source;

namespace CommonCore.Domain
{
    /// <summary>
    /// 通用枚举常量（不是数据库里面）
    /// </summary>
    public class CommonEnum
    {
        /// <summary>
        /// const values are copied into calling assemblies at compile time, so after changing a
        /// value, rebuild every project that uses it. Case matters when these keys are compared.
        /// </summary>
        public const string VerifyName = "image"; // 登录验证码图片

        public const string RecoverVerifyKey = "recoverImage"; // 修改密码验证码图片

        public const string HeaderUidKey = "uid"; // Jwt Uid

        public const string HeaderNameKey = "name"; // Jwt Name

        public const string HeaderFactoryIdKey = "factoryId"; // ProId

        public const string HeaderDbNameKey = "dbName"; // ProName

        /// <summary>
        /// Email正则
        /// </summary>
        public const string EmailRegex = @"^[A-Za-z0-9\u4e00-\u9fa5]+@[a-zA-Z0-9_-]+(\.[a-zA-Z0-9_-]+)+$";

        /// <summary>
        /// 手机号验证正则
        /// </summary>
        public const string MobileRegex = @"^1[3-9]\d{9}$";

        /// <summary>
        /// 国际手机号验证正则
        /// </summary>
        public const string PhoneNewRegex = @"^[+]{0,1}(\d){1,3}[ ]?([-]?((\d)|[ ]){1,12})+$";

        /// <summary>
        /// 电话号验证正则
        /// </summary>
        public const string PhoneRegex = @"^(0\d{2,3}\-)?([2-9]\d{6,7})+(\-\d{1,6})?$";

        /// <summary>
        /// 权限名
        /// </summary>
        public const string ScopeKey = "scopeTree";
    }
}

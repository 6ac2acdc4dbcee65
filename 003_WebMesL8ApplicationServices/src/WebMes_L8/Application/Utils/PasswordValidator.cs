using System.Linq;

namespace WebMes_L8.Application.Utils
{
    /// <summary>
    /// 复杂密码校验：至少 8 位，须含大写字母、小写字母、数字和特殊符号。
    /// </summary>
    public static class PasswordValidator
    {
        public const int MinLength = 8;

        /// <summary>
        /// 合格时返回 null，否则返回原因。
        /// </summary>
        public static string CheckValid(string password)
        {
            if (string.IsNullOrEmpty(password) || password.Length < MinLength) return $"密码长度不能少于{MinLength}位";
            if (!password.Any(char.IsUpper)) return "密码须包含大写字母";
            if (!password.Any(char.IsLower)) return "密码须包含小写字母";
            if (!password.Any(char.IsDigit)) return "密码须包含数字";
            if (password.All(char.IsLetterOrDigit)) return "密码须包含特殊符号";
            return null;
        }
    }
}

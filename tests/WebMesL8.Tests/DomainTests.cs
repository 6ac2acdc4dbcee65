using System.Net.Http;
using System.Threading.Tasks;
using One;
using WebMes_L8;
using Xunit;

namespace WebMesL8.Tests
{
    /// <summary>Lang: the code's texts in the languages that a request names (Language-Codes), from the language table.</summary>
    public class DomainTests
    {
        private readonly TestApp _app = TestApp.Shared;

        /// <summary>The message of a login without a user name: LoginPostValidator's Lang.KH2(20663, "用户名不能为空").</summary>
        async Task<string> Refusal(string codes)
        {
            var client = _app.Client();
            client.DefaultRequestHeaders.Add("Language-Codes", codes);
            return (string)(await client.Call("POST", "/api/login", new { UserName = "", PassWord = "x" })).Json["msg"];
        }

        [Fact]
        public async Task LangGivesTheStoredTranslationElseTheCodesChinese()
        {
            Assert.Equal("用户名不能为空", await Refusal("en,zh"));

            using (var db = Config.MesMain())
                OneLanguage.ImportDict(new[] { new OneLanguage.LanguageString { Id = 20663, Zh = "用户名不能为空", En = "User name required" } }, db);
            Assert.Equal(1, (int)(await _app.Client("lang-tester").Call("GET", "/api/oneLanguage/load")).Json["status"]);

            Assert.Equal("User name required (用户名不能为空)", await Refusal("en,zh"));
            Assert.Equal("用户名不能为空 (User name required)", await Refusal("zh,en"));
            Assert.Equal("User name required", await Refusal("en"));
        }
    }
}

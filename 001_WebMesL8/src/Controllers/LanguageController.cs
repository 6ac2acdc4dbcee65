/*
 * Exposes the one-language dictionary: importing an xlsx from the request body, reloading and
 * listing strings. Each request opens its own client from Config.MesMain and disposes it. Load
 * forces a reload unless force is false; ListStrings always forces one.
 */
using Apewer;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using One;

namespace WebMes_L8.Controllers
{
	[ApiController]
	public partial class LanguageController : BaseController
	{
		[HttpPost("api/oneLanguage/importDictXlsx")]
		public IActionResult ImportDictXlsx()
		{
			var bytes = ReadPost();
			using (var client = Config.MesMain())
			{
				ImportDict(bytes, client);
				return Success();
			}
		}


		[HttpGet("api/oneLanguage/load")]
		public IActionResult Load(bool force = true)
		{
			using (var client = Config.MesMain())
			{
				OneLanguage.Load(client, force);
				return Success(OneLanguage.Strings);
			}
		}


		[HttpGet("api/oneLanguage/listStrings")]
		[HttpPost("api/oneLanguage/listStrings")]
		public IActionResult ListStrings()
		{
			using (var client = Config.MesMain())
			{
				OneLanguage.Load(client, true);
				return Success(OneLanguage.Strings);
			}
		}


	}
}

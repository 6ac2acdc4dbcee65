/*
 * Returns the latest security-code scan log rows for one workstation from the main MES database.
 */
using Apewer.Source;
using Newtonsoft.Json;
using System;
using WebMes_L8.Application.Services.IService.IManufacture;
using WebMes_L8.Infrastructure.Entity.L8;

namespace WebMes_L8.Application.Services.Service.Manufacture
{
	public class TripleBarcodeService : ITripleBarcodeService
	{
		/// <summary>
		/// 查询最近 100 条扫描记录。
		/// </summary>
		public wks_SerialSecurityCode_Log[] QueryLatestRecord(string wksId)
		{
			// An empty workstation id is refused before any connection is opened.
			if (wksId.IsEmpty()) throw new ArgumentNullException(nameof(wksId));
			using (var db = Config.MesMain())
			{
				db.ThrowAdoException = true;
				// The inner query picks the 100 highest ids for the workstation, and the join
				// returns their full rows newest first; fewer rows come back if fewer exist.
				const string sql =
					"" + "\r\nselect y.*" + "\r\nfrom (" + "\r\n    select top 100" + "\r\n        id" + "\r\n    from wks_SerialSecurityCode_Log" + "\r\n    where wks_id = @wksId" + "\r\n    order by id desc" + "\r\n) x left join wks_SerialSecurityCode_Log y on x.id = y.id" + "\r\norder by x.id desc" + "\r\n";
				return db.Query<wks_SerialSecurityCode_Log>(sql, new { wksId });
			}
		}
	}
}

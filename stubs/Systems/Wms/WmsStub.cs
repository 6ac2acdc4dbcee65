// Stand-in for the warehouse management system (WMS) that the program reaches at Config.WmsApiUrl through
// One.ApiClient: POST <url>/WhOpen/<function> with {"application","function","data"}, answered with
// {"status":"ok"|"error","message","data"}. It keeps, per profile, the storage-in applications the program sends,
// the pallets they put in stock (which the return list shows and bring-out takes out), the ERP stock-ins, and the
// warehouse's own option lists (groups, deal types, departments), the work order stock-out bills that it issues, the
// material return applications and the battery boxes bound to batches, and answers every query from what it holds.
// Start: dotnet run --project stubs/Systems/Wms -- --urls http://127.0.0.1:53302
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class WmsStub
{
    /// <summary>What the warehouse holds, per profile.</summary>
    class Store
    {
        public readonly List<JObject> Applies = new List<JObject>();
        public readonly List<JObject> Stock = new List<JObject>();
        public readonly List<JObject> ErpStockIns = new List<JObject>();
        public readonly List<JObject> StockOuts = new List<JObject>();
        public readonly List<JObject> MaterialBacks = new List<JObject>();
        public readonly Dictionary<string, string> PackageBatches = new Dictionary<string, string>();
    }

    static readonly Dictionary<string, Store> Stores = new Dictionary<string, Store>();

    // The warehouse's own master data: the finished-goods warehouse that takes the pallets in, and the option lists
    // that the option queries serve.
    const string Warehouse = "成品仓";
    static readonly JArray Groups = JArray.FromObject(new[]
    {
        new { code = "D01", desc = "正常入库", groupCode = "DEAL" },
        new { code = "D02", desc = "返工入库", groupCode = "DEAL" },
        new { code = "P01", desc = "默认项目", groupCode = "PROJECT" },
    });
    static readonly JArray DealTypes = JArray.FromObject(new[]
    {
        new { Id = "1", TypeId = "R01", TypeName = "成品入库", Code = "R01", Status = 1, NccCode = "4A01" },
        new { Id = "2", TypeId = "R02", TypeName = "退货入库", Code = "R02", Status = 1, NccCode = "4A02" },
    });
    static readonly JArray Departments = JArray.FromObject(new[]
    {
        new { departmentcode = "PD01", departmentname = "生产一部" },
        new { departmentcode = "WH01", departmentname = "成品仓" },
    });

    static Store Of(JObject data)
    {
        var profile = (string)Property(data, "profile") ?? "";
        lock (Stores)
        {
            if (!Stores.TryGetValue(profile, out var store)) Stores[profile] = store = new Store();
            return store;
        }
    }

    /// <summary>A property of what the program sent, whatever the case of its name.</summary>
    static JToken Property(JToken o, string name) => (o as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase);

    static object Ok(object data) => new { status = "ok", message = "", data };
    static object Error(string message) => new { status = "error", message, data = (object)null };

    static long Now() => DateTimeOffset.Now.ToUnixTimeMilliseconds();

    /// <summary>The functions of the WhOpen application, by name.</summary>
    static readonly Dictionary<string, Func<JObject, object>> WhOpen = new Dictionary<string, Func<JObject, object>>(StringComparer.OrdinalIgnoreCase)
    {
        // A storage-in application: the header (applyMode) and one row per pallet (palletApplyMode).
        // The pallets go into stock under the application.
        ["ApplyStorageIn"] = data =>
        {
            var store = Of(data);
            var head = Property(data, "applyMode") as JObject;
            var rows = Property(data, "palletApplyMode") as JArray;
            if (head == null || string.IsNullOrEmpty((string)Property(head, "ApplyId")) || rows == null || rows.Count == 0)
                return Error("申请单为空");
            lock (store)
            {
                var taken = rows.Select(r => (string)Property(r, "Pallet")).Where(p => store.Stock.Any(s => (string)s["pallet_nbr"] == p)).ToList();
                if (taken.Count > 0) return Error("托盘已在库：" + string.Join(",", taken));
                var key = Guid.NewGuid().ToString("N");
                store.Applies.Add(new JObject
                {
                    ["applyKey"] = key, ["applyId"] = Property(head, "ApplyId"), ["Areacode"] = Property(head, "Areacode"), ["_profile"] = Property(data, "profile"),
                    ["userName"] = Property(head, "CreateUser"), ["remark"] = Property(head, "Remark"), ["status"] = 0, ["_created"] = Now(), ["_updated"] = Now(),
                    ["pallect_nbr"] = string.Join(",", rows.Select(r => (string)Property(r, "Pallet"))),
                    ["palletQty"] = rows.Count.ToString(),
                    ["power_grade"] = Property(rows[0], "PowerGrade"), ["current_grade"] = Property(rows[0], "IGrade"), ["final_grade"] = Property(rows[0], "FinalGrade"),
                    ["rows"] = rows,
                });
                foreach (var r in rows)
                    store.Stock.Add(new JObject
                    {
                        ["_key"] = Guid.NewGuid().ToString("N"), ["applyKey"] = key, ["applyId"] = Property(head, "ApplyId"), ["warehouse_name"] = Warehouse,
                        ["pallet_nbr"] = Property(r, "Pallet"), ["remark"] = Property(head, "Remark"), ["pallet_qty"] = (string)Property(r, "PackNumber"),
                        ["power_grade"] = Property(r, "PalletPowerGrade"), ["current_grade"] = Property(r, "PalletCurrentGrade"), ["final_grade"] = Property(r, "PalletFinalGrade"), ["status"] = 1,
                    });
                return Ok(new { applyKey = key });
            }
        },

        // Pallets in stock (status 1: stocked in), as the program's return list reads them: {list, count}.
        ["ListForMesStockReturn"] = data =>
        {
            var store = Of(data);
            var code = (string)Property(data, "code") ?? (string)Property(data, "pallet_nbr");
            lock (store)
            {
                var list = store.Stock.Where(s => string.IsNullOrEmpty(code) || (string)s["pallet_nbr"] == code)
                    .Select(s => { var o = (JObject)s.DeepClone(); o.Remove("applyKey"); return o; }).ToList();
                return Ok(new { list, count = list.Count });
            }
        },

        // Takes a pallet out of stock through a port (type 4: its own port, 5: transfer port).
        ["BringOut"] = data =>
        {
            var store = Of(data);
            var pallet = (string)Property(data, "pallet_nbr");
            lock (store)
            {
                var item = store.Stock.FirstOrDefault(s => (string)s["pallet_nbr"] == pallet);
                if (item == null) return Error($"托盘【{pallet}】不在库");
                store.Stock.Remove(item);
                var apply = store.Applies.FirstOrDefault(a => (string)a["applyKey"] == (string)item["applyKey"]);
                if (apply != null) { apply["status"] = 3; apply["_updated"] = Now(); }
                return Ok(new { pallet_nbr = pallet, port = Property(data, "type") });
            }
        },

        // Applications, newest first, filtered by status (type) and application number, one page.
        ["GetApplyStorageInList"] = data =>
        {
            var store = Of(data);
            string type = (string)Property(data, "type") ?? (string)Property(data, "ApplyType"), applyno = (string)Property(data, "applyno");
            int page = (int?)Property(data, "page") ?? (int?)Property(data, "pageNum") ?? 1, size = (int?)Property(data, "pagesize") ?? 0;
            lock (store)
            {
                var rows = store.Applies.Where(a => (string.IsNullOrEmpty(type) || (string)a["status"] == type)
                        && (string.IsNullOrEmpty(applyno) || ((string)a["applyId"] ?? "").Contains(applyno)))
                    .OrderByDescending(a => (long)a["_created"]).ToList();
                if (size > 0) rows = rows.Skip(Math.Max(page - 1, 0) * size).Take(size).ToList();
                var list = rows.Select((a, i) => { var o = (JObject)a.DeepClone(); o.Remove("rows"); o["row_number"] = (i + 1).ToString(); return o; }).ToList();
                return Ok(new { dataList = list, list, count = list.Count });
            }
        },

        // The pallet rows of one application: a bare array.
        ["GetApplyDetailList"] = data =>
        {
            var store = Of(data);
            lock (store)
            {
                var apply = store.Applies.FirstOrDefault(a => (string)a["applyKey"] == (string)Property(data, "applykey"));
                if (apply == null) return Ok(new JArray());
                return Ok(new JArray(((JArray)apply["rows"]).Select(r => new JObject
                {
                    ["userName"] = apply["userName"], ["pallet_nbr"] = Property(r, "Pallet"), ["wks_id"] = Property(r, "Workstation"),
                    ["pallet_qty"] = Property(r, "PackNumber"), ["power_grade"] = int.TryParse((string)Property(r, "PalletPowerGrade"), out var p) ? p : 0,
                    ["final_grade"] = Property(r, "PalletFinalGrade"), ["current_grade"] = Property(r, "PalletCurrentGrade"), ["cell_color"] = Property(r, "PalletSerialColor"),
                })));
            }
        },

        ["GetGroupListByGroup"] = data =>
        {
            var code = (string)Property(data, "groupCode");
            return Ok(new { list = Groups.Where(g => string.IsNullOrEmpty(code) || (string)g["groupCode"] == code) });
        },
        ["GetRmOptionList"] = data => Ok(new { dataList = DealTypes, count = DealTypes.Count }),
        ["GetGroupDepartmentList"] = data => Ok(new { list = Departments }),

        // ERP stock-in of pallets: kept, and answered with the pallets taken in.
        ["ErpStockIn"] = data =>
        {
            var store = Of(data);
            var pallets = (Property(data, "pallets") as JArray)?.Select(p => (string)p).Where(p => !string.IsNullOrEmpty(p)).ToList() ?? new List<string>();
            if (pallets.Count == 0) return Error("托盘号为空");
            if (string.IsNullOrEmpty((string)Property(data, "stock"))) return Error("ERP仓库为空");
            lock (store)
            {
                var again = pallets.Where(p => store.ErpStockIns.Any(s => (string)s["pallet_nbr"] == p)).ToList();
                if (again.Count > 0) return Error("托盘已入ERP：" + string.Join(",", again));
                foreach (var p in pallets)
                    store.ErpStockIns.Add(new JObject
                    {
                        ["pallet_nbr"] = p, ["stock"] = Property(data, "stock"), ["location"] = Property(data, "location"), ["salesman"] = Property(data, "salesman"),
                        ["type"] = Property(data, "type"), ["lotno"] = Property(data, "lotno"), ["userName"] = Property(data, "userName"), ["_created"] = Now(),
                    });
                return Ok(new { list = pallets, count = pallets.Count });
            }
        },
    };

    /// <summary>Work order stock-out bills: the warehouse issues them (WoStockOut), the program lists, confirms and rejects them.</summary>
    static readonly Dictionary<string, Func<JObject, object>> StockOut = new Dictionary<string, Func<JObject, object>>(StringComparer.OrdinalIgnoreCase)
    {
        ["WoStockOut"] = data =>
        {
            var store = Of(data);
            var bill = (JObject)data.DeepClone();
            bill["Key"] = (string)bill["Key"] ?? Guid.NewGuid().ToString("N");
            bill["Status"] = 0;
            foreach (var entry in (bill["RStockOutLog"] as JArray ?? new JArray()).OfType<JObject>()) entry["Id"] = (string)entry["Id"] ?? Guid.NewGuid().ToString("N");
            lock (store) store.StockOuts.Add(bill);
            return Ok(new { Key = bill["Key"] });
        },
        ["GetStockOutLogMain"] = data =>
        {
            var store = Of(data);
            lock (store) return Ok(new JArray(store.StockOuts.Where(b => (int)b["Status"] == 0)));
        },
        ["WoStockOutConfirm"] = data =>
        {
            var store = Of(data);
            lock (store)
            {
                var bill = store.StockOuts.FirstOrDefault(b => (string)b["Key"] == (string)data["Key"]);
                if (bill == null) return Error("出库单不存在");
                if ((int)bill["Status"] != 0) return Error("出库单已审核");
                bill["Status"] = 1;
                return Ok(null);
            }
        },
        ["WoStockOutDetailReject"] = data =>
        {
            var store = Of(data);
            lock (store)
            {
                var bill = store.StockOuts.FirstOrDefault(b => (string)b["Key"] == (string)data["Key"]);
                var entries = bill?["RStockOutLog"] as JArray;
                var entry = entries?.OfType<JObject>().FirstOrDefault(e => (string)e["Id"] == (string)data["EntryKey"]);
                if (entry == null) return Error("出库明细不存在");
                entry.Remove();
                return Ok(null);
            }
        },
    };

    /// <summary>
    /// Material returns (WhMaterialBack, a JSON body of its own, the profile in the query): a return application is kept
    /// once per return number; battery boxes are bound to their batch, and the boxes' batches are answered from the binding.
    /// </summary>
    static object MaterialBack(string function, string profile, JObject body, HttpRequest request)
    {
        var store = Of(new JObject { ["profile"] = profile });
        lock (store)
        {
            switch (function)
            {
                case "ApplyForWarehousing":
                    if (store.MaterialBacks.Any(b => (string)b["StockReturnNo"] == (string)body["StockReturnNo"])) return new { status = "error", message = "退料单号已存在" };
                    store.MaterialBacks.Add(body);
                    return new { status = "ok", message = "" };
                case "CheckPackages":
                    var boxes = (body["packages"] as JArray ?? new JArray()).Select(x => (string)x).ToList();
                    var taken = boxes.Where(x => store.PackageBatches.TryGetValue(x, out var batch) && batch != (string)body["batch_no"]).ToList();
                    if (taken.Count > 0) return new { status = "error", message = "箱号已绑定其他批次：" + string.Join(",", taken) };
                    foreach (var x in boxes) store.PackageBatches[x] = (string)body["batch_no"];
                    return new { status = "ok", message = "" };
                case "GetPackages":
                    var asked = ((string)request.Query["packages"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
                    var batches = asked.Where(x => store.PackageBatches.ContainsKey(x)).GroupBy(x => store.PackageBatches[x])
                        .Select(g => new { batch_number = g.Key, material_code = "", number = g.Count().ToString() });
                    return Ok(batches);
                default:
                    return null;
            }
        }
    }

    public static WebApplication Start(string url)
    {
        var app = WebApplication.CreateBuilder().Build();
        app.Urls.Add(url);
        app.Run(async context =>
        {
            // The path is read segment by segment: empty segments are skipped.
            var parts = context.Request.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries);
            object answer;
            var text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            JObject body = null;
            try { body = JObject.Parse(string.IsNullOrEmpty(text) ? "{}" : text); } catch (JsonException) { }
            if (parts.Length == 2 && parts[0] == "WhOpen" && (WhOpen.TryGetValue(parts[1], out var function) || StockOut.TryGetValue(parts[1], out function)))
            {
                answer = body == null ? Error("请求不是 JSON") : function(Property(body, "data") as JObject ?? new JObject());
            }
            else if (parts.Length == 2 && parts[0] == "WhMaterialBack" && body != null
                && MaterialBack(parts[1], context.Request.Query["profile"], body, context.Request) is object back)
            {
                answer = back;
            }
            else
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                answer = Error("未知接口：" + context.Request.Path);
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(JsonConvert.SerializeObject(answer));
        });
        app.Start();
        return app;
    }

    public static void Main(string[] args)
    {
        var url = "http://127.0.0.1:53302";
        for (var i = 0; i + 1 < args.Length; i++) if (args[i] == "--urls") url = args[i + 1];
        Start(url).WaitForShutdown();
    }
}

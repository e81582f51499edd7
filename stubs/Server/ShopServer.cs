// Stand-in for the shop's web service (the "caldavexapi" calls of CaldaVexApi), serving data.json,
// and host of the push hub stand-in (PushHub).
using System.Text.Json.Nodes;

public static class ShopServer
{
    /// <summary>
    /// Builds the service from the command line (e.g. --urls http://127.0.0.1:5080), with the
    /// data.json found next to this assembly; the caller runs or starts it.
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var dir = Path.GetDirectoryName(typeof(ShopServer).Assembly.Location);
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args,
            ContentRootPath = dir,
            ApplicationName = typeof(ShopServer).Assembly.GetName().Name
        });
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();
        var shop = new Shop(JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "data.json"))).AsObject());
        shop.Map(app);
        new PushHub().Map(app);
        return app;
    }
}

class RaffleEntryIn
{
    public long RaffleId { get; set; }
    public string DeviceId { get; set; }
    public string ContactName { get; set; }
    public string PhoneNumber { get; set; }
    public string Email { get; set; }
}

class Shop
{
    readonly JsonObject _data;
    readonly List<JsonObject> _entries = new();

    public Shop(JsonObject data) => _data = data;

    IEnumerable<JsonObject> All(string name) => _data[name].AsArray().Select(n => n.AsObject());

    static bool Same(JsonNode node, string text) => string.Equals((string)node, text, StringComparison.OrdinalIgnoreCase);

    static JsonArray ToArray(IEnumerable<JsonNode> nodes) => new(nodes.Select(n => n.DeepClone()).ToArray());

    JsonObject Store(string guid) => All("Stores").FirstOrDefault(s => Same(s["GUID"], guid));

    JsonObject Vendor(long vendorId) => All("Vendors").FirstOrDefault(v => (long)v["VendorId"] == vendorId);

    /// <summary>
    /// The vendor's products carried at the store, each with the store's quantity.
    /// </summary>
    List<JsonObject> Stock(JsonObject store, long vendorId)
    {
        if (store == null || _data["Stock"][store["InventoryLocationNum"].ToString()] is not JsonObject stock)
            return new();
        return All("Products")
            .Where(p => (string)p["vendor"] == vendorId.ToString() && stock.ContainsKey((string)p["id"]))
            .Select(p =>
            {
                var product = p.DeepClone().AsObject();
                product["quantity"] = stock[(string)p["id"]].DeepClone();
                return product;
            }).ToList();
    }

    IEnumerable<JsonObject> ParLevels(JsonObject store, long vendorId) => store == null ? [] :
        All("ParLevelDefinitions").Where(d => (long)d["LocationId"] == (long)store["InventoryLocationNum"] && (long)d["VendorId"] == vendorId);

    JsonObject Raffle(long raffleId)
    {
        var raffle = All("Raffles").FirstOrDefault(r => (long)r["RaffleId"] == raffleId)?.DeepClone().AsObject();
        if (raffle != null)
        {
            var store = All("Stores").First(s => (long)s["InventoryLocationNum"] == (long)raffle["LocationId"]);
            raffle["Location"] = new JsonObject { ["Name"] = (string)store["Name"] };
        }
        return raffle;
    }

    JsonObject WithRaffle(JsonObject entry)
    {
        var copy = entry.DeepClone().AsObject();
        copy["Raffle"] = Raffle((long)entry["RaffleId"]);
        return copy;
    }

    public void Map(WebApplication app)
    {
        var api = app.MapGroup("/caldavexapi");

        api.MapGet("/locations", (string parentCompany) =>
            ToArray(All("Stores").Where(s => Same(s["ParentCompany"], parentCompany))));

        // The callers pass a store GUID or a placeholder company id; the vendor list is chain-wide.
        api.MapGet("/vendors", (string id) => ToArray(All("Vendors")));

        api.MapGet("/vendors/byname", (string locationGuid, string parentCompany, string name) =>
        {
            var store = Store(locationGuid);
            var vendor = store == null || !Same(store["ParentCompany"], parentCompany) ? null
                : All("Vendors").FirstOrDefault(v => Same(v["Name"], name?.Trim()));
            return vendor == null ? Results.NotFound() : Results.Json(vendor.DeepClone());
        });

        api.MapGet("/products", (string locationGuid, long vendorId) => ToArray(Stock(Store(locationGuid), vendorId)));

        api.MapGet("/products/parlevel", (string locationGuid, long vendorId, long parLevelDefinitionId) =>
        {
            var store = Store(locationGuid);
            var def = ParLevels(store, vendorId).FirstOrDefault(d => (long)d["ParLevelDefinitionId"] == parLevelDefinitionId);
            return ToArray(def == null ? [] : Stock(store, vendorId).Where(p => (string)p["product_type_id"] == (string)def["ProductTypeId"]));
        });

        api.MapGet("/parlevels", (long vendorId, string locationGuid) =>
        {
            var store = Store(locationGuid);
            var stock = Stock(store, vendorId);
            return new JsonArray(ParLevels(store, vendorId).Select(d =>
            {
                var def = d.DeepClone().AsObject();
                def["ProductsNeedAttention"] = stock.Any(p => (string)p["product_type_id"] == (string)d["ProductTypeId"] && (int)p["quantity"] <= (int)d["MinAmount"]);
                return (JsonNode)def;
            }).ToArray());
        });

        api.MapGet("/paymentlogs", (string locationGuid, long vendorId) =>
        {
            var store = Store(locationGuid);
            var invoices = All("Invoices").Where(i => store != null && (long)i["InventoryLocationNum"] == (long)store["InventoryLocationNum"] && (long?)i["VendorId"] == vendorId).ToList();
            return new JsonArray(All("PaymentLogs").Select(log => (log, invoice: invoices.FirstOrDefault(i => (long)i["InvoiceId"] == (long?)log["InvoiceId"])))
                .Where(x => x.invoice != null)
                .Select(x =>
                {
                    var log = x.log.DeepClone().AsObject();
                    log["Invoice"] = x.invoice.DeepClone();
                    return (JsonNode)log;
                }).ToArray());
        });

        api.MapGet("/messages", (string locationGuid, long vendorId) =>
        {
            var store = Store(locationGuid);
            return new JsonArray(All("VendorMessages")
                .Where(m => store != null && (long)m["InventoryLocationNum"] == (long)store["InventoryLocationNum"] && (long)m["VendorId"] == vendorId)
                .Select(m => (JsonNode)new JsonObject { ["Message"] = m["Message"].DeepClone(), ["Date"] = m["Date"].DeepClone() }).ToArray());
        });

        api.MapGet("/reports/qoh", (string locationGuid, long vendorId) =>
        {
            var store = Store(locationGuid);
            var vendor = Vendor(vendorId);
            if (store == null || vendor == null)
                return Results.NotFound();
            var lines = new List<string> { $"Q.O.H. report: {vendor["Name"]} at {store["Name"]}", $"Printed {DateTime.Now:yyyy-MM-dd HH:mm}", "" };
            var products = Stock(store, vendorId);
            lines.AddRange(products.Select(p => $"({p["quantity"]}) {p["name"]} {p["description"]}"));
            if (products.Count == 0)
                lines.Add("No products at this store.");
            return Results.File(Pdf.OnePage(lines), "application/pdf");
        });

        api.MapPost("/raffles/entries", (string locationGuid, RaffleEntryIn entry) =>
        {
            var store = Store(locationGuid);
            if (store == null || Raffle(entry.RaffleId) == null)
                return Results.NotFound();
            if (string.IsNullOrWhiteSpace(entry.DeviceId))
                return Results.BadRequest();
            var now = DateTime.Now;
            lock (_entries)
            {
                if (_entries.Any(e => (string)e["DeviceId"] == entry.DeviceId && (long)e["RaffleId"] == entry.RaffleId && ((DateTime)e["DateCreated"]).Date == now.Date))
                    return Results.Conflict();
                var stored = new JsonObject
                {
                    ["RaffleEntryNum"] = _entries.Count + 1,
                    ["RaffleId"] = entry.RaffleId,
                    ["LocationId"] = (long)store["InventoryLocationNum"],
                    ["DeviceId"] = entry.DeviceId,
                    ["ContactName"] = entry.ContactName,
                    ["PhoneNumber"] = entry.PhoneNumber,
                    ["Email"] = entry.Email,
                    ["IsWinner"] = false,
                    ["DateCreated"] = now,
                    ["DateEdited"] = now
                };
                _entries.Add(stored);
                return Results.Json(WithRaffle(stored));
            }
        });

        api.MapGet("/raffles/entries", (string deviceId) =>
        {
            lock (_entries)
                return new JsonArray(_entries.Where(e => (string)e["DeviceId"] == deviceId).Select(e => (JsonNode)WithRaffle(e)).ToArray());
        });
    }
}

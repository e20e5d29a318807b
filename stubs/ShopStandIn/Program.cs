// ShopStandIn: a stand-in for the shop's sync API (the WordPress sync plugin) for local runs and tests.
// It is NOT the real shop. It keeps a small shop in memory, loaded at start from seed.json beside it (or --seed),
// checks the API key it was started with and serves, under /wp-json/pmnf-sync-api/v1/, the routes the program's
// clients call. Every JSON reply, errors too, is the envelope { ok, value, errors[] }. Nothing is written back
// to the seed file: every start begins from the same shop.
// Start: dotnet run --project stubs/ShopStandIn -- --port 5099 --api-key dev-key [--seed path/to/seed.json]
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

// Each request passes first through the outer middleware, which turns an ApiError or other crash
// into the error envelope and logs the line, then through the key check, then into one handler
// that locks the single Shop object while it reads or changes it. JSON rows leave the lock as deep
// clones, so a reply never shares nodes with the in-memory shop.
const string Prefix = "/wp-json/pmnf-sync-api/v1/";
string[] printStatuses = { "pending-print", "in-print", "done-print", "skip-print" };

var builder = WebApplication.CreateBuilder(args);
// "--port 5099 --api-key k --seed f" arrive as configuration keys through the command-line provider.
var port = int.Parse(builder.Configuration["port"] ?? "5099", CultureInfo.InvariantCulture);
var apiKey = builder.Configuration["api-key"] ?? "dev-key";
var seedPath = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
// No naming policy: members go out as named (PascalCase), like the program's own client writes them.
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);

var shop = Shop.Load(seedPath);
var app = builder.Build();

// Outermost: turns ApiError (and any crash) into an envelope and logs every request.
app.Use(async (ctx, next) =>
{
    try
    {
        await next();
    }
    catch (ApiError e) when (!ctx.Response.HasStarted)
    {
        await Err(e.Status, e.Code, e.Message).ExecuteAsync(ctx);
    }
    catch (Exception e) when (!ctx.Response.HasStarted && e is not OperationCanceledException)
    {
        await Err(500, 1, e.Message).ExecuteAsync(ctx);
    }

    Console.WriteLine($"{DateTime.Now:HH:mm:ss} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
});
// Replies without a body (unknown route, wrong method) still get the envelope.
app.UseStatusCodePages(async sc =>
{
    var s = sc.HttpContext.Response.StatusCode;
    await Err(s, s == 400 ? 2001 : s, s == 404 ? "No route matches the request." : $"Request failed ({s}).")
        .ExecuteAsync(sc.HttpContext);
});
// The confirm page is opened by a customer's phone, so it alone needs no API key.
app.Use(async (ctx, next) =>
{
    var path = ctx.Request.Path.Value ?? string.Empty;
    if (path.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase)
        && !path.StartsWith(Prefix + "kiosk/confirm/", StringComparison.OrdinalIgnoreCase)
        && ctx.Request.Headers["X-PMNF-API-Key"].ToString() != apiKey)
    {
        throw new ApiError(401, 401, "Missing or invalid API key.");
    }

    await next();
});

var api = app.MapGroup(Prefix.TrimEnd('/'));

api.MapGet("/health", () => Ok(new { ApiVersion = "1.0-standin", shop.Site, EffectiveProvider = "shop-stand-in" }));

api.MapGet("/product-categories", (HttpRequest r) =>
{
    var since = DateQuery(r, "synced_since");
    var withDeleted = r.Query["include_deleted"] == "1";
    lock (shop)
    {
        return PageOf(shop.Categories.Where(c =>
            (withDeleted || c["Deleted"]?.GetValue<bool>() != true) && (since is null || Stamp(c) >= since)), r);
    }
});

api.MapGet("/product-attributes", () =>
{
    lock (shop) return Ok(shop.Attributes.DeepClone());
});

api.MapGet("/orders", (HttpRequest r) =>
{
    var status = r.Query["status"].ToString();
    var since = DateQuery(r, "since");
    lock (shop)
    {
        return PageOf(shop.Orders.Where(o =>
            (status.Length == 0 || string.Equals((string?)o["Status"], status, StringComparison.OrdinalIgnoreCase))
            && (since is null || Stamp(o) >= since)), r);
    }
});

api.MapGet("/orders/{orderId:long}/items", (long orderId, HttpRequest r) =>
{
    var status = r.Query["status"].ToString();
    lock (shop)
    {
        return Ok(Clone(shop.ItemsOf(orderId).Where(i => status.Length == 0 || (string?)i["PrintStatus"] == status)));
    }
});

api.MapPut("/orders/{orderId:long}/items/{itemId:long}", async (long orderId, long itemId, HttpRequest r) =>
{
    var body = await BodyOf<ItemUpdate>(r);
    if (body.PrintStatus is null || !printStatuses.Contains(body.PrintStatus))
    {
        throw new ApiError(400, 2001, $"PrintStatus must be one of {string.Join(", ", printStatuses)}.");
    }

    lock (shop)
    {
        var item = shop.ItemsOf(orderId).FirstOrDefault(i => (long)i["WpId"]! == itemId)
            ?? throw new ApiError(404, 1000, $"Order {orderId} has no item {itemId}.");
        var order = shop.Orders.First(o => (long)o["WpId"]! == orderId);
        var ifMatch = r.Headers.IfMatch.ToString().Trim('"');
        if (ifMatch.Length > 0 && ifMatch != item["SyncVersion"]!.ToString())
        {
            throw new ApiError(409, 2009, $"Item {itemId} is at version {item["SyncVersion"]}, not {ifMatch}.");
        }

        var now = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        item["PrintStatus"] = body.PrintStatus;
        item["LastSynced"] = now;
        item["SyncVersion"] = (int)item["SyncVersion"]! + 1;
        order["LastSynced"] = now;
        order["SyncVersion"] = (int)order["SyncVersion"]! + 1;
        return Ok(item.DeepClone());
    }
});

api.MapPost("/media", async (HttpRequest r) =>
{
    if (!r.HasFormContentType)
    {
        throw new ApiError(400, 2001, "Expected multipart/form-data with parts 'file' and 'metadata'.");
    }

    var form = await r.ReadFormAsync();
    var file = form.Files["file"] ?? throw new ApiError(400, 2001, "Part 'file' is missing.");
    var meta = form["metadata"].ToString() is { Length: > 0 } m ? Parse(m) : new JsonObject();
    using var bytes = new MemoryStream();
    await file.CopyToAsync(bytes);
    lock (shop)
    {
        var id = shop.NextMediaId++;
        meta["WpId"] = id;
        meta["ExtRef"] = $"media|{id}";
        meta["FileName"] = file.FileName;
        meta["FileSize"] = bytes.Length;
        meta["Name"] ??= Path.GetFileNameWithoutExtension(file.FileName);
        meta["Url"] = $"{r.Scheme}://{r.Host}{Prefix}media/{id}/file";
        meta["SyncVersion"] = 1;
        meta["LastSynced"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        shop.Media[id] = (meta, bytes.ToArray());
        return Ok(meta.DeepClone());
    }
});

api.MapGet("/media/{id:long}", (long id) =>
{
    lock (shop) return Ok(shop.MediaOf(id).Meta.DeepClone());
});

api.MapGet("/media/{id:long}/file", (long id) =>
{
    lock (shop) return Results.File(shop.MediaOf(id).Bytes, "application/octet-stream");
});

api.MapPost("/kiosk/aggregations", async (HttpRequest r) =>
{
    var body = await BodyOf<ReserveBody>(r);
    if (string.IsNullOrWhiteSpace(body.AggKey))
    {
        throw new ApiError(400, 2001, "AggKey is required.");
    }

    lock (shop)
    {
        if (shop.Aggs.ContainsKey(body.AggKey))
        {
            throw new ApiError(409, 2009, $"Aggregation '{body.AggKey}' already exists.");
        }

        var agg = shop.Aggs[body.AggKey] = new Agg { AggKey = body.AggKey, PhotoCount = body.PhotoCount };
        return Ok(AggDto(agg, r));
    }
});

api.MapPut("/kiosk/aggregations/{aggKey}", async (string aggKey, HttpRequest r) =>
{
    var body = await BodyOf<FinalizeBody>(r);
    if (body.Photos is not { Count: > 0 })
    {
        throw new ApiError(400, 2001, "Photos must not be empty.");
    }

    lock (shop)
    {
        var agg = shop.AggOf(aggKey);
        // A repeated finalize (a retried PUT) replaces the photos of one still awaiting confirmation.
        Expect(agg, "reserved", "awaiting-confirmation");
        agg.Photos = body.Photos.OrderBy(p => p.PhotoIndex).ToList();
        agg.Status = "awaiting-confirmation";
        return Ok(AggDto(agg, r));
    }
});

api.MapGet("/kiosk/aggregations/{aggKey}", (string aggKey, HttpRequest r) =>
{
    lock (shop) return Ok(AggDto(shop.AggOf(aggKey), r));
});

api.MapDelete("/kiosk/aggregations/{aggKey}", (string aggKey) =>
{
    lock (shop)
    {
        var agg = shop.AggOf(aggKey);
        if (agg.Status == "staged")
        {
            throw new ApiError(409, 2009, $"Aggregation '{aggKey}' is already staged.");
        }

        agg.Status = "abandoned";
        return Ok(new { agg.AggKey, agg.Status });
    }
});

api.MapPost("/kiosk/aggregations/status", async (HttpRequest r) =>
{
    var body = await BodyOf<StatusQuery>(r);
    lock (shop)
    {
        // Unknown keys are left out of the answer.
        return Ok((body.AggKeys ?? new()).Where(shop.Aggs.ContainsKey).Select(k => shop.Aggs[k])
            .Select(a => new { a.AggKey, a.Status, a.Photos }).ToList());
    }
});

api.MapPost("/kiosk/aggregations/{aggKey}/staged", (string aggKey) =>
{
    lock (shop)
    {
        var agg = shop.AggOf(aggKey);
        Expect(agg, "confirmed");
        agg.Status = "staged";
        return Ok(new { agg.AggKey, agg.Status });
    }
});

api.MapPost("/kiosk/aggregations/{aggKey}/failed", async (string aggKey, HttpRequest r) =>
{
    var body = await BodyOf<FailBody>(r);
    lock (shop)
    {
        var agg = shop.AggOf(aggKey);
        if (!string.IsNullOrEmpty(body.ExpectedStatus))
        {
            Expect(agg, body.ExpectedStatus);
        }

        agg.Status = "failed";
        agg.Reason = body.Reason;
        return Ok(new { agg.AggKey, agg.Status });
    }
});

// The page behind the kiosk's QR code: ?copies=2,1,1,1 gives the copies per photo in PhotoIndex order (default 1).
api.MapGet("/kiosk/confirm/{aggKey}", (string aggKey, HttpRequest r) =>
{
    lock (shop)
    {
        if (!shop.Aggs.TryGetValue(aggKey, out var agg))
        {
            return Html(404, "Unknown code", $"There is no photo order {aggKey}.");
        }

        if (agg.Status is not ("awaiting-confirmation" or "confirmed"))
        {
            return Html(409, "Cannot confirm", $"Photo order {aggKey} is {agg.Status}.");
        }

        var copies = new List<int>();
        foreach (var part in r.Query["copies"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            if (!int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out var c) || c > 99)
            {
                return Html(400, "Bad copies", $"'{part}' is not a number of copies (0-99).");
            }

            copies.Add(c);
        }

        agg.Photos = agg.Photos.Select((p, i) => p with { Copies = i < copies.Count ? copies[i] : 1 }).ToList();
        agg.Status = "confirmed";
        return Html(200, "Thank you", $"Photo order {aggKey} is confirmed: "
            + string.Join(", ", agg.Photos.Select(p => $"{p.FileName} x{p.Copies}")) + ".");
    }
});

Console.WriteLine($"ShopStandIn (stand-in for the shop's sync API, not the real shop) on http://127.0.0.1:{port}{Prefix}, seed {seedPath}");
app.Run();

static IResult Ok(object? value) => Results.Json(new { ok = true, value, errors = Array.Empty<object>() });

static IResult Err(int status, int code, string message) => Results.Json(
    new { ok = false, value = (object?)null, errors = new[] { new { code, message, level = "Error", timestamp = DateTime.UtcNow } } },
    statusCode: status);

static IResult Html(int status, string title, string text) => Results.Content(
    $"<!doctype html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\">"
    + $"<title>{title}</title></head><body><h1>{title}</h1><p>{WebUtility.HtmlEncode(text)}</p></body></html>",
    "text/html; charset=utf-8", Encoding.UTF8, status);

static IResult PageOf(IEnumerable<JsonObject> rows, HttpRequest r)
{
    var page = IntQuery(r, "page", 1);
    var size = IntQuery(r, "page_size", 100);
    if (page < 1 || size < 1)
    {
        throw new ApiError(400, 2001, "page and page_size must be 1 or more.");
    }

    return Ok(Clone(rows.Skip((page - 1) * size).Take(size)));
}

static JsonArray Clone(IEnumerable<JsonObject> rows) => new(rows.Select(x => (JsonNode?)x.DeepClone()).ToArray());

static int IntQuery(HttpRequest r, string name, int fallback)
{
    var s = r.Query[name].ToString();
    if (s.Length == 0) return fallback;
    return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)
        ? v
        : throw new ApiError(400, 2001, $"'{name}' is not a number.");
}

static DateTime? DateQuery(HttpRequest r, string name)
{
    var s = r.Query[name].ToString();
    if (s.Length == 0) return null;
    return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var v)
        ? v
        : throw new ApiError(400, 2001, $"'{name}' is not a date.");
}

static DateTime Stamp(JsonObject row) => DateTime.Parse((string)row["LastSynced"]!, CultureInfo.InvariantCulture,
    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

static JsonObject Parse(string json)
{
    try
    {
        return JsonNode.Parse(json, new JsonNodeOptions { PropertyNameCaseInsensitive = true }) as JsonObject
            ?? throw new ApiError(400, 2001, "Expected a JSON object.");
    }
    catch (JsonException e)
    {
        throw new ApiError(400, 2001, "Bad JSON: " + e.Message);
    }
}

static async Task<T> BodyOf<T>(HttpRequest r)
{
    try
    {
        return await JsonSerializer.DeserializeAsync<T>(r.Body, new JsonSerializerOptions { PropertyNameCaseInsensitive = true })
            ?? throw new ApiError(400, 2001, "A JSON body is required.");
    }
    catch (JsonException e)
    {
        throw new ApiError(400, 2001, "Bad JSON body: " + e.Message);
    }
}

static object AggDto(Agg a, HttpRequest r) =>
    new { a.AggKey, a.Status, ConfirmUrl = $"{r.Scheme}://{r.Host}{Prefix}kiosk/confirm/{a.AggKey}", a.Photos };

static void Expect(Agg a, params string[] statuses)
{
    if (!statuses.Contains(a.Status))
    {
        throw new ApiError(409, 2009, $"Aggregation '{a.AggKey}' is {a.Status}, expected {string.Join(" or ", statuses)}.");
    }
}

/// <summary>Thrown by a handler; the outer middleware answers it as an error envelope.</summary>
sealed class ApiError(int status, int code, string message) : Exception(message)
{
    public int Status { get; } = status;
    public int Code { get; } = code;
}

record ItemUpdate(string? PrintStatus);
record ReserveBody(string? AggKey, int PhotoCount);
record FinalizeBody(List<Photo>? Photos);
record StatusQuery(List<string>? AggKeys);
record FailBody(string? Reason, string? ExpectedStatus);
record Photo(int PhotoIndex, long MediaId, string FileName, int Copies);

/// <summary>One kiosk aggregation: reserved -> awaiting-confirmation -> confirmed -> staged (or failed/abandoned).</summary>
sealed class Agg
{
    public string AggKey { get; init; } = string.Empty;
    public int PhotoCount { get; init; }
    public string Status { get; set; } = "reserved";
    public string? Reason { get; set; }
    // Replaced as a whole, never changed in place, so a reply may hold the list outside the lock.
    public List<Photo> Photos { get; set; } = new();
}

/// <summary>The shop held in memory; callers lock on it.</summary>
sealed class Shop
{
    public string Site { get; private init; } = string.Empty;
    public List<JsonObject> Categories { get; } = new();
    public JsonArray Attributes { get; private init; } = new();
    public List<JsonObject> Orders { get; } = new();
    public Dictionary<long, List<JsonObject>> Items { get; } = new();
    public Dictionary<long, (JsonObject Meta, byte[] Bytes)> Media { get; } = new();
    public Dictionary<string, Agg> Aggs { get; } = new();
    public long NextMediaId { get; set; } = 9001;

    public static Shop Load(string path)
    {
        var root = JsonNode.Parse(File.ReadAllText(path))!.AsObject();
        var shop = new Shop
        {
            Site = (string?)root["Site"] ?? "shop-stand-in",
            Attributes = root["ProductAttributes"]?.DeepClone().AsArray() ?? new JsonArray(),
        };
        // ExtRefs follow the program's ExtRefBuilder encoding: "<type>|<wpId>".
        foreach (var c in Rows(root["ProductCategories"]))
        {
            c["ExtRef"] ??= $"product_category|{c["WpId"]}";
            if (c["ParentWpId"] is JsonNode parent) c["ParentExtRef"] ??= $"product_category|{parent}";
            shop.Categories.Add(c);
        }

        foreach (var o in Rows(root["Orders"]))
        {
            var items = Rows(o["Items"]);
            o.Remove("Items");
            o["ExtRef"] ??= $"order|{o["WpId"]}";
            foreach (var i in items) i["ExtRef"] ??= $"order_item|{i["WpId"]}";
            shop.Orders.Add(o);
            shop.Items[(long)o["WpId"]!] = items;
        }

        shop.Categories.Sort((a, b) => ((long)a["WpId"]!).CompareTo((long)b["WpId"]!));
        shop.Orders.Sort((a, b) => ((long)a["WpId"]!).CompareTo((long)b["WpId"]!));
        return shop;
    }

    private static List<JsonObject> Rows(JsonNode? array) =>
        array?.AsArray().Select(n => n!.DeepClone().AsObject()).ToList() ?? new List<JsonObject>();

    public List<JsonObject> ItemsOf(long orderWpId) =>
        Items.TryGetValue(orderWpId, out var items) ? items : throw new ApiError(404, 1000, $"No order {orderWpId}.");

    public (JsonObject Meta, byte[] Bytes) MediaOf(long id) =>
        Media.TryGetValue(id, out var m) ? m : throw new ApiError(404, 1000, $"No media {id}.");

    public Agg AggOf(string aggKey) =>
        Aggs.TryGetValue(aggKey, out var a) ? a : throw new ApiError(404, 1000, $"No aggregation '{aggKey}'.");
}

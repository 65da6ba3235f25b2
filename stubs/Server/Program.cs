// Stand-in for the app's backend: the web API the client's GetClient calls.
using System.Globalization;
using System.Text.Json.Nodes;
using Server;

var app = WebApplication.CreateBuilder(args).Build();
var store = new Store(Environment.GetEnvironmentVariable("TORRENEX_SERVER_DATA") ?? "server-data", Path.Combine(AppContext.BaseDirectory, "seed.json"));

// The capture kind each upload address stores.
var kinds = new Dictionary<string, string> { { "campaign", "CampaignCapture" }, { "asset", "AssetCapture" }, { "product", "SKUCapture" }, { "elementrecon", "ElementReconCapture" } };

app.MapPost("api/get_authtoken", async (HttpRequest req) =>
{
    var f = await Form(req);
    return Json(store.Locked<JsonNode>(() =>
    {
        var user = store.UserByEmail(f["email"]);
        if (user == null || user["password"]?.ToString() != f["password"])
            return Answer(false, "Unknown username or password");
        var answer = Answer(true, "Logged in");
        answer["token"] = store.NewToken(user);
        answer["data"] = new JsonObject { ["userrs"] = Store.Public(user), ["companyuserrs"] = store.CompanyUsersOf(user) };
        return answer;
    }));
});

app.MapPost("api/get_privacy_policy", () =>
{
    var answer = Answer(true, "");
    answer["data"] = new JsonObject { ["content"] = store.Locked(store.Policy) };
    return Json(answer);
});

app.MapPost("api/put_company_user", async (HttpRequest req) =>
{
    var f = await Form(req);
    return Json(store.Locked(() =>
    {
        var company = store.CompanyByCode(f["registrationverificationcode"]);
        if (company == null)
            return Answer(false, "The registration code is not known.");
        if (store.UserByEmail(f["email"]) != null)
            return Answer(false, "A user with this email address is already registered.");
        store.Link(store.AddUser(f["name"], f["surname"], f["email"], f["password"]), company);
        return Answer(true, "You are registered with " + company["name"] + ", awaiting the company's approval.");
    }));
});

app.MapPost("api/put_company_user_company", async (HttpRequest req) =>
{
    var f = await Form(req);
    return Json(store.Locked(() =>
    {
        var user = store.UserByToken(f["token"]);
        var company = store.CompanyByCode(f["registrationverificationcode"]);
        if (user == null)
            return Answer(false, "Please log in again.");
        if (company == null)
            return Answer(false, "The registration code is not known.");
        return store.Link(user, company) ? Answer(true, "Company " + company["name"] + " added, awaiting its approval.") : Answer(false, "You are already registered with " + company["name"] + ".");
    }));
});

app.MapPost("api/get_new_user_password", async (HttpRequest req) =>
{
    var f = await Form(req);
    return Json(store.Locked(() =>
    {
        var user = store.UserByEmail(f["email"]);
        if (user == null)
            return Answer(false, "The email address is not known.");
        store.ResetPassword(user);
        return Answer(true, "A new password has been sent to " + user["email"] + ".");
    }));
});

app.MapGet("api/get_new_campaign_status", (HttpRequest req) =>
{
    var user = store.Locked(() => store.UserByToken(req.Query["token"]));
    if (user == null)
        return Results.Unauthorized();
    var answer = Answer(true, "");
    answer["data"] = store.Locked(() => store.Changed(user));
    return Json(answer);
});

foreach (var (name, kind) in kinds)
{
    app.MapPost("api/put_" + name + "_capture", async (HttpRequest req) =>
    {
        var f = await Form(req);
        return Authorized(f["token"], user =>
        {
            var results = new JsonArray();
            foreach (var capture in JsonNode.Parse(f["elements"].ToString()).AsArray())
                results.Add(new JsonObject { ["sqliteid"] = capture["sqliteid"]?.DeepClone(), ["syncresultcode"] = store.PutCapture(kind, user, capture.AsObject()) });
            return results;
        });
    });

    app.MapPost("api/put_" + name + "_capture_file", async (HttpRequest req) =>
    {
        var f = await Form(req);
        var file = f.Files.FirstOrDefault();
        if (file == null)
            return Results.BadRequest();
        var bytes = new MemoryStream();
        await file.CopyToAsync(bytes);
        return Authorized(f["token"], user =>
        {
            var fields = new JsonObject();
            foreach (var (key, value) in f)
                if (key != "token")
                    fields[key] = value.ToString();
            var code = store.PutPicture(user, kind, int.Parse(f["sqliteid"]), bytes.ToArray(), fields);
            return new JsonObject { ["sqliteid"] = int.Parse(f["sqliteid"]), ["syncresultcode"] = code };
        });
    });
}

app.MapPost("api/put_log", async (HttpRequest req) =>
{
    var f = await Form(req);
    return Authorized(f["token"], user =>
    {
        store.PutLog(user, f["log"]);
        return new JsonArray();
    });
});

app.MapPost("api/get_closest_store", async (HttpRequest req) =>
{
    var f = await Form(req);
    if (!Store.UniverseKeys.ContainsKey(f["universe"]))
        return Results.BadRequest();
    return Authorized(f["token"], user => store.ClosestStore(f["universe"], int.Parse(f["projectid"]),
        double.Parse(f["lat"], CultureInfo.InvariantCulture), double.Parse(f["lng"], CultureInfo.InvariantCulture)));
});

app.MapGet("api/get_latest_db", (HttpRequest req) =>
{
    var sql = store.Locked(() => store.UserByToken(req.Query["token"]) is JsonObject user ? store.LatestDb(user) : null);
    return sql == null ? Results.Unauthorized() : Results.Text(sql, "text/plain");
});

app.MapPost("api/get_asset_captures", async (HttpRequest req) =>
{
    var f = await Form(req);
    return Authorized(f["token"], user =>
    {
        var path = store.AssetPicture(f["elementid"], f["qrcode"]);
        var answer = Answer(path != null, path == null ? "No picture" : "");
        answer["data"] = path == null ? "" : Convert.ToBase64String(File.ReadAllBytes(path));
        return answer;
    });
});

app.Run();

static async Task<IFormCollection> Form(HttpRequest req) => req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;

static JsonObject Answer(bool success, string message) => new() { ["success"] = success, ["message"] = message };

static IResult Json(JsonNode node) => Results.Text(node?.ToJsonString() ?? "null", "application/json");

// Runs work for the token's user under the store's lock; an unknown token is refused.
IResult Authorized(string token, Func<JsonObject, JsonNode> work)
{
    var result = store.Locked(() => store.UserByToken(token) is JsonObject user ? (true, work(user)) : (false, null));
    return result.Item1 ? Json(result.Item2) : Results.Unauthorized();
}

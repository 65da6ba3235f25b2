// Stand-in for the backend's data store: the seed, users, tokens and uploads, kept as one JSON file.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Server
{
    public class Store
    {
        // Downstream tables in the order the client creates them; get_latest_db replaces each one.
        static readonly string[] Downstream = { "AssetUniverse", "AssetElementQuantities", "AssetElement", "AssetProject",
            "CampaignUniverse", "CampaignElement", "CampaignElementQuantities", "CampaignProject",
            "NPDUniverse", "SKUElement", "NPDProject", "ElementReconProject", "ElementReconElement", "ElementReconUniverse",
            "Categories", "Countries", "Lookups", "RegionDetails", "Regions", "Retailers", "Stores", "Company", "Content" };

        // Project table, its project key column and its child tables (with their project key column).
        static readonly (string project, (string table, string key)[] children)[] Projects = {
            ("CampaignProject", new[] { ("CampaignElement", "campaignid"), ("CampaignElementQuantities", "campaignid"), ("CampaignUniverse", "campaignid") }),
            ("AssetProject", new[] { ("AssetElement", "assetid"), ("AssetElementQuantities", "assetid"), ("AssetUniverse", "assetid") }),
            ("NPDProject", new[] { ("SKUElement", "productid"), ("NPDUniverse", "productid") }),
            ("ElementReconProject", new[] { ("ElementReconElement", "campaignid"), ("ElementReconUniverse", "campaignid") }) };

        // Universe type name to the universe's project key column.
        public static readonly Dictionary<string, string> UniverseKeys = new() {
            { "CampaignUniverse", "campaignid" }, { "AssetUniverse", "assetid" }, { "NPDUniverse", "productid" }, { "ElementReconUniverse", "campaignid" } };

        static readonly Regex DateText = new(@"^\d{4}-\d{2}-\d{2}([T ]\d{2}:\d{2}(:\d{2})?)?$");

        readonly object gate = new();
        readonly string folder;
        readonly JsonObject state;

        public Store(string folder, string seedPath)
        {
            this.folder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "pictures"));
            var file = Path.Combine(folder, "state.json");
            state = JsonNode.Parse(File.ReadAllText(File.Exists(file) ? file : seedPath)).AsObject();
            foreach (var key in new[] { "captures", "downloads" })
                state[key] ??= new JsonObject();
            state["pictures"] ??= new JsonArray();
            Save();
        }

        JsonObject Tables => state["tables"].AsObject();
        JsonArray Users => state["users"].AsArray();
        JsonArray CompanyUsers => state["companyusers"].AsArray();

        static int Int(JsonNode n) => n == null ? 0 : n.GetValueKind() == JsonValueKind.String ? int.Parse(n.GetValue<string>()) : n.GetValue<int>();
        static string Text(JsonNode n) => n?.ToString();
        static JsonObject Copy(JsonNode n) => n.DeepClone().AsObject();

        void Save() => File.WriteAllText(Path.Combine(folder, "state.json"), state.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));

        public T Locked<T>(Func<T> work) { lock (gate) { var r = work(); Save(); return r; } }

        public JsonObject UserByToken(string token) =>
            string.IsNullOrEmpty(token) ? null : Users.Select(u => u.AsObject()).FirstOrDefault(u => Text(u["apitoken"]) == token);

        public JsonObject UserByEmail(string email) =>
            Users.Select(u => u.AsObject()).FirstOrDefault(u => string.Equals(Text(u["email"]), email?.Trim(), StringComparison.OrdinalIgnoreCase));

        // Registration codes are the server's own: "codes" maps each to a company id.
        public JsonObject CompanyByCode(string code)
        {
            var id = string.IsNullOrWhiteSpace(code) ? null : state["codes"][code.Trim()];
            return id == null ? null : Tables["Company"].AsArray().Select(c => c.AsObject()).FirstOrDefault(c => Int(c["id"]) == Int(id));
        }

        // The user as the client sees it (no password).
        public static JsonObject Public(JsonObject user)
        {
            var copy = Copy(user);
            copy.Remove("password");
            return copy;
        }

        public JsonArray CompanyUsersOf(JsonObject user) =>
            new(CompanyUsers.Where(cu => Int(cu["userid"]) == Int(user["id"])).Select(cu => (JsonNode)Copy(cu)).ToArray());

        public string NewToken(JsonObject user)
        {
            var token = Guid.NewGuid().ToString("N");
            user["apitoken"] = token;
            return token;
        }

        public int NextId(JsonArray rows) => rows.Count == 0 ? 1 : rows.Max(r => Int(r["id"])) + 1;

        public JsonObject AddUser(string name, string surname, string email, string password)
        {
            var user = new JsonObject { ["id"] = NextId(Users), ["name"] = name, ["surname"] = surname, ["email"] = email?.Trim(),
                ["password"] = password, ["status"] = 1, ["apitoken"] = "" };
            Users.Add(user);
            return user;
        }

        // Links a user to a company awaiting the company's approval; false when already linked.
        public bool Link(JsonObject user, JsonObject company)
        {
            if (CompanyUsers.Any(cu => Int(cu["userid"]) == Int(user["id"]) && Int(cu["companyid"]) == Int(company["id"])))
                return false;
            CompanyUsers.Add(new JsonObject { ["id"] = NextId(CompanyUsers), ["userid"] = Int(user["id"]), ["companyid"] = Int(company["id"]), ["status"] = 0 });
            // The user's companies changed, so the user's data is new until the next download.
            state["downloads"].AsObject().Remove(Text(user["id"]));
            return true;
        }

        // Stores one uploaded capture. The user's capture with the same sqliteid and photo sent again is
        // Synced: unchanged it is stored already, else an edit that updates the stored one and keeps its picture.
        public int PutCapture(string kind, JsonObject user, JsonObject capture)
        {
            var rows = (state["captures"][kind] ??= new JsonArray()).AsArray();
            var row = Copy(capture);
            row.Remove("status");
            var stored = rows.Select(r => r.AsObject()).LastOrDefault(r => Int(r["userid"]) == Int(user["id"])
                && Int(r["sqliteid"]) == Int(row["sqliteid"]) && Text(r["picture"]) == Text(row["picture"]));
            if (stored != null)
            {
                foreach (var c in row)
                    stored[c.Key] = c.Value?.DeepClone();
                return 1;
            }
            row["id"] = NextId(rows);
            row["userid"] = Int(user["id"]);
            rows.Add(row);
            return 1;
        }

        // Keeps a picture of a stored capture; 5 (NotExist) when no such capture was uploaded.
        public int PutPicture(JsonObject user, string type, int sqliteid, byte[] bytes, JsonObject fields)
        {
            var capture = (state["captures"][type] as JsonArray)?.Select(r => r.AsObject())
                .LastOrDefault(r => Int(r["userid"]) == Int(user["id"]) && Int(r["sqliteid"]) == sqliteid);
            if (capture == null)
                return 5;
            var name = type + "-" + Int(capture["id"]) + ".jpg";
            File.WriteAllBytes(Path.Combine(folder, "pictures", name), bytes);
            capture["picturefile"] = name;
            fields["file"] = name;
            fields["userid"] = Int(user["id"]);
            state["pictures"].AsArray().Add(fields);
            return 1;
        }

        public void PutLog(JsonObject user, string log) =>
            File.AppendAllText(Path.Combine(folder, "log.txt"), DateTime.UtcNow.ToString("u") + " user " + Int(user["id"]) + Environment.NewLine + log + Environment.NewLine);

        // The picture of the latest stored asset capture of that element (and code, when given).
        public string AssetPicture(string elementId, string qrCode)
        {
            var capture = (state["captures"]["AssetCapture"] as JsonArray)?.Select(r => r.AsObject()).LastOrDefault(r =>
                Text(r["assetelementid"]) == elementId && (string.IsNullOrEmpty(qrCode) || Text(r["qrcode"]) == qrCode) && r["picturefile"] != null);
            return capture == null ? null : Path.Combine(folder, "pictures", Text(capture["picturefile"]));
        }

        // Companies the user is linked to, and those whose link is approved (their projects come down).
        List<int> Companies(JsonObject user, bool approved) => CompanyUsers
            .Where(cu => Int(cu["userid"]) == Int(user["id"]) && (!approved || Int(cu["status"]) == 1))
            .Select(cu => Int(cu["companyid"])).ToList();

        public Dictionary<string, List<JsonObject>> RowsFor(JsonObject user)
        {
            var rows = Downstream.ToDictionary(t => t, t => (Tables[t] as JsonArray ?? new JsonArray()).Select(r => r.AsObject()).ToList());
            var linked = Companies(user, false);
            var approved = Companies(user, true);
            rows["Company"] = rows["Company"].Where(c => linked.Contains(Int(c["id"]))).ToList();
            // The user's links to those companies come with them; the phone's CompanyUser has no userid column.
            rows["CompanyUser"] = CompanyUsersOf(user).Select(cu => { cu.AsObject().Remove("userid"); return cu.AsObject(); }).ToList();
            foreach (var (project, children) in Projects)
            {
                rows[project] = rows[project].Where(p => approved.Contains(Int(p["companyid"]))).ToList();
                var ids = rows[project].Select(p => Int(p["id"])).ToList();
                foreach (var (table, key) in children)
                    rows[table] = rows[table].Where(r => ids.Contains(Int(r[key]))).ToList();
            }
            return rows;
        }

        // SQL that replaces the downstream tables with the user's rows, statements separated by "#LB#".
        public string LatestDb(JsonObject user)
        {
            var statements = new List<string>();
            foreach (var (table, rows) in RowsFor(user))
            {
                statements.Add("DELETE FROM " + table);
                foreach (var row in rows)
                    statements.Add("INSERT INTO " + table + " (" + string.Join(", ", row.Select(c => c.Key)) + ") VALUES (" +
                        string.Join(", ", row.Select(c => Literal(c.Value))) + ")");
            }
            state["downloads"][Text(user["id"])] = DateTime.UtcNow.Ticks;
            return string.Join("#LB#", statements);
        }

        // True when the user's data changed since the user's last download (or there was none).
        public bool Changed(JsonObject user) => state["downloads"][Text(user["id"])] == null;

        static string Literal(JsonNode value)
        {
            if (value == null)
                return "NULL";
            switch (value.GetValueKind())
            {
                case JsonValueKind.True: return "1";
                case JsonValueKind.False: return "0";
                case JsonValueKind.Number: return value.ToJsonString();
                case JsonValueKind.String:
                    var text = value.GetValue<string>();
                    if (DateText.IsMatch(text))
                        return DateTime.Parse(text, CultureInfo.InvariantCulture).Ticks.ToString(CultureInfo.InvariantCulture);
                    return "'" + text.Replace("'", "''") + "'";
                default: return "'" + value.ToJsonString().Replace("'", "''") + "'";
            }
        }

        // Haversine distance in kilometres.
        public static double Distance(double lat1, double lng1, double lat2, double lng2)
        {
            double rad(double d) => Math.PI / 180 * d;
            var a = Math.Pow(Math.Sin(rad(lat2 - lat1) / 2), 2) + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Pow(Math.Sin(rad(lng2 - lng1) / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        // The closest of the project's universe stores to the position, or null.
        public JsonObject ClosestStore(string universe, int projectId, double lat, double lng)
        {
            var ids = (Tables[universe] as JsonArray ?? new JsonArray()).Where(u => Int(u[UniverseKeys[universe]]) == projectId).Select(u => Int(u["storeid"])).ToList();
            return Tables["Stores"].AsArray().Select(s => s.AsObject()).Where(s => ids.Contains(Int(s["id"])))
                .OrderBy(s => Distance(lat, lng, s["gpslat"].GetValue<double>(), s["gpslng"].GetValue<double>()))
                .Select(Copy).FirstOrDefault();
        }

        public string Policy() => Text(Tables["Content"].AsArray().FirstOrDefault(c => Text(c["type"]) == "privacy-policy")?["content"]);

        public string ResetPassword(JsonObject user)
        {
            var password = Guid.NewGuid().ToString("N").Substring(0, 8);
            user["password"] = password;
            // The stand-in sends no mail: the new password goes to the outbox file.
            File.AppendAllText(Path.Combine(folder, "outbox.txt"), Text(user["email"]) + ": new password " + password + Environment.NewLine);
            return password;
        }
    }
}

// Stand-in for the content repository's REST server: one repository held in memory, loaded at start from seed.json
// beside this program, answering only the requests that the connector in src/ sends, in the shapes that it reads.
// Changes last until the server stops. Start: dotnet run --project stubs/DctmRestServer -- --urls http://127.0.0.1:8080
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

// Loads the seed into a Store and sends every request under a repository path to Store.Handle.
// Handle checks Basic credentials against the seed's users before it checks the repository name,
// and it runs every lookup and change under a lock on the item list. An empty path is treated as
// DQL, and a lone cabinets segment lists the cabinets. Every other route needs a listed kind and
// an existing id, and then picks its action by the next segment and the method. Versions of a
// document share one Chain value, and the one labelled CURRENT is the live version. A check-in
// clears that label and every lock on the chain before it adds the next version. Feeds and
// single-object replies wrap ToJson, which pairs Properties with links to the related routes.
var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
var store = new Store(seed);
var app = WebApplication.CreateBuilder(args).Build();
app.Map("/dctm-rest/repositories/{repo}/{**rest}", (HttpContext context, string repo, string rest) => store.Handle(context, repo, rest ?? ""));
app.Run();

class Item
{
    public string Id, Type, Name, Parent, ContentType = "", LockOwner = "", Chain;
    public byte[] Content = Array.Empty<byte>();
    public List<string> Labels = new();
    public List<string> Components = new();
    public int Virtual;
    public JsonObject Extra = new();
}

class Store
{
    private readonly string repository;
    private readonly Dictionary<string, string> users = new();
    private readonly List<Item> items = new();
    private int nextId = 0x1000;

    public Store(JsonNode seed)
    {
        repository = (string)seed["repository"];
        foreach (var user in seed["users"].AsObject())
        {
            users[user.Key] = (string)user.Value;
        }
        foreach (var node in seed["objects"].AsArray())
        {
            var item = new Item
            {
                Id = (string)node["id"], Type = (string)node["type"], Name = (string)node["name"], Parent = (string)node["parent"],
                ContentType = (string)node["contentType"] ?? "", LockOwner = (string)node["lockOwner"] ?? "",
                Content = Encoding.UTF8.GetBytes((string)node["content"] ?? ""), Virtual = (int?)node["virtual"] ?? 0,
            };
            item.Chain = (string)node["chain"] ?? item.Id;
            item.Labels = node["labels"]?.AsArray().Select(l => (string)l).ToList() ?? new();
            item.Components = node["components"]?.AsArray().Select(c => (string)c).ToList() ?? new();
            items.Add(item);
        }
    }

    public async Task<IResult> Handle(HttpContext context, string repo, string rest)
    {
        string user = SignedInUser(context.Request);
        if (user == null)
        {
            context.Response.Headers.WWWAuthenticate = "Basic realm=\"" + repository + "\"";
            return Results.StatusCode(401);
        }
        if (repo != repository)
        {
            return Results.NotFound();
        }
        string method = context.Request.Method;
        string baseUri = context.Request.Scheme + "://" + context.Request.Host + "/dctm-rest/repositories/" + repository;
        var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : null;
        byte[] body;
        using (var buffer = new MemoryStream())
        {
            await context.Request.Body.CopyToAsync(buffer);
            body = buffer.ToArray();
        }
        string[] segments = rest.Split('/', StringSplitOptions.RemoveEmptyEntries);
        lock (items)
        {
            if (segments.Length == 0)
            {
                return Dql(baseUri, method, context.Request.Query["dql"].ToString());
            }
            if (segments.Length == 1 && segments[0] == "cabinets" && method == "GET")
            {
                return Feed(baseUri, items.Where(i => i.Type == "dm_cabinet"));
            }
            var item = segments.Length >= 2 && new[] { "cabinets", "folders", "documents", "objects" }.Contains(segments[0])
                ? items.Find(i => i.Id == segments[1]) : null;
            if (item == null)
            {
                return Results.NotFound();
            }
            switch ((segments.Length > 2 ? segments[2] : "", method))
            {
                case ("", "GET"):
                    return Results.Json(ToJson(baseUri, item));
                case ("", "POST"):
                    return Update(baseUri, item, user, form, body);
                case ("", "DELETE"):
                    return Delete(item);
                case ("folders", "GET"):
                    return Feed(baseUri, items.Where(i => i.Parent == item.Id && i.Type == "dm_folder"));
                case ("documents", "GET"):
                    return Feed(baseUri, items.Where(i => i.Parent == item.Id && i.Type == "dm_document" && i.Labels.Contains("CURRENT")));
                case ("folders" or "documents", "POST"):
                    return Create(baseUri, item, segments[2] == "documents", form);
                case ("versions", "GET"):
                    return Feed(baseUri, items.Where(i => i.Chain == item.Chain).Reverse());
                case ("content", "GET"):
                    return Results.Json(new JsonObject
                    {
                        ["properties"] = new JsonObject { ["parent_id"] = item.Id, ["full_content_size"] = item.Content.Length },
                        ["links"] = new JsonArray(Link("self", Uri(baseUri, item) + "/content"), Link("enclosure", Uri(baseUri, item) + "/content-media")),
                    });
                case ("content-media", "GET"):
                    return Results.Bytes(item.Content, "application/octet-stream");
                case ("lock", "PUT" or "DELETE"):
                    if (item.LockOwner.Length != 0 && item.LockOwner != user)
                    {
                        return Results.Conflict("The object is checked out by " + item.LockOwner);
                    }
                    item.LockOwner = method == "PUT" ? user : "";
                    return method == "PUT" ? Results.Json(ToJson(baseUri, item)) : Results.NoContent();
                case ("checkin-next-minor" or "checkin-next-major", "POST"):
                    return Checkin(baseUri, item, user, segments[2] == "checkin-next-major", body);
                default:
                    return Results.NotFound();
            }
        }
    }

    private string SignedInUser(HttpRequest request)
    {
        string header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        string[] pair;
        try
        {
            pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())).Split(':', 2);
        }
        catch (FormatException)
        {
            return null;
        }
        return pair.Length == 2 && users.TryGetValue(pair[0], out string password) && password == pair[1] ? pair[0] : null;
    }

    private IResult Update(string baseUri, Item item, string user, IFormCollection form, byte[] body)
    {
        if (item.LockOwner.Length != 0 && item.LockOwner != user)
        {
            return Results.Conflict("The object is checked out by " + item.LockOwner);
        }
        if (form != null && form.ContainsKey("data"))
        {
            foreach (var property in JsonNode.Parse(form["data"].ToString())["properties"].AsObject())
            {
                switch (property.Key)
                {
                    case "object_name": item.Name = (string)property.Value; break;
                    case "r_is_virtual_doc": item.Virtual = (int)property.Value; break;
                    case "a_content_type": item.ContentType = (string)property.Value; break;
                    default: item.Extra[property.Key] = property.Value?.DeepClone(); break;
                }
            }
        }
        else
        {
            item.Content = body;
        }
        return Results.Json(ToJson(baseUri, item));
    }

    private IResult Delete(Item item)
    {
        if (items.Any(i => i.Parent == item.Id))
        {
            return Results.Conflict("The folder is not empty");
        }
        items.RemoveAll(i => i.Chain == item.Chain);
        return Results.NoContent();
    }

    private IResult Create(string baseUri, Item container, bool document, IFormCollection form)
    {
        if (form == null || !form.ContainsKey("data") || (document && form.Files["file"] == null))
        {
            return Results.BadRequest("Expected a multipart body with the parts data" + (document ? " and file" : ""));
        }
        var properties = JsonNode.Parse(form["data"].ToString())["properties"];
        var item = new Item { Id = NewId(document ? "09" : "0b"), Type = document ? "dm_document" : "dm_folder", Name = (string)properties["object_name"], Parent = container.Id };
        item.Chain = item.Id;
        if (document)
        {
            var file = form.Files["file"];
            using var content = new MemoryStream();
            file.CopyTo(content);
            item.Content = content.ToArray();
            item.ContentType = file.ContentType?.Split(';')[0].Split('/').Last() ?? "";
            item.Labels = new List<string> { "1.0", "CURRENT" };
        }
        items.Add(item);
        return Results.Created(Uri(baseUri, item), ToJson(baseUri, item));
    }

    private IResult Checkin(string baseUri, Item item, string user, bool major, byte[] body)
    {
        if (item.LockOwner != user)
        {
            return Results.Conflict("The object is not checked out by " + user);
        }
        string[] number = item.Labels.First(l => l != "CURRENT").Split('.');
        string label = major ? (int.Parse(number[0]) + 1) + ".0" : number[0] + "." + (int.Parse(number[1]) + 1);
        foreach (var version in items.Where(i => i.Chain == item.Chain))
        {
            version.Labels.Remove("CURRENT");
            version.LockOwner = "";
        }
        var next = new Item
        {
            Id = NewId("09"), Type = item.Type, Name = item.Name, Parent = item.Parent, ContentType = item.ContentType, Chain = item.Chain,
            Content = body, Labels = new List<string> { label, "CURRENT" }, Components = new List<string>(item.Components), Virtual = item.Virtual,
        };
        items.Add(next);
        return Results.Created(Uri(baseUri, next), ToJson(baseUri, next));
    }

    private IResult Dql(string baseUri, string method, string dql)
    {
        var select = Regex.Match(dql, @"^select \* from dm_document in document id \('((?:[^']|'')*)'\)$", RegexOptions.IgnoreCase);
        if (method == "GET" && select.Success)
        {
            var parent = items.Find(i => i.Id == select.Groups[1].Value.Replace("''", "'") && i.Type == "dm_document");
            var found = parent == null ? new List<Item>() : parent.Components.Select(id => items.Find(i => i.Id == id)).Where(i => i != null).Prepend(parent);
            return Results.Json(new JsonObject
            {
                ["entries"] = new JsonArray(found.Select(i => (JsonNode)new JsonObject
                {
                    ["content"] = new JsonObject { ["properties"] = Properties(i) },
                    ["links"] = new JsonArray(Link("edit", Uri(baseUri, i))),
                }).ToArray()),
            });
        }
        var create = Regex.Match(dql, @"^create dm_relation_type object (.*)$", RegexOptions.IgnoreCase);
        if (method == "POST" && create.Success)
        {
            var item = new Item { Id = NewId("08"), Type = "dm_relation_type" };
            foreach (Match set in Regex.Matches(create.Groups[1].Value, @"set\s+(\w+)\s*=\s*('(?:[^']|'')*'|[^,]+)", RegexOptions.IgnoreCase))
            {
                string value = set.Groups[2].Value.Trim();
                item.Extra[set.Groups[1].Value] = value.StartsWith('\'') ? JsonValue.Create(value[1..^1].Replace("''", "'")) : JsonValue.Create(long.Parse(value));
            }
            item.Name = (string)item.Extra["relation_name"];
            if (items.Any(i => i.Type == item.Type && i.Name == item.Name))
            {
                return Results.Conflict("A relation type named " + item.Name + " already exists");
            }
            item.Chain = item.Id;
            items.Add(item);
            return Results.Created(Uri(baseUri, item), ToJson(baseUri, item));
        }
        return Results.BadRequest("Unsupported DQL: " + dql);
    }

    private string NewId(string prefix)
    {
        return prefix + "0007c28001" + (nextId++).ToString("x4");
    }

    private IResult Feed(string baseUri, IEnumerable<Item> found)
    {
        return Results.Json(new JsonObject
        {
            ["entries"] = new JsonArray(found.Select(i => (JsonNode)new JsonObject
            {
                ["id"] = Uri(baseUri, i),
                ["title"] = i.Name,
                ["content"] = ToJson(baseUri, i),
            }).ToArray()),
        });
    }

    private static string Uri(string baseUri, Item item)
    {
        string kind = item.Type switch { "dm_cabinet" => "cabinets", "dm_folder" => "folders", "dm_document" => "documents", _ => "objects" };
        return baseUri + "/" + kind + "/" + item.Id;
    }

    private static JsonObject Link(string rel, string href)
    {
        return new JsonObject { ["rel"] = rel, ["href"] = href };
    }

    private static JsonObject Properties(Item item)
    {
        var properties = new JsonObject
        {
            ["r_object_id"] = item.Id, ["object_name"] = item.Name, ["r_object_type"] = item.Type,
            ["r_version_label"] = new JsonArray(item.Labels.Select(l => (JsonNode)l).ToArray()),
            ["a_content_type"] = item.ContentType, ["r_lock_owner"] = item.LockOwner, ["r_is_virtual_doc"] = item.Virtual,
        };
        foreach (var extra in item.Extra)
        {
            properties[extra.Key] = extra.Value?.DeepClone();
        }
        return properties;
    }

    private JsonObject ToJson(string baseUri, Item item)
    {
        string self = Uri(baseUri, item);
        var links = new JsonArray(Link("self", self));
        var parent = items.Find(i => i.Id == item.Parent);
        if (parent != null)
        {
            links.Add(Link("parent", Uri(baseUri, parent)));
        }
        if (item.Type is "dm_cabinet" or "dm_folder")
        {
            links.Add(Link("linkrel/folders", self + "/folders"));
            links.Add(Link("linkrel/documents", self + "/documents"));
        }
        if (item.Type == "dm_document")
        {
            var current = items.Find(i => i.Chain == item.Chain && i.Labels.Contains("CURRENT")) ?? item;
            links.Add(Link("current-version", Uri(baseUri, current)));
            links.Add(Link("version-history", self + "/versions"));
            links.Add(Link("primary-content", self + "/content"));
            links.Add(Link("checkout", self + "/lock"));
            links.Add(Link("checkin-next-minor", self + "/checkin-next-minor"));
            links.Add(Link("checkin-next-major", self + "/checkin-next-major"));
        }
        return new JsonObject { ["properties"] = Properties(item), ["links"] = links };
    }
}

using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using Xunit;

// Starts the repository stand-in on a free loopback port and gives TEMP and APPDATA a fresh folder before the
// connector's first call; every test shares it and runs one after another, as the connector keeps static state.
public sealed class RepositoryFixture
{
    public const string Title = "tests";
    public readonly string Server;
    public readonly string Folder;
    // The code joins paths with backslashes, which are plain file-name characters here, so its files sit beside Work.
    public readonly string Work = Path.Combine(Directory.CreateTempSubdirectory("dctm-tests").FullName, "work");
    public readonly DctmRestConnector Connector = new DctmRestConnector();

    public RepositoryFixture()
    {
        Directory.CreateDirectory(Work);
        Environment.SetEnvironmentVariable("TEMP", Work);
        Environment.SetEnvironmentVariable("APPDATA", Work);
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Server = "http://127.0.0.1:" + port;
        Folder = Server + "/dctm-rest/repositories/MyRepo/folders/0c0007c280005d21";
        StartServer(Server, port);
        Assert.True(Connector.CreateHTTPConnection(Title, Server, "sampleuser", "PASSWORD_PLACEHOLDER", "MyRepo"), Connector.GetErrorMessages());
    }

    // Starts a stand-in with a repository of its own at url and waits until its port takes connections.
    public static void StartServer(string url, int port)
    {
        var entryPoint = Assembly.Load("DctmRestServer").EntryPoint;
        new Thread(() => entryPoint.Invoke(null, new object[] { new[] { "--urls", url, "--Logging:LogLevel:Default=Warning" } })) { IsBackground = true }.Start();
        for (var wait = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(100))
        {
            try
            {
                using var client = new TcpClient("127.0.0.1", port);
                break;
            }
            catch (SocketException) when (DateTime.UtcNow < wait)
            {
            }
        }
    }

    public string Document(string id) => Server + "/dctm-rest/repositories/MyRepo/documents/" + id;

    // The children that a listing call wrote to the response.json whose path it returned.
    public static List<JsonObject> Children(string responsePath)
    {
        Assert.NotNull(responsePath);
        return JsonNode.Parse(File.ReadAllText(responsePath))["children"].AsArray().Select(c => c.AsObject()).ToList();
    }

    public List<JsonObject> SampleFolder() => Children(Connector.GetChildren(Title, Folder + "/folders", Folder + "/documents"));

    public static JsonObject Named(List<JsonObject> children, string name) => children.Single(c => (string)c["name"] == name);

    // Uploads a new file with a name of its own into the sample folder and returns its URI.
    public string Upload(string content)
    {
        string path = Path.Combine(Work, "upload-" + Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllText(path, content);
        string uri = Connector.CreateFile(Title, Folder, path);
        Assert.NotNull(uri);
        return uri;
    }
}

[CollectionDefinition("repository")]
public sealed class RepositoryCollection : ICollectionFixture<RepositoryFixture>
{
}

public abstract class RepositoryTests(RepositoryFixture repo)
{
    protected readonly RepositoryFixture repo = repo;
    protected readonly DctmRestConnector connector = repo.Connector;
}

/*
 * Each test calls the connector on the fixture's open session, named by Title, and checks what the
 * call leaves behind: its return value, the response.json whose path a listing call returns, local
 * files under Work, and the text of GetErrorMessages. Listings are read back through Children,
 * SampleFolder and Named, so flags such as isCheckedOut are compared as the strings "true" and
 * "false". Tests that check out, check in, convert or delete first upload a document of their own.
 */
using System.Text.Json.Nodes;
using Xunit;
using static RepositoryFixture;

// One short test for each call a caller makes, through DctmRestConnector (HttpRestUtil for converting to a virtual document and creating the relation type) as a caller uses it.
[Collection("repository")]
public class ConnectorTests(RepositoryFixture repo) : RepositoryTests(repo)
{
    [Fact]
    public void SignIn()
    {
        // An empty string from GetErrorMessages is how the connector shows that nothing failed.
        Assert.True(connector.CreateHTTPConnection("sign-in", repo.Server, "sampleuser", "PASSWORD_PLACEHOLDER", "MyRepo"));
        Assert.Equal("", connector.GetErrorMessages());
        // A second session keeps its own user: the first still sees another user's lock as not its own.
        Assert.True(connector.CreateHTTPConnection("other", repo.Server, "otheruser", "other-password", "MyRepo"));
        Assert.Equal("false", (string)Named(repo.SampleFolder(), "locked.txt")["isCheckedOutByCurrentUser"]);
        // GetChildren takes a folder's "/folders" and "/documents" links, and here the listing is
        // read through the "other" session instead of Title.
        Assert.Equal("true", (string)Named(Children(connector.GetChildren("other", repo.Folder + "/folders", repo.Folder + "/documents")), "locked.txt")["isCheckedOutByCurrentUser"]);
        connector.CloseHttpConnection("other");
        // A server URL that names no port signs in on the scheme's default port.
        StartServer("http://127.0.0.1:80", 80);
        // GetErrorMessages is passed as the assertion message, so a failed sign-in reports the
        // connector's reason.
        Assert.True(connector.CreateHTTPConnection("default-port", "http://127.0.0.1", "sampleuser", "PASSWORD_PLACEHOLDER", "MyRepo"), connector.GetErrorMessages());
        connector.CloseHttpConnection("default-port");
    }

    [Fact]
    public void ListCabinets()
    {
        var cabinets = Children(connector.GetCabinets(Title));
        // The order is asserted, so cabinets[0] below is Projects.
        Assert.Equal(new[] { "Projects", "Templates" }, cabinets.Select(c => (string)c["name"]));
        var projects = cabinets[0];
        Assert.Equal("Cabinet", (string)projects["type"]);
        Assert.Equal("true", (string)projects["isContainer"]);
        Assert.Equal("0c0007c280000101", (string)projects["objectId"]);
        // serverPath ends in /cabinets/ plus the objectId, and the two links below are serverPath
        // plus "/folders" and "/documents", the same pair that GetChildren takes.
        Assert.EndsWith("/cabinets/0c0007c280000101", (string)projects["serverPath"]);
        Assert.Equal((string)projects["serverPath"] + "/folders", (string)projects["folderLink"]);
        Assert.Equal((string)projects["serverPath"] + "/documents", (string)projects["documentLink"]);
    }

    [Fact]
    public void ListFolderChildren()
    {
        var children = repo.SampleFolder();
        Assert.Equal("Drafts", (string)children[0]["name"]);
        // SkipWhile drops the leading folders, and every item after them must be a file, so all
        // folders in the listing come before all files.
        Assert.All(children.SkipWhile(c => (string)c["type"] == "Folder"), c => Assert.Equal("File", (string)c["type"]));
        var readme = Named(children, "readme.txt");
        Assert.Equal("crtext", (string)readme["fileType"]);
        Assert.Equal("1.0,CURRENT", (string)readme["versionLabel"]);
        Assert.Equal("false", (string)readme["isCheckedOut"]);
        Assert.Equal("false", (string)readme["isCheckedOutByCurrentUser"]);
        Assert.Equal("false", (string)readme["isVirtualDoc"]);
    }

    [Fact]
    public void UploadFile()
    {
        string uri = repo.Upload("uploaded content");
        Assert.Contains(repo.SampleFolder(), c => (string)c["serverPath"] == uri);
        Assert.Equal("uploaded content", File.ReadAllText(connector.DownloadFile(Title, uri)));
    }

    [Fact]
    public void CreateFolder()
    {
        // NewFolder takes the parent's folders link and a name, and returns the new folder's URI.
        string uri = connector.NewFolder(Title, repo.Folder + "/folders", "Created");
        Assert.NotNull(uri);
        Assert.Equal(uri, (string)Named(repo.SampleFolder(), "Created")["serverPath"]);
        Assert.True(connector.PathExists(Title, uri));
    }

    [Fact]
    public void DownloadFile()
    {
        string path = connector.DownloadFile(Title, repo.Document("090007c280000301"));
        // The fixture points both TEMP and APPDATA at Work, so the expected path starts there,
        // followed by Adobe\FrameMaker\Documentum, the session Title and
        // Projects\Samples\readme.txt.
        Assert.Equal(repo.Work + "\\Adobe\\FrameMaker\\Documentum\\" + Title + "\\Projects\\Samples\\readme.txt", path);
        Assert.Equal("Read me first.", File.ReadAllText(path));
        // Binary content comes back byte for byte.
        byte[] bytes = { 0x25, 0x50, 0xFF, 0x00, 0x80, 0xC3, 0x0A };
        string binary = Path.Combine(repo.Work, "binary-" + Guid.NewGuid().ToString("N") + ".pdf");
        File.WriteAllBytes(binary, bytes);
        // CreateFile returns the new document's URI and DownloadFile returns a local path, which
        // is read back as raw bytes.
        Assert.Equal(bytes, File.ReadAllBytes(connector.DownloadFile(Title, connector.CreateFile(Title, repo.Folder, binary))));
    }

    [Fact]
    public void CheckOut()
    {
        string uri = repo.Upload("to check out");
        Assert.Equal("to check out", File.ReadAllText(connector.CheckoutFile(Title, uri)));
        var listed = repo.SampleFolder().Single(c => (string)c["serverPath"] == uri);
        Assert.Equal("true", (string)listed["isCheckedOut"]);
        Assert.Equal("true", (string)listed["isCheckedOutByCurrentUser"]);
    }

    [Fact]
    public void CancelCheckout()
    {
        string uri = repo.Upload("to cancel");
        connector.CheckoutFile(Title, uri);
        Assert.True(connector.CancelCheckoutFile(Title, uri));
        Assert.Equal("false", (string)repo.SampleFolder().Single(c => (string)c["serverPath"] == uri)["isCheckedOut"]);
    }

    [Fact]
    public void CheckIn()
    {
        string uri = repo.Upload("version one");
        string local = connector.CheckoutFile(Title, uri);
        File.WriteAllText(local, "version two");
        // Going by the labels asserted below, a version kind of 1 moves 1.0 to 1.1, and a kind of
        // 2 moves 1.1 to 2.0.
        Assert.True(connector.CheckinFile(Title, uri, 1, "", ""), connector.GetErrorMessages());
        // The path returned here is ignored and local is written again, so the test relies on a
        // second checkout of the same URI landing on the same local path.
        connector.CheckoutFile(Title, uri);
        File.WriteAllText(local, "version three");
        Assert.True(connector.CheckinFile(Title, uri, 2, "", ""), connector.GetErrorMessages());

        var versions = Children(connector.GetNodeVersions(Title, uri));
        // Versions are listed newest first, and only the latest one carries CURRENT.
        Assert.Equal(new[] { "2.0,CURRENT", "1.1", "1.0" }, versions.Select(v => (string)v["versionLabel"]));
        // Deleting the local copy first means the text read below can only come from this
        // download.
        File.Delete(local);
        Assert.Equal("version three", File.ReadAllText(connector.DownloadFile(Title, (string)versions[0]["serverPath"])));
        // The folder listing shows the newest version's serverPath, and the check-in has left it
        // no longer checked out.
        Assert.Equal("false", (string)repo.SampleFolder().Single(c => (string)c["serverPath"] == (string)versions[0]["serverPath"])["isCheckedOut"]);
    }

    [Fact]
    public void Delete()
    {
        string uri = repo.Upload("to delete");
        Assert.True(connector.DeleteNode(Title, uri));
        Assert.False(connector.PathExists(Title, uri));
    }

    [Fact]
    public void PathExists()
    {
        Assert.True(connector.PathExists(Title, repo.Document("090007c280000301")));
        Assert.False(connector.PathExists(Title, repo.Document("090007c2800fffff")));
    }

    [Fact]
    public void VirtualDocumentChildren()
    {
        var children = Children(connector.GetVirtualDocChildren(Title, repo.Document("090007c280000305")));
        Assert.Equal(new[] { "Chapter1.fm", "Chapter2.fm" }, children.Select(c => (string)c["name"]));
        // The children of a virtual document are documents with URIs of their own.
        Assert.Equal(repo.Document("090007c280000306"), (string)children[0]["serverPath"]);
        Assert.Equal("fm", (string)children[0]["fileType"]);
    }

    [Fact]
    public void VersionHistory()
    {
        var versions = Children(connector.GetNodeVersions(Title, repo.Document("090007c280000304")));
        Assert.Equal(new[] { "1.1,CURRENT", "1.0" }, versions.Select(v => (string)v["versionLabel"]));
        // Version 1.0 has a different object ID from the one the current version was fetched by,
        // so each version is an object of its own.
        Assert.Equal("090007c280000303", (string)versions[1]["objectId"]);
    }

    [Fact]
    public void ErrorMessages()
    {
        Assert.Null(connector.GetChildren(Title, repo.Folder + "/missing", repo.Folder + "/missing"));
        // Both lookups fail, and their messages appear in that order, each ending with a newline.
        Assert.Equal("Get Folder failed: Not Found\nGet Document failed: Not Found\n", connector.GetErrorMessages());
        connector.GetCabinets(Title);
        // Once the messages have been read and a later call has succeeded, the text is empty
        // again.
        Assert.Equal("", connector.GetErrorMessages());
    }

    [Fact]
    public void CloseSession()
    {
        Assert.True(connector.CreateHTTPConnection("closing", repo.Server, "sampleuser", "PASSWORD_PLACEHOLDER", "MyRepo"));
        connector.CloseHttpConnection("closing");
        // A session name that has been closed no longer works: calls on it return null and leave
        // an error behind.
        Assert.Null(connector.GetCabinets("closing"));
        Assert.StartsWith("Get Children failed: ", connector.GetErrorMessages());
    }

    [Fact]
    public void ConvertToVirtual()
    {
        string uri = repo.Upload("a book");
        string json = HttpRestUtil.ConvertToVirtual(Title, uri);
        // ConvertToVirtual returns the updated object as JSON text, and its properties set
        // r_is_virtual_doc to 1.
        Assert.Equal(1, (int)JsonNode.Parse(json)["properties"]["r_is_virtual_doc"]);
        Assert.Equal("true", (string)repo.SampleFolder().Single(c => (string)c["serverPath"] == uri)["isVirtualDoc"]);
    }

    [Fact]
    public void CreateRelationType()
    {
        var created = JsonNode.Parse(HttpRestUtil.CreateDMRelationType(Title))["properties"];
        Assert.Equal("dm_relation_type", (string)created["r_object_type"]);
        Assert.Equal("VirtualDocumentRelation", (string)created["relation_name"]);
        Assert.Equal(2, (int)created["direction_kind"]);
        // Creating the relation type a second time returns null, and the server's Conflict appears
        // in the messages under the label asserted below.
        Assert.Null(HttpRestUtil.CreateDMRelationType(Title));
        Assert.Equal("Convert to Virtual Document failed: Conflict\n", connector.GetErrorMessages());
    }

    [Fact]
    public void SampleRun()
    {
        string file = Path.Combine(repo.Work, "sample-" + Guid.NewGuid().ToString("N") + ".fm");
        File.WriteAllText(file, "sample");
        var output = new StringWriter();
        // The real Console.Out is kept and restored in finally, so later output reaches the
        // console again even if main throws.
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            // main takes the server URL and a local file, and its System.out lines land in output
            // because that PrintStream writes to whatever Console.Out is at each call.
            DctmRestConnector.main(new[] { repo.Server, file });
        }
        finally
        {
            Console.SetOut(console);
        }
        string[] lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray();
        Assert.Equal("true", lines[0]);
        // The second line is the path of a cabinet listing, and the third is the URI of the file
        // that main uploaded into the sample folder.
        Assert.Equal(new[] { "Projects", "Templates" }, Children(lines[1]).Select(c => (string)c["name"]));
        Assert.StartsWith(repo.Server + "/dctm-rest/repositories/MyRepo/documents/", lines[2]);
        Assert.Contains(repo.SampleFolder(), c => (string)c["serverPath"] == lines[2]);
    }
}

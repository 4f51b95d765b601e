/*
 * Checks the connector's failure paths and listing rules against one shared repository fixture.
 * Each test calls connector methods, then checks the return value, the text from GetErrorMessages
 * and the repository state left behind.
 */
using Xunit;
using static RepositoryFixture;

// The rules and error paths that those calls rest on, each once.
[Collection("repository")]
public class RuleTests(RepositoryFixture repo) : RepositoryTests(repo)
{
    [Fact]
    public void WrongPasswordFailsSignIn()
    {
        Assert.False(connector.CreateHTTPConnection("wrong", repo.Server, "sampleuser", "not-the-password", "MyRepo"));
        // The message text ends with a newline, and Equal means the failed sign-in recorded
        // nothing else.
        Assert.Equal("Login failed: Unauthorized\n", connector.GetErrorMessages());
        // The failed sign-in leaves the "wrong" connection unusable, so listing cabinets on it
        // gives null.
        Assert.Null(connector.GetCabinets("wrong"));
    }

    [Fact]
    public void UploadOfAMissingLocalFileGivesNull()
    {
        Assert.Null(connector.CreateFile(Title, repo.Folder, Path.Combine(repo.Work, "no-such-file.txt")));
    }

    [Fact]
    public void CheckoutOfADocumentLockedByAnotherUserFails()
    {
        // Checkout returns null and records a Conflict; Contains lets other messages come before
        // it.
        Assert.Null(connector.CheckoutFile(Title, repo.Document("090007c280000308")));
        Assert.Contains("Lock failed: Conflict\n", connector.GetErrorMessages());
        var locked = Named(repo.SampleFolder(), "locked.txt");
        Assert.Equal("true", (string)locked["isCheckedOut"]);
        Assert.Equal("false", (string)locked["isCheckedOutByCurrentUser"]);
        Assert.False(connector.CancelCheckoutFile(Title, repo.Document("090007c280000308")));
    }

    [Fact]
    public void CheckInNeedsTheLockAndALocalCopy()
    {
        string uri = repo.Upload("not checked out");
        // A fresh upload has never been checked out, so there is no lock and check-in fails.
        Assert.False(connector.CheckinFile(Title, uri, 1, "", ""));
        connector.DownloadFile(Title, uri);
        // Downloading gives a local copy but still no lock, so check-in fails again with Conflict.
        Assert.False(connector.CheckinFile(Title, uri, 1, "", ""));
        Assert.Equal("Checkin failed: Conflict\n", connector.GetErrorMessages());
        // Neither failed check-in added a version.
        Assert.Single(Children(connector.GetNodeVersions(Title, uri)));
    }

    [Fact]
    public void DeleteReportsAMissingNodeAndARefusal()
    {
        Assert.False(connector.DeleteNode(Title, repo.Document("090007c2800fffff")));
        // The id above names no node, and deleting this folder is refused; the folder must still
        // exist afterwards.
        Assert.False(connector.DeleteNode(Title, repo.Folder));
        Assert.Equal("Delete failed: Conflict\n", connector.GetErrorMessages());
        Assert.True(connector.PathExists(Title, repo.Folder));
    }

    [Fact]
    public void ListingRules()
    {
        var children = repo.SampleFolder();
        var drafts = Named(children, "Drafts");
        Assert.Equal("Folder", (string)drafts["type"]);
        Assert.Equal("true", (string)drafts["isContainer"]);
        var readme = Named(children, "readme.txt");
        Assert.Equal("false", (string)readme["isContainer"]);
        Assert.Equal("md", (string)Named(children, "notes.md")["fileType"]);
        Assert.Equal("true", (string)Named(children, "Book.book")["isVirtualDoc"]);
        // Listings show a versioned document once, so its older 1.0 version does not appear.
        Assert.DoesNotContain(children, c => (string)c["name"] == "history.txt" && (string)c["versionLabel"] == "1.0");
    }

    [Fact]
    public void SameVersionCheckInReplacesTheContent()
    {
        string uri = repo.Upload("before");
        string local = connector.CheckoutFile(Title, uri);
        File.WriteAllText(local, "after");
        // A version argument of 0 keeps the version number, so exactly one version labeled
        // "1.0,CURRENT" remains.
        Assert.True(connector.CheckinFile(Title, uri, 0, "", ""), connector.GetErrorMessages());
        var versions = Children(connector.GetNodeVersions(Title, uri));
        Assert.Equal("1.0,CURRENT", (string)Assert.Single(versions)["versionLabel"]);
        // Removing the checked-out copy means the download must return the stored "after" content.
        File.Delete(local);
        Assert.Equal("after", File.ReadAllText(connector.DownloadFile(Title, uri)));
    }
}

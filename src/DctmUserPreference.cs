/*
 * Holds the settings for one repository session: server, credentials, repository, a derived
 * root-node URL and the HTTP client that sends the requests. The constructor stores each value
 * through its virtual setter and then derives the root node from the server and repository. The
 * remaining members are plain accessors.
 */
using org.apache.http.impl.client;

/// <summary>
/// The settings of one session; every instance keeps its own.
/// </summary>
public class DctmUserPreference : java.lang.Object
{
    private string server;

    private string userName;

    private string password;

    private string repository;

    private string rootNode;

    /// <summary>
    /// The client comes from the caller, and no method here closes it.
    /// </summary>
    private CloseableHttpClient client;

    public DctmUserPreference(string server, string userName, string password, string repository, CloseableHttpClient client)
        : base()
    {
        // These setters are virtual, so a subclass override runs during construction, before the
        // subclass's own fields are set.
        setServer(server);
        setUserName(userName);
        setPassword(password);
        setRepository(repository);
        setRootNode(new java.lang.StringBuilder(java.lang.String.valueOf(server)).append("/").append(repository).append("/cabinets")
            .toString());
        setClient(client);
    }

    public virtual string getServer()
    {
        return server;
    }

    public virtual CloseableHttpClient getClient()
    {
        return client;
    }

    public virtual string getRepository()
    {
        return repository;
    }

    public virtual string getUserName()
    {
        return userName;
    }

    public virtual string getPassword()
    {
        return password;
    }

    /// <summary>
    /// Changing the server or repository later does not recompute the root node. Call setRootNode
    /// to keep them consistent.
    /// </summary>
    public virtual void setServer(string server)
    {
        this.server = server;
    }

    public virtual void setUserName(string userName)
    {
        this.userName = userName;
    }

    public virtual void setPassword(string password)
    {
        this.password = password;
    }

    public virtual void setRepository(string repository)
    {
        this.repository = repository;
    }

    public virtual void setRootNode(string rootNode)
    {
        this.rootNode = rootNode;
    }

    public virtual void setClient(CloseableHttpClient client)
    {
        this.client = client;
    }

    public virtual string getRootNode()
    {
        return rootNode;
    }
}

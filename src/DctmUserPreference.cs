using org.apache.http.impl.client;

/// <summary>
/// All fields are static, so every instance shares one set of settings, and the most recent
/// constructor call or setter replaces them for everyone.
/// </summary>
public class DctmUserPreference : java.lang.Object
{
    private static string server;

    private static string userName;

    private static string password;

    private static string repository;

    private static string rootNode;

    private static CloseableHttpClient client;

    public DctmUserPreference(string server, string userName, string password, string repository, CloseableHttpClient client)
        : base()
    {
        setServer(server);
        setUserName(userName);
        setPassword(password);
        setRepository(repository);
        // The root node is built only here from the constructor arguments. Calling setServer or
        // setRepository later does not rebuild it, so it can get out of step with them.
        setRootNode(new java.lang.StringBuilder(java.lang.String.valueOf((object)server)).append("/").append(repository).append("/cabinets")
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

    public virtual void setServer(string server)
    {
        DctmUserPreference.server = server;
    }

    public virtual void setUserName(string userName)
    {
        DctmUserPreference.userName = userName;
    }

    public virtual void setPassword(string password)
    {
        DctmUserPreference.password = password;
    }

    public virtual void setRepository(string repository)
    {
        DctmUserPreference.repository = repository;
    }

    public virtual void setRootNode(string rootNode)
    {
        DctmUserPreference.rootNode = rootNode;
    }

    public virtual void setClient(CloseableHttpClient client)
    {
        DctmUserPreference.client = client;
    }

    public virtual string getRootNode()
    {
        return rootNode;
    }
}

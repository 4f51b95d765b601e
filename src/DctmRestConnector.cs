/*
 * Exposes a repository REST client as one Java-interop class whose methods each stand for one
 * repository operation, keyed by a connection title. Nearly every operation calls
 * DctmErrorMsgHandling.InitErrorMessages and then delegates to HttpRestUtil, with some passing the
 * raw response through ParseResponseJson. Callers open a connection with CreateHTTPConnection
 * under a title, pass that same title to later calls, and read collected messages through
 * GetErrorMessages. The main method runs connect, list cabinets and upload in that order, then
 * prints the messages.
 */
using System;
using java.lang;

public class DctmRestConnector : java.lang.Object
{
    public DctmRestConnector()
    {
    }
    
    /// <summary>
    /// Registers a connection under connTitle, and every other method looks it up by that title, so
    /// this must run first.
    /// </summary>
    public virtual bool CreateHTTPConnection(string connTitle, string server, string userName, string password, string repository) {
        DctmErrorMsgHandling.InitErrorMessages();
        return HttpRestUtil.CreateConnection(connTitle, server, userName, password, repository);
    }
    
    public virtual string GetCabinets(string connTitle) {
        DctmErrorMsgHandling.InitErrorMessages();
        string response = HttpRestUtil.GetCabinetsAsString(connTitle);
        // Null stands in for the document response that GetChildren supplies, because cabinets
        // come from a single request.
        string result = ParseResponseJson.SimplifyJson(connTitle, response, null);
        return result;
    }
    
    public virtual string CreateFile(string connTitle, string containerNode, string filepath) {
        DctmErrorMsgHandling.InitErrorMessages();
        return HttpRestUtil.CreateDocument(connTitle, containerNode, filepath);
    }
    
    /// <summary>
    /// Command-line entry point: args[0] overrides the server URL and args[1] the local file to
    /// upload; with fewer arguments the built-in defaults are used.
    /// </summary>
    public static void main(string[] args) {
        DctmRestConnector connector = new DctmRestConnector();
        string connTitle = "MyRepo";
        string server = args.Length > 0 ? args[0] : "http://203.0.113.10:8080";
        string userName = "sampleuser";
        string password = "PASSWORD_PLACEHOLDER";
        string repository = "MyRepo";
        java.lang.System.@out.println(java.lang.String.valueOf(connector.CreateHTTPConnection(connTitle, server, userName, password, repository)));
        java.lang.System.@out.println(connector.GetCabinets(connTitle));
        // The target folder is addressed by a full REST URI built from the server URL, so
        // CreateFile expects a URI for containerNode rather than a repository path.
        java.lang.System.@out.println(connector.CreateFile(connTitle, server + "/dctm-rest/repositories/MyRepo/folders/0c0007c280005d21", args.Length > 1 ? args[1] : "C:\\Program Files (x86)\\Adobe\\AdobeFrameMaker2016\\Samples\\MoreSamples\\Books\\Glossary.fm"));
        // GetErrorMessages does not call InitErrorMessages, so here it reads what the calls above
        // left in DctmErrorMsgHandling.
        java.lang.System.@out.println(connector.GetErrorMessages());
    }
    
    public virtual void CloseHttpConnection(string connTitle) {
        DctmErrorMsgHandling.InitErrorMessages();
        HttpRestUtil.CloseConnection(connTitle);
    }
    
    /// <summary>
    /// Makes two requests, one for folders at folderPath and one for documents at documentPath, and
    /// merges both responses into one simplified result.
    /// </summary>
    public virtual string GetChildren(string connTitle, string folderPath, string documentPath) {
        DctmErrorMsgHandling.InitErrorMessages();
        string response_folder = HttpRestUtil.GetFolderAsString(connTitle, folderPath);
        string response_document = HttpRestUtil.GetDocumentAsString(connTitle, documentPath);
        string result = ParseResponseJson.SimplifyJson(connTitle, response_folder, response_document);
        return result;
    }
    
    public virtual string DownloadFile(string connTitle, string serverPath) {
        DctmErrorMsgHandling.InitErrorMessages();
        return HttpRestUtil.DownloadNode(connTitle, serverPath);
    }
    
    public virtual string CheckoutFile(string connTitle, string serverPath) {
        DctmErrorMsgHandling.InitErrorMessages();
        return HttpRestUtil.CheckoutNode(connTitle, serverPath);
    }
    
    public virtual bool CancelCheckoutFile(string connTitle, string serverPath) {
        DctmErrorMsgHandling.InitErrorMessages();
        return HttpRestUtil.CancelCheckoutNode(connTitle, serverPath);
    }
    
    public virtual bool CheckinFile(string connTitle, string nodepath, int versionType, string versionLabel, string description) {
        DctmErrorMsgHandling.InitErrorMessages();
        return HttpRestUtil.CheckinNode(connTitle, nodepath, versionType, versionLabel, description);
    }
    
    public virtual bool DeleteNode(string connTitle, string nodeUri) {
        DctmErrorMsgHandling.InitErrorMessages();
        return HttpRestUtil.DeleteNode(connTitle, nodeUri);
    }
    
    public virtual bool PathExists(string connTitle, string nodeUri) {
        DctmErrorMsgHandling.InitErrorMessages();
        return HttpRestUtil.PathExists(connTitle, nodeUri);
    }
    
    public virtual string GetVirtualDocChildren(string connTitle, string nodePath) {
        DctmErrorMsgHandling.InitErrorMessages();
        // The parent object id is resolved first because both the child request and
        // SimplifyVdocJson need it to build and label the tree.
        string parentObj = HttpRestUtil.GetObjectId(connTitle, nodePath);
        string response = HttpRestUtil.GetVirtualDocChild(connTitle, nodePath, parentObj);
        string result = ParseResponseJson.SimplifyVdocJson(connTitle, response, parentObj);
        return result;
    }
    
    public virtual string GetNodeVersions(string connTitle, string nodePath) {
        DctmErrorMsgHandling.InitErrorMessages();
        return HttpRestUtil.GetNodeVersion(connTitle, nodePath);
    }
    
    public virtual string NewFolder(string connTitle, string nodePath, string folderName) {
        DctmErrorMsgHandling.InitErrorMessages();
        return HttpRestUtil.CreateFolder(connTitle, nodePath, folderName);
    }
    
    /// <summary>
    /// Returns the accumulated message list as one string without touching any connection.
    /// </summary>
    public virtual string GetErrorMessages() {
        return DctmErrorMsgHandling.GetStringListAsString();
    }
}

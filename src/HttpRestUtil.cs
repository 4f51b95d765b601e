/*
 * Wraps a repository REST service on top of Apache HttpClient and keeps one signed-in client per
 * connection title in a static map. CreateConnection must succeed for a title before the other
 * calls can use it, because they all look up the server, credentials and client by that title.
 * Each request builds a fresh context that sends Basic credentials up front and treats statuses
 * 200–399 as success. Most methods log failures to DctmErrorMsgHandling and return null or false
 * instead of throwing. The higher-level operations move by link relations: they fetch a node's
 * JSON, take a named link with ParseResponseJson.GetNodeLink and follow it, for example from a
 * node to its current version and on to its checkout or check-in link. Downloads and check-ins map
 * the node's server path into a per-connection local folder and reject any path that resolves
 * outside it.
 */
using System;
using java.io;
using java.net;
using java.nio.charset;
using java.util;
using org.apache.commons.io;
using org.apache.http;
using org.apache.http.auth;
using org.apache.http.client;
using org.apache.http.client.methods;
using org.apache.http.client.protocol;
using org.apache.http.entity;
using org.apache.http.entity.mime;
using org.apache.http.entity.mime.content;
using org.apache.http.impl.auth;
using org.apache.http.impl.client;
using org.apache.http.impl.conn;
using org.apache.http.util;
using org.json.simple;

public class HttpRestUtil
{
	/// <summary>
	/// Sessions keyed by connection title; each value holds the server, user name, password,
	/// repository and signed-in client. Only CreateConnection fills it and CloseConnection empties
	/// it per title. When a title has no entry, get returns null and the first member access on it
	/// throws.
	/// </summary>
	private static java.util.HashMap m_dctmUserPrefMap = new java.util.HashMap();

	/// <summary>
	/// Caps each client's pooled connection manager at 40 connections in total and 40 per route, so
	/// one client can run up to 40 requests to the server host at once.
	/// </summary>
	private static int MYTHREADS = 40;

	private static string m_repositories = "/dctm-rest/repositories/";

	private static string m_cabinets = "/cabinets";

	/// <summary>
	/// Asks for the first page only, with up to 512 entries, so GetCabinetsAsString returns at most
	/// 512 cabinets.
	/// </summary>
	private static string m_itemsPerPage = "items-per-page=512&page=1";

	private static string m_inlineQuery = "inline=true";

	/// <summary>
	/// Starts with "?", so DownloadNode appends it directly to the primary-content link as that
	/// link's query.
	/// </summary>
	private static string m_mediaLocal = "?media-url-policy=local";

	/// <summary>
	/// Property list sent as the view parameter by GetDocumentAsString.
	/// </summary>
	private static string m_objectGetProps = "view=r_object_id,r_version_label,r_object_type,a_content_type,r_lock_owner";

	/// <summary>
	/// Link relation names passed to ParseResponseJson.GetNodeLink: the node's current-version link
	/// and, on that version, the links for the next minor or next major check-in.
	/// </summary>
	private static string m_currentVersion = "current-version";

	private static string m_checkinMinor = "checkin-next-minor";

	private static string m_checkinMajor = "checkin-next-major";

	/// <summary>
	/// Property name that ConvertToVirtual writes as 1 and IsVirtualDocument reads back as text.
	/// </summary>
	private static string m_IsVirtualDoc = "r_is_virtual_doc";

	/// <summary>
	/// Signs in by fetching the cabinets list once with the given credentials. Any 2xx or 3xx
	/// status counts as success and returns the client for reuse. On failure or any exception, it
	/// logs to the shared list, closes the client and returns null.
	/// </summary>
	private static CloseableHttpClient getHttpClientForDctmServer(string server, string userName, string password, string repository)
	{
		// Declared outside the try so the code after the catch can close a client that was built
		// before a later step failed.
		CloseableHttpClient httpClient = null;
		try
		{
			// A server string that is not a valid URL throws MalformedURLException here, which the
			// catch logs as a failed login.
			URL url = new URL(server);
			PoolingHttpClientConnectionManager connectionManager = new PoolingHttpClientConnectionManager();
			connectionManager.setMaxTotal(MYTHREADS);
			connectionManager.setDefaultMaxPerRoute(MYTHREADS);
			httpClient = HttpClients.custom().setConnectionManager(connectionManager).build();
			// Host, port and scheme come from the server URL. getPort returns -1 when the URL has
			// no explicit port; HttpHost then uses the scheme's default, and the login URI names none.
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			string loginUri = url.getProtocol() + "://" + url.getHost() + (url.getPort() == -1 ? "" : ":" + url.getPort()) + m_repositories + repository + m_cabinets;
			HttpGet httpGet = new HttpGet(loginUri);
			// This fetch is the credential check; a rejection from the server falls outside
			// 200–399 and counts as a failed login.
			HttpResponse response = httpClient.execute(httpHost, httpGet, myHttpGetContext(httpHost, userName, password));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				// Drains the body so the pooled connection is released before the client is handed
				// back.
				EntityUtils.consume(entity);
				return httpClient;
			}
			DctmErrorMsgHandling.AddMessageToList("Login failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Login failed: " + ex.Message + "\n");
		}
		// A client whose sign-in failed is closed before it is dropped.
		if (httpClient != null)
		{
			httpClient.close();
		}
		return null;
	}

	/// <summary>
	/// Builds a new context for every request. The credentials are scoped to the target host and
	/// port, and the auth cache already holds a Basic scheme for that host, so HttpClient sends the
	/// Authorization header on the first attempt instead of waiting for a challenge. Nothing is
	/// kept between requests; only the pooled client persists.
	/// </summary>
	private static HttpClientContext myHttpGetContext(HttpHost targetHost, string userName, string password)
	{
		BasicCredentialsProvider credentialsProvider = new BasicCredentialsProvider();
		UsernamePasswordCredentials credentials = new UsernamePasswordCredentials(userName, password);
		credentialsProvider.setCredentials(new AuthScope(targetHost.getHostName(), targetHost.getPort()), credentials);
		BasicAuthCache authCache = new BasicAuthCache();
		BasicScheme basicAuth = new BasicScheme();
		authCache.put(targetHost, basicAuth);
		HttpClientContext context = HttpClientContext.create();
		context.setCredentialsProvider(credentialsProvider);
		context.setAuthCache(authCache);
		return context;
	}

	/// <summary>
	/// Plain GET of a node URI that returns the body as UTF-8 text; the link-following methods use
	/// it to read node JSON. An unknown title, a status outside 200–399 or an empty body all return
	/// null and are printed to standard output instead of being added to the message list. Callers
	/// pass that null straight on to ParseResponseJson.
	/// </summary>
	private static string getNodeProps(string connTitle, string nodeuri)
	{
		try
		{
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			// nodeuri is used as given, without the inline or view parameters that the public
			// getters add.
			HttpGet httpGet = new HttpGet(nodeuri);
			HttpResponse response = httpClient.execute(httpHost, httpGet, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				if (entity != null)
				{
					string text = EntityUtils.toString(entity, "UTF-8");
					EntityUtils.consume(entity);
					return text;
				}
			}
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			java.lang.System.@out.println(ex.Message);
		}
		return null;
	}

	/// <summary>
	/// Sends PUT to a checkout link to lock the object. It returns the response body, or null on
	/// any failure; CheckoutNode reads null as a refused lock.
	/// </summary>
	private static string sendLockRequest(string connTitle, string lockUri)
	{
		try
		{
			HttpPut httpPut = new HttpPut(lockUri);
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpResponse response = httpClient.execute(httpHost, httpPut, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				if (entity != null)
				{
					string text = DctmUtils.GetStringFromInputStream(entity.getContent());
					EntityUtils.consume(entity);
					return text;
				}
			}
			DctmErrorMsgHandling.AddMessageToList("Lock failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Lock Failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Sends DELETE and reports true for any status from 200 to 399. It deletes an object through
	/// its self link and releases a lock through its checkout link.
	/// </summary>
	private static bool sendDeleteRequest(string connTitle, string deleteUri)
	{
		bool result = false;
		try
		{
			HttpDelete httpDelete = new HttpDelete(deleteUri);
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpResponse response = httpClient.execute(httpHost, httpDelete, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				result = true;
			}
			else
			{
				DctmErrorMsgHandling.AddMessageToList("Delete failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			}
			// Consumed on both the success and failure paths so the connection goes back to the
			// pool.
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Delete failed: " + ex.Message + "\n");
		}
		return result;
	}

	/// <summary>
	/// A session is stored only after a successful sign-in. Reusing a title replaces the earlier
	/// session in the map and closes its client.
	/// </summary>
	public static bool CreateConnection(string connTitle, string server, string userName, string password, string repository)
	{
		// Signs in before touching the map, so a failed sign-in leaves any existing session for
		// this title in place.
		CloseableHttpClient httpClient = getHttpClientForDctmServer(server, userName, password, repository);
		if (httpClient != null)
		{
			// Closes the earlier client for this title before storing the new one; when the title
			// is used for the first time there is nothing to close.
			CloseConnection(connTitle);
			m_dctmUserPrefMap.put(connTitle, new DctmUserPreference(server, userName, password, repository, httpClient));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Removes the map entry and closes the stored client.
	/// </summary>
	public static void CloseConnection(string connTitle)
	{
		// remove returns null for an unknown title, so closing twice, or closing a title that was
		// never opened, does nothing.
		DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.remove(connTitle);
		if (userPreference != null)
		{
			userPreference.getClient().close();
		}
	}

	public static string GetCabinetsAsString(string connTitle)
	{
		try
		{
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			string cabinetsUri = userPreference.getServer() + m_repositories + userPreference.getRepository() + m_cabinets + "?" + m_inlineQuery + "&" + m_itemsPerPage;
			HttpGet httpGet = new HttpGet(cabinetsUri);
			HttpResponse response = httpClient.execute(httpHost, httpGet, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				if (entity != null)
				{
					string text = EntityUtils.toString(entity, "UTF-8");
					EntityUtils.consume(entity);
					return text;
				}
			}
			DctmErrorMsgHandling.AddMessageToList("Get Cabinets failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Get Children failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Appends "?inline=true" to nodeuri, so nodeuri must not carry a query of its own. Returns the
	/// body text, or null after logging.
	/// </summary>
	public static string GetFolderAsString(string connTitle, string nodeuri)
	{
		try
		{
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpGet httpGet = new HttpGet(nodeuri + "?" + m_inlineQuery);
			HttpResponse response = httpClient.execute(httpHost, httpGet, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				if (entity != null)
				{
					string text = EntityUtils.toString(entity, "UTF-8");
					EntityUtils.consume(entity);
					return text;
				}
			}
			DctmErrorMsgHandling.AddMessageToList("Get Folder failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Get Folder Query failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// A checkout locks the current version through its "checkout" link, then downloads the node.
	/// When the lock request fails, nothing is downloaded and null is returned.
	/// </summary>
	public static string CheckoutNode(string connTitle, string nodeuri)
	{
		try
		{
			// Two hops: the node's JSON gives its current-version link, and that version's JSON
			// gives the checkout link used for the lock.
			string props = getNodeProps(connTitle, nodeuri);
			string currentVersion = ParseResponseJson.GetNodeLink(props, m_currentVersion);
			props = getNodeProps(connTitle, currentVersion);
			string checkoutLink = ParseResponseJson.GetNodeLink(props, "checkout");
			// A lock response with no body also returns null here, so it stops the checkout just
			// as an error status does.
			if (sendLockRequest(connTitle, checkoutLink) == null)
			{
				return null;
			}
			// DownloadNode returns an existing local file without fetching content, so a checkout
			// can hand back a copy that was downloaded earlier.
			return DownloadNode(connTitle, nodeuri);
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Checkout failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Reaches the checkout link by the same two hops as CheckoutNode but sends DELETE to it, which
	/// releases the lock. Any failure is logged and returns false.
	/// </summary>
	public static bool CancelCheckoutNode(string connTitle, string nodeuri)
	{
		try
		{
			string props = getNodeProps(connTitle, nodeuri);
			string currentVersion = ParseResponseJson.GetNodeLink(props, m_currentVersion);
			props = getNodeProps(connTitle, currentVersion);
			string checkoutLink = ParseResponseJson.GetNodeLink(props, "checkout");
			return sendDeleteRequest(connTitle, checkoutLink);
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Cancel Checkout failed: " + ex.Message + "\n");
		}
		return false;
	}

	public static bool DeleteNode(string connTitle, string nodeUri)
	{
		try
		{
			string props = getNodeProps(connTitle, nodeUri);
			// The DELETE goes to the self link read from the node's own JSON, not to nodeUri
			// directly.
			string selfLink = ParseResponseJson.GetNodeLink(props, "self");
			return sendDeleteRequest(connTitle, selfLink);
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Delete failed: " + ex.Message + "\n");
		}
		return false;
	}

	/// <summary>
	/// Follows the node's version-history link and fetches that feed with the inline and view
	/// parameters. It returns ParseResponseJson.SimplifyJson's reduction of the feed, passing null
	/// as the second argument. Any failure is logged and returns null.
	/// </summary>
	public static string GetNodeVersion(string connTitle, string nodePath)
	{
		try
		{
			string props = getNodeProps(connTitle, nodePath);
			string versionHistory = ParseResponseJson.GetNodeLink(props, "version-history");
			string document = GetDocumentAsString(connTitle, versionHistory);
			return ParseResponseJson.SimplifyJson(connTitle, null, document);
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Get Version failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Returns true only when the node's JSON yields a non-empty self link. A failed fetch, a
	/// missing link or an exception all give false.
	/// </summary>
	public static bool PathExists(string connTitle, string nodeUri)
	{
		try
		{
			string props = getNodeProps(connTitle, nodeUri);
			string selfLink = ParseResponseJson.GetNodeLink(props, "self");
			if (selfLink != null && selfLink.Length != 0)
			{
				return true;
			}
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("NodePath does not exist: " + ex.Message + "\n");
		}
		return false;
	}

	/// <summary>
	/// Downloads land in a per-connection folder that mirrors the server path: server path
	/// "/Cab/Folder/doc.txt" becomes appData + "\Cab\Folder\doc.txt". A file already at that path
	/// is returned without any request for content, so an existing copy is not refreshed.
	/// </summary>
	public static string DownloadNode(string connTitle, string nodeuri)
	{
		try
		{
			string appData = DctmAppData.CreateAppData(connTitle);
			// If GetServerPath returns null, Replace throws and the catch logs it and returns
			// null. checkLocalPath throws when ".." segments in object names resolve outside
			// appData.
			string localPath = checkLocalPath(appData, appData + GetServerPath(connTitle, nodeuri).Replace("/", "\\"));
			File localFile = new File(localPath);
			if (localFile.exists())
			{
				return localPath;
			}
			// Three hops: the node leads to its current version, and that version leads to its
			// primary content fetched with the local media-url policy. The content's enclosure
			// link is the URL of the file bytes.
			string props = getNodeProps(connTitle, nodeuri);
			string currentVersion = ParseResponseJson.GetNodeLink(props, m_currentVersion);
			props = getNodeProps(connTitle, currentVersion);
			string primaryContent = ParseResponseJson.GetNodeLink(props, "primary-content");
			props = getNodeProps(connTitle, primaryContent + m_mediaLocal);
			string enclosure = ParseResponseJson.GetNodeLink(props, "enclosure");
			// On a failed transfer the caller gets null instead of the local path.
			if (!downloadFile(connTitle, enclosure, localPath))
			{
				return null;
			}
			return localPath;
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Download failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Guards the local mirror by resolving both paths to absolute form and requiring the file path
	/// to start with the base folder plus a trailing separator, ignoring case. For example, base
	/// "C:\Data\c1" becomes "C:\Data\c1\"; "C:\Data\c1\Cab\a.txt" passes, while
	/// "C:\Data\c1\..\c2\a.txt" resolves to "C:\Data\c2\a.txt" and throws. The added separator also
	/// stops "C:\Data\c10\a.txt" from passing. The path is returned as given, not in resolved form.
	/// </summary>
	private static string checkLocalPath(string baseFolder, string localPath)
	{
		// A null or empty base stands for the current directory.
		string fullBase = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder).TrimEnd('\\', '/') + "\\";
		string fullPath = System.IO.Path.GetFullPath(localPath);
		if (!fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
		{
			throw new InvalidOperationException("Local path is outside the application data folder: " + localPath);
		}
		return localPath;
	}

	/// <summary>
	/// Walks up the parent links and prepends each node's object_name, stopping at the first node
	/// that has no parent link. For example, document "a.txt" in folder "F" in cabinet "C" gives
	/// "/C/F/a.txt". Any exception is logged and returns null.
	/// </summary>
	public static string GetServerPath(string connTitle, string nodeuri)
	{
		try
		{
			string props = getNodeProps(connTitle, nodeuri);
			string serverPath = "";
			string parentLink;
			do
			{
				serverPath = "/" + ParseResponseJson.GetNodeProperty(props, "object_name") + serverPath;
				parentLink = ParseResponseJson.GetNodeLink(props, "parent");
				// On the last pass parentLink is null; getNodeProps catches whatever that fetch
				// raises and returns null, and the loop then ends on the null check.
				props = getNodeProps(connTitle, parentLink);
			}
			while (parentLink != null);
			java.lang.System.@out.println(serverPath);
			return serverPath;
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Get ServerPath Failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Saves the response body to localPath byte for byte. Errors are logged and false is
	/// returned, so DownloadNode returns null.
	/// </summary>
	private static bool downloadFile(string connTitle, string contentUri, string localPath)
	{
		try
		{
			// contentUri is the enclosure link that DownloadNode found.
			HttpGet httpGet = new HttpGet(contentUri);
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpResponse response = httpClient.execute(httpHost, httpGet, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				if (entity != null)
				{
					// The stream is written to localPath before consume drains whatever remains of
					// the body.
					DctmUtils.WriteToFile(entity.getContent(), localPath);
					EntityUtils.consume(entity);
					return true;
				}
			}
			DctmErrorMsgHandling.AddMessageToList("Download failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Downlaod failed: " + ex.Message + "\n");
		}
		return false;
	}

	/// <summary>
	/// Like GetFolderAsString, but it also sends the view parameter; nodeuri must not have a query
	/// because "?" is added. For example, ".../objects/x" becomes
	/// ".../objects/x?inline=true&amp;view=r_object_id,r_version_label,r_object_type,a_content_type,r_lock_owner".
	/// </summary>
	public static string GetDocumentAsString(string connTitle, string nodeuri)
	{
		try
		{
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpGet httpGet = new HttpGet(nodeuri + "?" + m_inlineQuery + "&" + m_objectGetProps);
			HttpResponse response = httpClient.execute(httpHost, httpGet, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				if (entity != null)
				{
					string text = EntityUtils.toString(entity, "UTF-8");
					EntityUtils.consume(entity);
					return text;
				}
			}
			DctmErrorMsgHandling.AddMessageToList("Get Document failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Get Document Query failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Posts the raw file bytes as the request body to checkinUri. It returns true only for a
	/// status from 200 to 399 whose response has a body. A missing local file returns false without
	/// any request and without a log entry.
	/// </summary>
	private static bool checkinFile(string connTitle, string checkinUri, string versionLabel, string description, string filePath)
	{
		try
		{
			File file = new File(filePath);
			if (!file.exists())
			{
				return false;
			}
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpPost httpPost = new HttpPost(checkinUri);
			FileEntity fileEntity = new FileEntity(file);
			httpPost.setEntity(fileEntity);
			HttpResponse response = httpClient.execute(httpHost, httpPost, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				if (entity != null)
				{
					EntityUtils.consume(entity);
					return true;
				}
			}
			DctmErrorMsgHandling.AddMessageToList("Checkin failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Checkin failed: " + ex.Message + "\n");
		}
		return false;
	}

	/// <summary>
	/// Creates a dm_document in the container's documents collection using a two-part multipart
	/// body. The "data" part holds JSON properties, with object_name taken from the file name, and
	/// the "file" part holds the content. The new object's URI comes from the Location header; the
	/// same file is then posted once more to that URI through checkinFile, whose result does not
	/// change the return value.
	/// </summary>
	public static string CreateDocument(string connTitle, string containerNode, string filePath)
	{
		try
		{
			File localFile = new File(filePath);
			if (!localFile.exists())
			{
				return null;
			}
			string props = getNodeProps(connTitle, containerNode);
			// The POST target is the documents link from the container's JSON, not containerNode
			// itself.
			string documentsLink = ParseResponseJson.GetNodeLink(props, "documents");
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpPost httpPost = new HttpPost(documentsLink);
			// "C:\tmp\report.pdf" gives extension "pdf" and name "report.pdf", so the file part is
			// typed "application/pdf"; a file with no extension is typed "application/".
			string extension = FilenameUtils.getExtension(filePath);
			string fileName = FilenameUtils.getName(filePath);
			java.util.HashMap properties = new java.util.HashMap();
			properties.put("r_object_type", "dm_document");
			properties.put("object_name", fileName);
			JSONObject data = new JSONObject();
			data.put("properties", new JSONObject(properties));
			string json = data.toJSONString();
			MultipartEntity multipartEntity = new MultipartEntity();
			multipartEntity.addPart("data", new StringBody(json, "application/vnd.emc.documentum", Charset.forName("UTF-8")));
			multipartEntity.addPart("file", new FileBody(new File(filePath), fileName, "application/" + extension, "UTF-8"));
			httpPost.setEntity(multipartEntity);
			HttpResponse response = httpClient.execute(httpHost, httpPost, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				// If a success status has no Location header, getFirstHeader returns null and this
				// line throws; the catch logs it and returns null.
				string location = response.getFirstHeader("Location").getValue();
				EntityUtils.consume(response.getEntity());
				checkinFile(connTitle, location, "", "", filePath);
				return location;
			}
			DctmErrorMsgHandling.AddMessageToList("Upload Document failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Upload Document failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Posts a dm_folder with the given object_name straight to nodePath, with no link lookup,
	/// unlike CreateDocument. Returns the new folder's Location header value, or null after
	/// logging.
	/// </summary>
	public static string CreateFolder(string connTitle, string nodePath, string folderName)
	{
		try
		{
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpPost httpPost = new HttpPost(nodePath);
			java.util.HashMap properties = new java.util.HashMap();
			properties.put("r_object_type", "dm_folder");
			properties.put("object_name", folderName);
			JSONObject data = new JSONObject();
			data.put("properties", new JSONObject(properties));
			string json = data.toJSONString();
			MultipartEntity multipartEntity = new MultipartEntity();
			multipartEntity.addPart("data", new StringBody(json, "application/vnd.emc.documentum", Charset.forName("UTF-8")));
			httpPost.setEntity(multipartEntity);
			HttpResponse response = httpClient.execute(httpHost, httpPost, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				string location = response.getFirstHeader("Location").getValue();
				EntityUtils.consume(response.getEntity());
				return location;
			}
			DctmErrorMsgHandling.AddMessageToList("Create Folder failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Create Folder failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Sends the node's local mirror back to the server. The check-in link comes from the current
	/// version's JSON and depends on versionType: 1 picks next-minor, 2 picks next-major, and 0
	/// looks up a link with an empty name. Any other value leaves checkinLink pointing at the
	/// current-version link itself.
	/// </summary>
	public static bool CheckinNode(string connTitle, string nodeuri, int versionType, string versionLabel, string description)
	{
		try
		{
			string appData = DctmAppData.CreateAppData(connTitle);
			// Uses the same path mapping as DownloadNode, so the file sent is the one an earlier
			// download or checkout wrote.
			string filePath = checkLocalPath(appData, appData + GetServerPath(connTitle, nodeuri).Replace("/", "\\"));
			string props = getNodeProps(connTitle, nodeuri);
			string checkinLink = ParseResponseJson.GetNodeLink(props, m_currentVersion);
			props = getNodeProps(connTitle, checkinLink);
			if (versionType == (int)VersionType.MinorVersion)
			{
				checkinLink = ParseResponseJson.GetNodeLink(props, m_checkinMinor);
			}
			else if (versionType == (int)VersionType.MajorVersion)
			{
				checkinLink = ParseResponseJson.GetNodeLink(props, m_checkinMajor);
			}
			else if (versionType == (int)VersionType.SameVersion)
			{
				checkinLink = ParseResponseJson.GetNodeLink(props, "");
			}
			return checkinFile(connTitle, checkinLink, versionLabel, description, filePath);
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Checkin failed: " + ex.Message + "\n");
		}
		return false;
	}

	/// <summary>
	/// There is no try block here: for an unknown title, get returns null and a
	/// NullPointerException reaches the caller.
	/// </summary>
	public static string GetCurrentUser(string connTitle)
	{
		DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
		return userPreference.getUserName();
	}

	/// <summary>
	/// Returns the body text for a 200–399 response that has a body; otherwise it returns null.
	/// Errors are logged with the exception message only.
	/// </summary>
	private static string sendGetRequest(string connTitle, string requestUri)
	{
		try
		{
			HttpGet httpGet = new HttpGet(requestUri);
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpResponse response = httpClient.execute(httpHost, httpGet, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				if (entity != null)
				{
					return DctmUtils.GetStringFromInputStream(entity.getContent());
				}
			}
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList(ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Posts a properties update that sets r_is_virtual_doc to 1 on nodeuri. On success the
	/// response text is also written to "1.json" in the folder named by the TEMP environment
	/// variable, and the text is returned. Otherwise it logs and returns null.
	/// </summary>
	public static string ConvertToVirtual(string connTitle, string nodeuri)
	{
		try
		{
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpPost httpPost = new HttpPost(nodeuri);
			java.util.HashMap properties = new java.util.HashMap();
			// Stored as an Integer so json-simple writes the number 1 rather than the string "1".
			properties.put(m_IsVirtualDoc, java.lang.Integer.valueOf(1));
			JSONObject data = new JSONObject();
			data.put("properties", new JSONObject(properties));
			string json = data.toJSONString();
			MultipartEntity multipartEntity = new MultipartEntity();
			multipartEntity.addPart("data", new StringBody(json, "application/vnd.emc.documentum", Charset.forName("UTF-8")));
			httpPost.setEntity(multipartEntity);
			HttpResponse response = httpClient.execute(httpHost, httpPost, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				if (entity != null)
				{
					string text = EntityUtils.toString(entity, "UTF-8");
					string tempFile = java.lang.System.getenv("TEMP") + "\\" + "1.json";
					DctmUtils.WriteStringToFile(tempFile, text);
					EntityUtils.consume(entity);
					return text;
				}
			}
			DctmErrorMsgHandling.AddMessageToList("Convert to Virtual failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Convert to Virtual Failed: " + ex.Message + "\n");
		}
		return null;
	}

	public static string GetObjectId(string connTitle, string nodeuri)
	{
		DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
		string repositoryUri = userPreference.getServer() + m_repositories + userPreference.getRepository() + "/";
		string objectId = null;
		string[] parts = nodeuri.Split(new string[] { repositoryUri }, StringSplitOptions.None);
		if (parts.Length > 1)
		{
			objectId = parts[1].Substring(parts[1].IndexOf('/') + 1);
			if (objectId.LastIndexOf('/') >= 0)
			{
				objectId = objectId.Substring(0, objectId.LastIndexOf('/'));
			}
		}
		return objectId;
	}

	/// <summary>
	/// Sends a DQL select of the dm_document rows in the virtual document with the given id as a
	/// GET query on the repository URI and returns the raw result text. An error status returns
	/// null without a log entry; exceptions are logged.
	/// </summary>
	public static string GetVirtualDocChild(string connTitle, string nodeuri, string objectId)
	{
		try
		{
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			string repositoryUri = userPreference.getServer() + m_repositories + userPreference.getRepository() + "/";
			// Doubles single quotes so the id stays inside the quoted DQL literal, then
			// percent-encodes it: "a'b" becomes "a''b" and then "a%27%27b". A null id gives an
			// empty literal.
			string safeObjectId = objectId == null ? "" : Uri.EscapeDataString(objectId.Replace("'", "''"));
			string queryUri = repositoryUri + "?dql=select%20*%20from%20dm_document%20in%20document%20id%20(%27" + safeObjectId + "%27)";
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpGet httpGet = new HttpGet(queryUri);
			HttpResponse response = httpClient.execute(httpHost, httpGet, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				if (entity != null)
				{
					string text = EntityUtils.toString(entity, "UTF-8");
					EntityUtils.consume(entity);
					return text;
				}
			}
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Get Virtual Document Child failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Returns the r_is_virtual_doc property as text, in whatever form
	/// ParseResponseJson.GetNodeProperty reports it. If the fetch fails, null is passed to the
	/// parser.
	/// </summary>
	public static string IsVirtualDocument(string connTitle, string nodeuri)
	{
		string props = getNodeProps(connTitle, nodeuri);
		return ParseResponseJson.GetNodeProperty(props, m_IsVirtualDoc);
	}

	/// <summary>
	/// Sends a fixed DQL create statement as a POST query on the repository URI; it creates a
	/// dm_relation_type named VirtualDocumentRelation with dm_document as both parent and child
	/// type. On success every response header and the body are printed to standard output, and the
	/// body is returned.
	/// </summary>
	public static string CreateDMRelationType(string connTitle)
	{
		try
		{
			DctmUserPreference userPreference = (DctmUserPreference)m_dctmUserPrefMap.get(connTitle);
			URL url = new URL(userPreference.getServer());
			CloseableHttpClient httpClient = userPreference.getClient();
			string repositoryUri = userPreference.getServer() + m_repositories + userPreference.getRepository() + "/";
			string queryUri = repositoryUri + "?dql=create%20dm_relation_type%20object%20set%20child_parent_label%20=%20%27VDRelation%27%2Cset%20parent_child_label%20=%20%27VDRelation%27%2Cset%20description%20=%20%27VirtualDocumentRelation%27%2Cset%20parent_type%20=%20%27dm_document%27%2Cset%20child_type%20=%20%27dm_document%27%2Cset%20direction_kind%20=%202%2Cset%20integrity_kind%20=%200%2Cset%20relation_name%20=%20%27VirtualDocumentRelation%27%2Cset%20security_type%20=%20%27NONE%27";
			HttpHost httpHost = new HttpHost(url.getHost(), url.getPort(), url.getProtocol());
			HttpPost httpPost = new HttpPost(queryUri);
			HttpResponse response = httpClient.execute(httpHost, httpPost, myHttpGetContext(httpHost, userPreference.getUserName(), userPreference.getPassword()));
			int httpResult = response.getStatusLine().getStatusCode();
			if (httpResult >= 200 && httpResult < 400)
			{
				HttpEntity entity = response.getEntity();
				Header[] headers = response.getAllHeaders();
				for (int index = 0; index < headers.Length; index++)
				{
					Header header = headers[index];
					java.lang.System.@out.println(header.getName() + " = " + header.getValue());
				}
				if (entity != null)
				{
					string text = EntityUtils.toString(entity, "UTF-8");
					java.lang.System.@out.println(text);
					EntityUtils.consume(entity);
					return text;
				}
			}
			DctmErrorMsgHandling.AddMessageToList("Convert to Virtual Document failed: " + response.getStatusLine().getReasonPhrase() + "\n");
			EntityUtils.consume(response.getEntity());
		}
		catch (Exception ex)
		{
			DctmErrorMsgHandling.AddMessageToList("Convert to Virtual Document failed: " + ex.Message + "\n");
		}
		return null;
	}

	/// <summary>
	/// Numeric codes that CheckinNode compares its int versionType against; callers pass these
	/// values cast to int.
	/// </summary>
	internal enum VersionType
	{
		SameVersion = 0,
		MinorVersion = 1,
		MajorVersion = 2
	}
}
